/*
 * Holds a search category and the list of values it offers.
 */
using System;
using UnityEngine;

[Serializable]
public class UserSearchValueModel : ScriptableObject
{
    public string category;
    public UserSearchValueListModel[] valueList;
}
