/*
 * Registers the success callback with the response typed as BattlePartnerBonusRes, cast through
 * object to the caller's type M.
 */
using System;
using UnityEngine;

public class HomeBattlePartnerBonusRequest: MsgPackDataAPIRetryable {

    public HomeBattlePartnerBonusRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<BattlePartnerBonusRes>((res) => onSuccess((M)(object)res));
    }
}
