/*
 * Registers the success callback with the response typed as LoadingTipRes, cast through object to
 * M.
 */
using System;
using UnityEngine;

public class UserGetLoadingTipsRequest: MsgPackDataAPIRetryable {

    public UserGetLoadingTipsRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<LoadingTipRes>((res) => onSuccess((M)(object)res));
    }
}
