/*
 * Delivers the success response as HomeDataRes, cast through object to M, which must be
 * compatible.
 */
using System;
using UnityEngine;

public class HomeRequest: MsgPackDataAPIRetryable {

    public HomeRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<HomeDataRes>((res) => onSuccess((M)(object)res));
    }
}
