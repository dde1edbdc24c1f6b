/*
 * Response carrying one UserEvolutionMaterialDataModel beside the inherited header and maintenance
 * fields.
 */
using System;

[Serializable]
public class EvolutionMaterialRes : BaseMsgPackDataRes
{
    public UserEvolutionMaterialDataModel userEvolutionMaterialData;
}
