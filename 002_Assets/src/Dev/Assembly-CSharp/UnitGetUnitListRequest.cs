/*
 * Registers the success callback with the response typed as UnitListRes, cast through object to M.
 */
using System;
using UnityEngine;

public class UnitGetUnitListRequest: MsgPackDataAPIRetryable {

    public UnitGetUnitListRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<UnitListRes>((res) => onSuccess((M)(object)res));
    }
}
