/*
 * Wraps the user's materia array and gives an index view over only its visible entries.
 * VisibleLength counts those entries, and GetVisibleItem maps an index in that filtered view back
 * to an entry.
 */
using System;
using UnityEngine;

[Serializable]
public class UserMateriaDataModel : ScriptableObject
{
    public int maxMateriaCountMax;
    public int restrictedLimitMateriaCount;
    public MateriaData[] userMateriaData;

    /// <summary>
    /// Counts only entries whose isVisible is set. It returns 0 when the array is null.
    /// </summary>
    public int VisibleLength
    {
        get
        {
            int n = 0;
            if (userMateriaData != null)
            {
                foreach (MateriaData m in userMateriaData)
                {
                    if (m.isVisible)
                    {
                        n++;
                    }
                }
            }
            return n;
        }
    }

    /// <summary>
    /// Walks the array in order and counts down index only on visible entries, because &amp;&amp;
    /// skips the decrement for hidden ones. Example: with visibility [false, true, true] and index
    /// 1, the first entry is skipped and the second turns index to 0. The third then matches, so it
    /// is returned. A negative index, an index past the visible count, or a null array gives null.
    /// </summary>
    public MateriaData GetVisibleItem(int index)
    {
        if (userMateriaData != null && index >= 0)
        {
            foreach (MateriaData m in userMateriaData)
            {
                if (m.isVisible && index-- == 0)
                {
                    return m;
                }
            }
        }
        return null;
    }
}
