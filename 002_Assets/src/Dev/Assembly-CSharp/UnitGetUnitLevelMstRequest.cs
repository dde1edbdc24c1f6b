/*
 * Registers the success callback with the response typed as UnitLevelMstRes, cast through object
 * to M.
 */
using System;
using UnityEngine;

public class UnitGetUnitLevelMstRequest: MsgPackDataAPIRetryable {

    public UnitGetUnitLevelMstRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<UnitLevelMstRes>((res) => onSuccess((M)(object)res));
    }
}
