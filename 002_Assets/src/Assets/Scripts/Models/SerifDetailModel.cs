/*
 * One scripted line: id, order, jump target, speaker and text with color and font size,
 * background, bgm, sound effect and voice, effect settings, and five character slots (left, left
 * behind, middle, right, right behind), each with status, action, body image and face image.
 */
using System;
using UnityEngine;

[Serializable]
public class SerifDetailModel : ScriptableObject
{
    public int serifId;
    public int order;
    /// <summary>
    /// SerifListModel.GetNextBreakpointIndex treats -1 here as a breakpoint.
    /// </summary>
    public int serifGoto;
    public string speaker;
    public string serif;
    public string color;
    public int fontSize;
    public string backgroundImg;
    public string bgm;
    public string se;
    public string voice;
    public int totalEffect;
    public int effectPosition;
    public int charaLeftStatus;
    public int charaLeftAction;
    public string charaLeftImg;
    public string charaLeftFaceImg;
    public int charaLeftBehindStatus;
    public int charaLeftBehindAction;
    public string charaLeftBehindImg;
    public string charaLeftBehindFaceImg;
    public int charaMiddleStatus;
    public int charaMiddleAction;
    public string charaMiddleImg;
    public string charaMiddleFaceImg;
    public int charaRightStatus;
    public int charaRightAction;
    public string charaRightImg;
    public string charaRightFaceImg;
    public int charaRightBehindStatus;
    public int charaRightBehindAction;
    public string charaRightBehindImg;
    public string charaRightBehindFaceImg;
}
