/*
 * Builds the tower battle query; arguments 1, 2, 3, 4 give
 * "?party_data_id=1&tower_mst_id=2&tower_difficulty=3&tower_stage_num=4".
 */
using UnityEngine;

public class TowerGetBattleDataRequest: MsgPackDataAPIRetryable {

    public TowerGetBattleDataRequest(): base() {

    }

    public void SetIds(int partyDataId, int towerMstId, int towerDifficulty, int towerStageNum) {
        setUrl(Url + "?party_data_id=" + partyDataId + "&tower_mst_id=" + towerMstId + "&tower_difficulty=" + towerDifficulty + "&tower_stage_num=" + towerStageNum);
    }
}
