/*
 * Registers the success callback with the response typed as LoginBonusResultRes, cast through
 * object to M.
 */
using System;
using UnityEngine;

public class LoginbonusCheckRequest: MsgPackDataAPIRetryable {

    public LoginbonusCheckRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<LoginBonusResultRes>((res) => onSuccess((M)(object)res));
    }
}
