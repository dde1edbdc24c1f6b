/*
 * Retryable request whose success callback receives a PendingBattleRes, whose pendingBattle may be
 * null, cast to M.
 */
using System;
using UnityEngine;

public class BattleInquirePendingBattleRequest: MsgPackDataAPIRetryable {

    public BattleInquirePendingBattleRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<PendingBattleRes>((res) => onSuccess((M)(object)res));
    }
}
