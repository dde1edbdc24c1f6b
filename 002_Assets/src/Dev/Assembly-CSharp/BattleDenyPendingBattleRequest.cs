/*
 * Retryable request with no parameters; its success callback receives an EmptyRes cast to M.
 */
using System;
using UnityEngine;

public class BattleDenyPendingBattleRequest: MsgPackDataAPIRetryable {

    public BattleDenyPendingBattleRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<EmptyRes>((res) => onSuccess((M)(object)res));
    }
}
