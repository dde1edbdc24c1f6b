/*
 * Fetches the PvP defense party and passes the PvpDefensePartyRes reply, cast to M, to the success
 * callback.
 */
using System;
using UnityEngine;

public class PvpGetDefensePartyRequest: MsgPackDataAPIRetryable {

    public PvpGetDefensePartyRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<PvpDefensePartyRes>((res) => onSuccess((M)(object)res));
    }

}
