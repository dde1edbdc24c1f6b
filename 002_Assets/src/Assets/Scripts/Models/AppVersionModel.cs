/*
 * App version data: review and update flags, store URL and reward count.
 */
using System;
using UnityEngine;

[Serializable]
public class AppVersionModel : ScriptableObject
{
    public bool isReview;
    public bool isNeedUpdate;
    public string storeUrl;
    public int rewardNum;
}
