/*
 * Server response wrapping one BattleEffectModel in battleEffect.
 */
using System;

[Serializable]
public class BattleEffectRes : BaseMsgPackDataRes
{
    public BattleEffectModel battleEffect;
}
