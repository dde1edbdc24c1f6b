/*
 * Fetches a PvP reward page and passes the PvpRewardListRes reply, cast to M, to the success
 * callback.
 */
using System;
using UnityEngine;

public class PvpGetRewardPageRequest: MsgPackDataAPIRetryable {

    public PvpGetRewardPageRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<PvpRewardListRes>((res) => onSuccess((M)(object)res));
    }

}
