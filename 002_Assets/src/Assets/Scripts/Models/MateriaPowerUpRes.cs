/*
 * Response carrying one MateriaPowerUpDetailModel beside the inherited header and maintenance
 * fields.
 */
using System;

[Serializable]
public class MateriaPowerUpRes : BaseMsgPackDataRes
{
    public MateriaPowerUpDetailModel powerUp;
}
