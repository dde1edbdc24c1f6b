/*
 * Wraps an array of ChapterHierarchyModel, giving a two-level list down to ChapterStoryModel
 * entries.
 */
using System;
using UnityEngine;

[Serializable]
public class ChapterListModel : ScriptableObject
{
    public ChapterHierarchyModel[] chapterHierarchyList;
}
