/*
 * Appends the uid to Url as a query, so uid 42 gives ?uid=42, and delivers MenuPlayerinfoRes cast
 * to M.
 */
using System;
using UnityEngine;

public class UserOtherPlayerInfoRequest: MsgPackDataAPIRetryable {

    public UserOtherPlayerInfoRequest(): base() {

    }

    public void SetUID(int uid) {
        setUrl(Url + "?uid=" + uid);
    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<MenuPlayerinfoRes>((res) => onSuccess((M)(object)res));
    }
}
