/*
 * Builds the PvP battle data query from the chosen party id and the enemy uid.
 */
using UnityEngine;

public class PvpGetBattleDataRequest : MsgPackDataAPIRetryable {

	public PvpGetBattleDataRequest() : base() {

	}

	public void SetIds(int partyDataId, int enemyUid) {
		setUrl(Url + "?party_data_id=" + partyDataId + "&enemy_uid=" + enemyUid);
	}
}
