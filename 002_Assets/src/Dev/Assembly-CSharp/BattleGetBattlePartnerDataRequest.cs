/*
 * Retryable request with no parameters; its success callback receives a BattlePartnerDataRes cast
 * to the caller's M.
 */
using System;
using UnityEngine;

public class BattleGetBattlePartnerDataRequest: MsgPackDataAPIRetryable {

    public BattleGetBattlePartnerDataRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<BattlePartnerDataRes>((res) => onSuccess((M)(object)res));
    }
}
