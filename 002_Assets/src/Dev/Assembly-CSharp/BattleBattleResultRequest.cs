/*
 * Retryable battle-result request whose URL comes from the battle type and whose success callback
 * receives a BattleEffectRes cast to M.
 */
using System;
using UnityEngine;

public class BattleBattleResultRequest: MsgPackDataAPIRetryable {

    public BattleBattleResultRequest(): base() {

    }

    // battle, mass, competition, joint, day_quest, pvp, tower
    public void SetBattleType(string battleType) {
        // For example, "pvp" gives /pvp/battle_result.
        setUrl("/" + battleType + "/battle_result");
    }

    override public void SetOnSuccessEvent<M>(Action<M> onSuccess) {
        this.setSuccessEvent<BattleEffectRes>((res) => onSuccess((M)(object)res));
    }
}
