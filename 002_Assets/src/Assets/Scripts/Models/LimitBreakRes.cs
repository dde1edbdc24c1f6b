/*
 * Response carrying one LimitBreakResultModel beside the inherited header and maintenance fields.
 */
using System;

[Serializable]
public class LimitBreakRes : BaseMsgPackDataRes
{
    public LimitBreakResultModel limitBreak;
}
