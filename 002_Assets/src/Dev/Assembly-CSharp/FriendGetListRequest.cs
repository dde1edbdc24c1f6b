/*
 * Registers the success callback with the response typed as FriendListDataRes, cast through object
 * to the caller's type M.
 */
using System;
using UnityEngine;

public class FriendGetListRequest: MsgPackDataAPIRetryable {

    public FriendGetListRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<FriendListDataRes>((res) => onSuccess((M)(object)res));
    }
}
