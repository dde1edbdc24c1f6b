/*
 * Server response wrapping the BattleDataModel of one battle.
 */
using System;

[Serializable]
public class BattleDataRes : BaseMsgPackDataRes
{
    public BattleDataModel battleData;
}
