/*
 * Holds one selected unit: its data, its data before evolution, master and collection records, two
 * scene objects, a sender name, an index and a summon flag.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitSelectedModel : ScriptableObject
{
    public UnitSimpleModel unitModel;
    public UnitSimpleModel unitModelBeforeEvo;
    public UnitMstModel unitMstModel;
    public CollectionDetailModel collectionModel;
    public GameObject unit;
    public GameObject dotUnit;
    public string senderObjectName;
    public int curMateriaIdx;
    public bool fromSummon;
}
