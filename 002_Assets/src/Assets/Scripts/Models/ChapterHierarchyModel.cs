/*
 * Wraps an array of ChapterStoryModel entries as one serializable object.
 */
using System;
using UnityEngine;

[Serializable]
public class ChapterHierarchyModel : ScriptableObject
{
    public ChapterStoryModel[] stories;
}
