/*
 * Response carrying one MassRewardModel beside the inherited header and maintenance fields.
 */
using System;

[Serializable]
public class MassRewardRes : BaseMsgPackDataRes
{
    public MassRewardModel massReward;
}
