/*
 * Response carrying one MateriaSellResultModel beside the inherited header and maintenance fields.
 */
using System;

[Serializable]
public class MateriaSellResultRes : BaseMsgPackDataRes
{
    public MateriaSellResultModel sellMateria;
}
