/*
 * Fetches the tower selection list and passes the TowerSelectionListRes reply, cast to M, to the
 * success callback.
 */
using System;
using UnityEngine;

public class TowerGetTowerSelectionRequest: MsgPackDataAPIRetryable {

    public TowerGetTowerSelectionRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<TowerSelectionListRes>((res) => onSuccess((M)(object)res));
    }
}
