/*
 * Fetches esoteric skill level data and passes the EsotericSkillLevelMstRes reply, cast to M, to
 * the success callback.
 */
using System;
using UnityEngine;

public class UnitGetEsotericSkillLevelMstRequest: MsgPackDataAPIRetryable {

	public UnitGetEsotericSkillLevelMstRequest(): base() {

	}

	override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
		this.setSuccessEvent<EsotericSkillLevelMstRes>((res) => onSuccess((M)(object)res));
	}

}
