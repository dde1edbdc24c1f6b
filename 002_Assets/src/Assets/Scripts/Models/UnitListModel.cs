/*
 * Unit list with a needGetApi flag. VisibleLength and GetVisibleItem count only isVisible units,
 * while lookup and replacement by id scan every entry.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitListModel : ScriptableObject
{
    public bool needGetApi;
    public UnitSimpleModel[] unitList;

    public int VisibleLength
    {
        get
        {
            int n = 0;
            if (unitList != null)
            {
                foreach (UnitSimpleModel u in unitList)
                {
                    if (u.isVisible)
                    {
                        n++;
                    }
                }
            }
            return n;
        }
    }

    /// <summary>
    /// Counts index down only on visible units, since &amp;&amp; skips the post-decrement
    /// otherwise; with visibility [no, yes, yes] index 0 returns the second unit, and a negative
    /// index or one past the visible count gives null.
    /// </summary>
    public UnitSimpleModel GetVisibleItem(int index)
    {
        if (unitList != null && index >= 0)
        {
            foreach (UnitSimpleModel u in unitList)
            {
                if (u.isVisible && index-- == 0)
                {
                    return u;
                }
            }
        }
        return null;
    }

    public UnitSimpleModel GetUnitByUnitDataId(int unitDataId)
    {
        if (unitList != null)
        {
            foreach (UnitSimpleModel u in unitList)
            {
                if (u.unitDataId == unitDataId)
                {
                    return u;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Replaces the first unit with a matching id in place and stops; nothing is added when no id
    /// matches or the list is null, and the new unit's isVisible then drives the visible view.
    /// </summary>
    public void SetUnitByUnitDataId(int unitDataId, UnitSimpleModel unit)
    {
        if (unitList == null)
        {
            return;
        }
        for (int i = 0; i < unitList.Length; i++)
        {
            if (unitList[i].unitDataId == unitDataId)
            {
                unitList[i] = unit;
                return;
            }
        }
    }
}
