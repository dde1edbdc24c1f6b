/*
 * One present entry: category, object id, count, message and detail.
 */
using System;
using UnityEngine;

[Serializable]
public class PresentDataModel : ScriptableObject
{
    public int presentDataId;
    public int categoryId;
    public int objectId;
    public int num;
    public string message;
    public PresentDetailModel detail;

    public enum CATEGORY_ID
    {
        UNIT = 1,
        ITEM = 8,
        IMPORTANT_ITEM = 88,
    }

    /// <summary>
    /// True only when categoryId equals CATEGORY_ID.UNIT, which is 1; ITEM (8), IMPORTANT_ITEM (88)
    /// and any other value return false.
    /// </summary>
    public bool IsUnit()
    {
        return categoryId == (int)CATEGORY_ID.UNIT;
    }
}
