/*
 * Fetches super skill level data and passes the SuperSkillLevelMstRes reply, cast to M, to the
 * success callback.
 */
using System;
using UnityEngine;

public class UnitGetSuperSkillLevelMstRequest: MsgPackDataAPIRetryable {

	public UnitGetSuperSkillLevelMstRequest(): base() {

	}

	override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
		this.setSuccessEvent<SuperSkillLevelMstRes>((res) => onSuccess((M)(object)res));
	}

}
