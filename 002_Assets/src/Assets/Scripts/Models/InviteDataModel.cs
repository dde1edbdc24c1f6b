/*
 * Holds a user's invite state: invite id and count, three review and receive flags, and the invite
 * and review configs.
 */
using System;
using UnityEngine;

[Serializable]
public class InviteDataModel : ScriptableObject
{
    public string inviteId;
    public int inviteCount;
    public bool isReviewed;
    public bool isReceived;
    public bool reviewEnabled;
    public InviteConfigModel inviteConfig;
    public ReviewConfigModel reviewConfig;
}
