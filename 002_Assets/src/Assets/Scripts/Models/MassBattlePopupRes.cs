/*
 * Response carrying one MassBattlePopupModel beside the inherited header and maintenance fields.
 */
using System;

[Serializable]
public class MassBattlePopupRes : BaseMsgPackDataRes
{
    public MassBattlePopupModel massBattlePopup;
}
