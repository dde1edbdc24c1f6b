/*
 * Pairs an array of collection details with an array of UnitMstSortModel entries.
 */
using System;
using UnityEngine;

[Serializable]
public class CollectionListModel : ScriptableObject
{
    public CollectionDetailModel[] collectionList;
    public UnitMstSortModel[] unitMstSortList;
}
