/*
 * Fetches the PvP attack party and passes the PvpAttackPartyRes reply, cast to M, to the success
 * callback.
 */
using System;
using UnityEngine;

public class PvpGetAttackPartyRequest: MsgPackDataAPIRetryable {

    public PvpGetAttackPartyRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<PvpAttackPartyRes>((res) => onSuccess((M)(object)res));
    }

}
