/*
 * Fetches a PvP ranking page and passes the PvpRankingListRes reply, cast to M, to the success
 * callback.
 */
using System;
using UnityEngine;

public class PvpGetRankingPageRequest : MsgPackDataAPIRetryable {

	public PvpGetRankingPageRequest() : base() {

	}

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<PvpRankingListRes>((res) => onSuccess((M)(object)res));
    }
}
