/*
 * Hands the UserDataRes header to LoginManager.Instance.SetLoginResult before the caller's
 * callback, which then receives the response cast to M.
 */
using System;
using UnityEngine;

public class UserRequest: MsgPackDataAPIRetryable {

    public UserRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<UserDataRes>((res) => {
            LoginManager.Instance.SetLoginResult(res.header);
            onSuccess((M)(object)res);
        });
    }
}
