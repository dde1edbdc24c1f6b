/*
 * Response wrapping one unit detail.
 */
using System;

[Serializable]
public class UnitDetailRes : BaseMsgPackDataRes
{
    public UnitDetailModel unitDetail;
}
