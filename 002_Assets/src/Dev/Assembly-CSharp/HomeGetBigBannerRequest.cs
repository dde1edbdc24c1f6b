/*
 * Requests big banner data; the callback's M must fit BigBannerRes, or the cast throws
 * InvalidCastException.
 */
using System;
using UnityEngine;

public class HomeGetBigBannerRequest: MsgPackDataAPIRetryable {

    public HomeGetBigBannerRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<BigBannerRes>((res) => onSuccess((M)(object)res));
    }
}
