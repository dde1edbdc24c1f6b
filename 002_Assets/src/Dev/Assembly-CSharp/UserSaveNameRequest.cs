/*
 * Delivers the success response as UserDataRes, cast through object to M, which must be
 * compatible.
 */
using System;
using UnityEngine;

public class UserSaveNameRequest: MsgPackDataAPI {

    public UserSaveNameRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<UserDataRes>((res) => onSuccess((M)(object)res));
    }
}
