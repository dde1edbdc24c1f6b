/*
 * Present box contents: user, unit and materia counts, delete info and the present list.
 */
using System;
using UnityEngine;

[Serializable]
public class PresentBoxTopModel : ScriptableObject
{
    public UserDataModel user;
    public int unitCount;
    public int materiaCount;
    public PresentDeleteInfoModel presentDeleteInfo;
    public PresentDataModel[] presentList;

    /// <summary>
    /// Returns the first list position whose presentDataId matches, or -1 when the list is null or
    /// has no match.
    /// </summary>
    public int getPresentIndexByDataId(int presentDataId)
    {
        if (presentList != null)
        {
            for (int i = 0; i < presentList.Length; i++)
            {
                if (presentList[i].presentDataId == presentDataId)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Static, so it reads the model from Singleton&lt;DataBase&gt; rather than this instance;
    /// false if that model or its list is null, otherwise true at the first present whose IsUnit
    /// holds.
    /// </summary>
    public static bool HasUnit()
    {
        PresentBoxTopModel m = Singleton<DataBase>.Instance.GetModel<PresentBoxTopModel>();
        if (m == null || m.presentList == null)
        {
            return false;
        }
        foreach (PresentDataModel p in m.presentList)
        {
            if (p.IsUnit())
            {
                return true;
            }
        }
        return false;
    }
}
