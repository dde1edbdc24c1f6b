/*
 * Holds an app entry: name, comment, icon image and a StoreUrlModel link.
 */
using System;
using UnityEngine;

[Serializable]
public class DaldatraAppsModel : ScriptableObject
{
    public string appName;
    public string comment;
    public string iconImg;
    public StoreUrlModel link;
}
