/*
 * Fetches a quest's story title; SetQuestId(7) appends "?quest_id=7", and the reply arrives as
 * StoryTitleRes.
 */
using System;
using UnityEngine;

public class QuestStoryTitleRequest : MsgPackDataAPIRetryable {

    public QuestStoryTitleRequest() : base() {
	}

    public void SetQuestId(int questId) {
        setUrl(Url + "?quest_id=" + questId);
    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<StoryTitleRes>((res) => onSuccess((M)(object)res));
    }
}
