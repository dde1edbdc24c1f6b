/*
 * Response carrying a PresentBoxTopModel under presentIndex, beside the inherited header and
 * maintenance fields.
 */
using System;

[Serializable]
public class PresentBoxTopRes : BaseMsgPackDataRes
{
    public PresentBoxTopModel presentIndex;
}
