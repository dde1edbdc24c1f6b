/*
 * Response wrapping a summon result.
 */
using System;

[Serializable]
public class SummonResultRes : BaseMsgPackDataRes
{
    public SummonResultModel summonResult;
}
