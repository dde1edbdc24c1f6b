/*
 * Holds menu settings: invite and Android serial flags, plus the invite config.
 */
using System;
using UnityEngine;

[Serializable]
public class MenuDataModel : ScriptableObject
{
    public bool inviteEnabled;
    public bool serialEnabledAndroid;
    public InviteConfigModel inviteConfig;
}
