/*
 * Holds a divideNum integer and an array of MateriaSortInfoModel sort entries.
 */
using System;
using UnityEngine;

[Serializable]
public class MateriaSortDataModel : ScriptableObject
{
    public int divideNum;
    public MateriaSortInfoModel[] sortInfoList;
}
