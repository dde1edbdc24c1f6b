/*
 * Fetches a PvP battle list page and passes the PvpBattleListRes reply, cast to M, to the success
 * callback.
 */
using System;
using UnityEngine;

public class PvpGetBattlePageRequest: MsgPackDataAPIRetryable {

    public PvpGetBattlePageRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<PvpBattleListRes>((res) => onSuccess((M)(object)res));
    }
}
