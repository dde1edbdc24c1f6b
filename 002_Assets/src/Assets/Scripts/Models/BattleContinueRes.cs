/*
 * Server response wrapping one BattleContinueModel in battleContinue.
 */
using System;

[Serializable]
public class BattleContinueRes : BaseMsgPackDataRes
{
    public BattleContinueModel battleContinue;
}
