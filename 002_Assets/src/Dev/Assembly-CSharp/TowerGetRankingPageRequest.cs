/*
 * Fetches a tower ranking page; SetDataId(2, 1) appends "?tower_mst_id=2&tower_difficulty=1", and
 * the TowerRankingListRes reply is cast to M.
 */
using System;
using UnityEngine;

public class TowerGetRankingPageRequest : MsgPackDataAPIRetryable {

    public TowerGetRankingPageRequest() : base() {

    }

    public void SetDataId(int id, int difficulty) {
        setUrl(Url + "?tower_mst_id=" + id + "&tower_difficulty=" + difficulty);
    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<TowerRankingListRes>((res) => onSuccess((M)(object)res));
    }
}
