/*
 * Per-battle runtime flags. Get returns the stored instance, creating and storing one first if
 * none exists. BattlePagePretask deletes it before each battle, so the first Get afterwards yields
 * a new instance with the flag false.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleRuntimeModel : ScriptableObject
{
    public bool useSummonstoneContinued;

    public static BattleRuntimeModel Get()
    {
        var m = Singleton<DataBase>.Instance.GetModel<BattleRuntimeModel>();
        if (m == null)
        {
            m = ScriptableObject.CreateInstance<BattleRuntimeModel>();
            Singleton<DataBase>.Instance.SetModel<BattleRuntimeModel>(m);
        }
        return m;
    }
}
