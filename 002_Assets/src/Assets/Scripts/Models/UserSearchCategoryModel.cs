/*
 * Holds a search category key and its display label.
 */
using System;
using UnityEngine;

[Serializable]
public class UserSearchCategoryModel : ScriptableObject
{
    public string category;
    public string label;
}
