/*
 * Response type with no members beyond BaseMsgPackDataRes.
 */
using System;

[Serializable]
public class PvpAttackPartyRes : BaseMsgPackDataRes
{
}
