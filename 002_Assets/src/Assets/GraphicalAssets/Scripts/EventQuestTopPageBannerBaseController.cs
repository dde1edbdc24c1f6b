/*
 * Base for event top-page banners. Subclasses fill the labels and dates in Init, and Update
 * rewrites the remaining-time label from clientEndDate every frame.
 */
using UnityEngine;
using System;
using Daldatra;

/// <summary>
/// イベントトップ共通バナー情報の出力を行います。
/// </summary>
public class EventQuestTopPageBannerBaseController : UIControllerBase
{
    public UILabel QuestTitle;
    public UILabel SubTitle;
    public UILabel RemainingTime;
    protected DateTime endDate;
    protected DateTime clientEndDate;
    
    public virtual void Init()
    {
        
    }

    private void Update()
    {
        RemainingTime.text = TimerUtility.Instance.GetRemainDayOrTime(clientEndDate);
    }
}
