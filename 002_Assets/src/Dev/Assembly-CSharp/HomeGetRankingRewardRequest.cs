/*
 * Registers the success callback with the response typed as RankingRewardRes, cast through object
 * to the caller's type M.
 */
using System;
using UnityEngine;

public class HomeGetRankingRewardRequest: MsgPackDataAPIRetryable {

    public HomeGetRankingRewardRequest(): base() {

    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<RankingRewardRes>((res) => onSuccess((M)(object)res));
    }
}
