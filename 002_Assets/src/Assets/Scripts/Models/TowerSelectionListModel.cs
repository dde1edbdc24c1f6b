/*
 * Tower selection page: user, reset time left as a string, and tower list.
 */
using System;
using UnityEngine;

[Serializable]
public class TowerSelectionListModel : ScriptableObject
{
    public UserDataModel userData;
    public string resetTimeLeft;
    public TowerSelectionDataModel[] towerList;
}
