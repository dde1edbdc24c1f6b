/*
 * Serif lines in array order, with lookups by index and by order value, plus a breakpoint search.
 */
using System;
using UnityEngine;

[Serializable]
public class SerifListModel : ScriptableObject
{
    public SerifDetailModel[] serifList;

    public int GetSerifId()
    {
        return serifList != null && serifList.Length > 0 ? serifList[0].serifId : 0;
    }

    public SerifDetailModel GetSerifDetailByIndex(int index)
    {
        if (serifList == null || index < 0 || index >= serifList.Length)
        {
            return null;
        }
        return serifList[index];
    }

    /// <summary>
    /// Index of the first entry whose order matches, or -1.
    /// </summary>
    public int GetSerifIndexDetailByOrder(int order)
    {
        if (serifList != null)
        {
            for (int i = 0; i < serifList.Length; i++)
            {
                if (serifList[i].order == order)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// A missing order gives -1, which the index bounds check turns into null.
    /// </summary>
    public SerifDetailModel GetSerifDetailByOrder(int order)
    {
        return GetSerifDetailByIndex(GetSerifIndexDetailByOrder(order));
    }

    // the next serif after index that ends a scene (serifGoto == -1), or -1
    public int GetNextBreakpointIndex(int index)
    {
        if (serifList != null)
        {
            // Math.Max lets a negative index start the scan at 0; with serifGoto [4, -1, 6, -1]
            // and index 1 the scan starts at 2 and returns 3.
            for (int i = Math.Max(index + 1, 0); i < serifList.Length; i++)
            {
                if (serifList[i].serifGoto == -1)
                {
                    return i;
                }
            }
        }
        return -1;
    }
}
