/*
 * Holds three display strings: an event title logo and the shown start and end dates.
 */
using System;
using UnityEngine;

[Serializable]
public class CompetitionQuestMstModel : ScriptableObject
{
    public string eventTitleLogo;
    public string dispEventStartDate;
    public string dispEventEndDate;
}
