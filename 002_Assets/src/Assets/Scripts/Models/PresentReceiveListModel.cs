/*
 * Holds a receive result: an error message, error flags for units, materia and evolution
 * materials, and the received presents.
 */
using System;
using UnityEngine;

[Serializable]
public class PresentReceiveListModel : ScriptableObject
{
    public string errorMessage;
    public bool unitError;
    public bool materiaError;
    public bool evolutionMaterialError;
    public PresentReceiveModel[] receivedPresentList;
}
