/*
 * Response carrying one UserMateriaDataModel beside the inherited header and maintenance fields.
 */
using System;

[Serializable]
public class MateriaRes : BaseMsgPackDataRes
{
    public UserMateriaDataModel userMateriaData;
}
