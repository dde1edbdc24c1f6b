/*
 * Holds a single loading tip's text content.
 */
using System;
using UnityEngine;

[Serializable]
public class LoadingTipMstModel : ScriptableObject
{
    public string content;
}
