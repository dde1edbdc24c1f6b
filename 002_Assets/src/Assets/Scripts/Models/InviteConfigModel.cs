/*
 * Holds invite settings: a maximum count, a message and a StoreUrlModel for validVersion.
 */
using System;
using UnityEngine;

[Serializable]
public class InviteConfigModel : ScriptableObject
{
    public int inviteMaxCount;
    public string message;
    public StoreUrlModel validVersion;
}
