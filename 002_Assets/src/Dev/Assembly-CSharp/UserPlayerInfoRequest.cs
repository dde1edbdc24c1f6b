/*
 * Registers the success callback with the response typed as MenuPlayerinfoRes, cast through object
 * to M.
 */
using System;
using UnityEngine;

public class UserPlayerInfoRequest: MsgPackDataAPIRetryable {

    public UserPlayerInfoRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<MenuPlayerinfoRes>((res) => onSuccess((M)(object)res));
    }
}
