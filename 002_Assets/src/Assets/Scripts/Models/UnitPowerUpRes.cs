/*
 * Response whose payload is a single power-up detail record.
 */
using System;

[Serializable]
public class UnitPowerUpRes : BaseMsgPackDataRes
{
    public UnitPowerUpDetailModel powerUp;
}
