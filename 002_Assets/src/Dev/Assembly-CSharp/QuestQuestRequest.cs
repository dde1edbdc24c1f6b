/*
 * Fetches one area's quest list; area 3 appends "?area_id=3", and the reply arrives as
 * QuestListRes.
 */
using System;
using UnityEngine;

public class QuestQuestRequest: MsgPackDataAPIRetryable {

    public QuestQuestRequest(): base() {
    }

    public void SetAreaId(int areaId) {
        setUrl(Url + "?area_id=" + areaId);
    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<QuestListRes>((res) => onSuccess((M)(object)res));
    }
}
