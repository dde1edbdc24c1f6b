/*
 * A user's ban: uid, ban type and a custom message.
 */
using System;
using UnityEngine;

[Serializable]
public class BanUserDataModel : ScriptableObject
{
    public int uid;
    public int banType;
    public string customMessage;
}
