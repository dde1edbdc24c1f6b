/*
 * Fetches a PvP rival page and passes the PvpRivalListRes reply, cast to M, to the success
 * callback.
 */
using System;
using UnityEngine;

public class PvpGetRivalPageRequest: MsgPackDataAPIRetryable {

    public PvpGetRivalPageRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<PvpRivalListRes>((res) => onSuccess((M)(object)res));
    }

}
