/*
 * Holds a limit ring master id and its status code.
 */
using System;
using UnityEngine;

[Serializable]
public class UserLimitRingModel : ScriptableObject
{
    public int limitRingMstId;
    public int status;
}
