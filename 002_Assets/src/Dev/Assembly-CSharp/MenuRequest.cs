/*
 * Loads the menu index and passes the MenuIndexRes reply, cast to M, to the success callback.
 */
using System;
using UnityEngine;

public class MenuRequest: MsgPackDataAPIRetryable {

    public MenuRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<MenuIndexRes>((res) => onSuccess((M)(object)res));
    }
}
