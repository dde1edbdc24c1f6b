/*
 * Holds two arrays: user search categories and user search values.
 */
using System;
using UnityEngine;

[Serializable]
public class FriendSearchConfigModel : ScriptableObject
{
    public UserSearchCategoryModel[] userSearchCategory;
    public UserSearchValueModel[] userSearchValue;
}
