/*
 * Server response carrying an array of BattleNormalSubmitModel entries.
 */
using System;

[Serializable]
public class BattleNormalSubmitRes : BaseMsgPackDataRes
{
    public BattleNormalSubmitModel[] battleNormalSubmit;
}
