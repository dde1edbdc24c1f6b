/*
 * Fetches the SerifListRes for one quest step and position, passing it to the success callback.
 */
using System;
using UnityEngine;

public class QuestGetSerifListRequest: MsgPackDataAPIRetryable {

    public QuestGetSerifListRequest(): base() {

    }

    public void SetIds(int questId, int questStepId, int questSelfPosition) {
        // Arguments 4, 2 and 1 append "?quest_id=4&quest_step_id=2&quest_self_position=1" to the
        // base Url.
        setUrl(Url + "?quest_id=" + questId + "&quest_step_id=" + questStepId + "&quest_self_position=" + questSelfPosition);
    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<SerifListRes>((res) => onSuccess((M)(object)res));
    }

}
