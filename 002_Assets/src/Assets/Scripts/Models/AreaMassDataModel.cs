/*
 * One mass: its id, type, status and order, with the from and next area ids.
 */
using System;
using UnityEngine;

[Serializable]
public class AreaMassDataModel : ScriptableObject
{
    public int massId;
    public int massType;
    public int massStatus;
    public int massOrderId;
    public int fromAreaId;
    public int nextAreaId;
}
