/*
 * Response carrying one user ability detail.
 */
using System;

[Serializable]
public class ProcessAbilityRes : BaseMsgPackDataRes
{
    public UserAbilityDetailModel abilityDetail;
}
