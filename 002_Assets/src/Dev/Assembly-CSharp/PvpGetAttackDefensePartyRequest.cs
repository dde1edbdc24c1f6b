/*
 * Fetches PvP attack and defense parties and passes the PvpAttackDefenseRes reply, cast to M, to
 * the success callback.
 */
using System;
using UnityEngine;

public class PvpGetAttackDefensePartyRequest: MsgPackDataAPIRetryable {

    public PvpGetAttackDefensePartyRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<PvpAttackDefenseRes>((res) => onSuccess((M)(object)res));
    }
}
