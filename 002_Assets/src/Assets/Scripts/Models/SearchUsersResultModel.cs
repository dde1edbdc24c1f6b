/*
 * Search result model with no fields of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class SearchUsersResultModel : ScriptableObject
{
}
