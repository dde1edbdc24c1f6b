/*
 * Holds one label with its integer value for a search option.
 */
using System;
using UnityEngine;

[Serializable]
public class UserSearchValueListModel : ScriptableObject
{
    public string label;
    public int value;
}
