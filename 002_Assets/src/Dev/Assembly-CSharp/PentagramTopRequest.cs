/*
 * Fetches pentagram top data and passes the PentagramTopRes reply, cast to M, to the success
 * callback.
 */
using System;
using UnityEngine;

public class PentagramTopRequest: MsgPackDataAPIRetryable {

    public PentagramTopRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<PentagramTopRes>((res) => onSuccess((M)(object)res));
    }

}
