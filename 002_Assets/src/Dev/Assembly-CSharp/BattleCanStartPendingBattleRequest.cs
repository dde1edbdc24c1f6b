/*
 * Retryable check of whether a pending battle can start; success passes an EmptyRes cast to M.
 */
using System;
using UnityEngine;

public class BattleCanStartPendingBattleRequest: MsgPackDataAPIRetryable {

    public BattleCanStartPendingBattleRequest(): base() {

    }

    public void SetId(int pendingBattleId) {
        // Appends to the current Url, so 8 adds ?pending_battle_id=8.
        setUrl(Url + "?pending_battle_id=" + pendingBattleId);
    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<EmptyRes>((res) => onSuccess((M)(object)res));
    }
}
