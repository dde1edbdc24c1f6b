/*
 * Response wrapping unit evolution detail.
 */
using System;

[Serializable]
public class UnitEvolutionDetailRes : BaseMsgPackDataRes
{
    public UnitEvolutionDetailModel evolution;
}
