/*
 * Fetches the player's parties and passes the PartyRes reply, cast to M, to the success callback.
 */
using System;
using UnityEngine;

public class PartyGetPartiesRequest: MsgPackDataAPIRetryable {

    public PartyGetPartiesRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<PartyRes>((res) => onSuccess((M)(object)res));
    }

}
