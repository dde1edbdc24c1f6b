/*
 * Request body that wraps a BattleResultModel, set by the constructor.
 */
using System;

[Serializable]
public class BattleResultReq
{
    public BattleResultModel battleResult;

    public BattleResultReq(BattleResultModel battleResult)
    {
        this.battleResult = battleResult;
    }
}
