/*
 * Fetches the user's tower stage data and passes the TowerStageDataRes reply, cast to M, to the
 * success callback.
 */
using System;
using UnityEngine;

public class TowerGetUserTowerStageDataRequest: MsgPackDataAPIRetryable {

    public TowerGetUserTowerStageDataRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<TowerStageDataRes>((res) => onSuccess((M)(object)res));
    }
}
