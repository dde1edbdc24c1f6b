/*
 * Appends the chosen tower id as a query parameter to the existing Url and forwards the empty
 * success response to the caller.
 */
using System;
using UnityEngine;

public class TowerSetTowerSelectionRequest : MsgPackDataAPIRetryable {

	public TowerSetTowerSelectionRequest() : base() {

	}

    public void SetId(int towerMstId) {
		setUrl(Url + "?tower_mst_id=" + towerMstId);
	}

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
		this.setSuccessEvent<EmptyRes>((res) => {
			onSuccess((M)(object)res);
        });
	}
}
