/*
 * Battle-submit data: the SNS type as 1 or 2, and a reward flag.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleNormalSubmitModel : ScriptableObject
{
    public const int SNSTYPE_FACEBOOK = 1;
    public const int SNSTYPE_TWITTER = 2;

    public int snsType;
    public bool gotReward;
}
