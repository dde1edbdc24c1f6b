/*
 * Registers the success callback with the response typed as HomeBannersRes, cast through object to
 * M.
 */
using System;
using UnityEngine;

public class InfoGetHomeBannersRequest: MsgPackDataAPIRetryable {

    public InfoGetHomeBannersRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<HomeBannersRes>((res) => onSuccess((M)(object)res));
    }
}
