/*
 * Registers the success callback with the response typed as FieldSummaryListRes, cast through
 * object to the caller's type M.
 */
using System;
using UnityEngine;

public class HomeGetFieldSummaryListRequest: MsgPackDataAPIRetryable {

    public HomeGetFieldSummaryListRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<FieldSummaryListRes>((res) => onSuccess((M)(object)res));
    }
}
