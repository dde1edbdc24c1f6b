/*
 * Response wrapping a UnitExpRsltModel.
 */
using System;

[Serializable]
public class UnitExpRsltRes : BaseMsgPackDataRes
{
    public UnitExpRsltModel unitExpRslt;
}
