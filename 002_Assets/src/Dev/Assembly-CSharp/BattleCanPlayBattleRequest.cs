/*
 * Retryable check of whether a quest step can be played with a party; success passes an EmptyRes
 * cast to M.
 */
using System;
using UnityEngine;

public class BattleCanPlayBattleRequest: MsgPackDataAPIRetryable {

    public BattleCanPlayBattleRequest(): base() {

    }

    public void SetIds(int questId, int questStepId, int partyDataId) {
        // Appends to the current Url, so 5, 2, 10 add
        // ?quest_id=5&quest_step_id=2&party_data_id=10.
        setUrl(Url + "?quest_id=" + questId + "&quest_step_id=" + questStepId + "&party_data_id=" + partyDataId);
    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<EmptyRes>((res) => onSuccess((M)(object)res));
    }
}
