/*
 * Holds a page view type, stored as an int.
 */
using System;
using UnityEngine;

[Serializable]
public class MateriaPageParamModel : ScriptableObject
{
    public int viewTypeRuntime;

    /// <summary>
    /// Casts both ways, so the stored field stays an int while callers use
    /// MaterialPageController.VIEW_TYPE.
    /// </summary>
    public MaterialPageController.VIEW_TYPE eViewTypeRuntime
    {
        get { return (MaterialPageController.VIEW_TYPE)viewTypeRuntime; }
        set { viewTypeRuntime = (int)value; }
    }
}
