/*
 * Response carrying one MateriaSlotExpRsltModel beside the inherited header and maintenance
 * fields.
 */
using System;

[Serializable]
public class MateriaSlotExpRsltRes : BaseMsgPackDataRes
{
    public MateriaSlotExpRsltModel materiaSlotExpRslt;
}
