/*
 * Holds a distance, a ranking, a user name and a unit image.
 */
using System;
using UnityEngine;

[Serializable]
public class FriendDistanceModel : ScriptableObject
{
    public int distance;
    public int ranking;
    public string userName;
    public string unitImg;
}
