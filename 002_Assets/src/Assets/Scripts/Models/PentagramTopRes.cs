/*
 * Response carrying one PentagramTopModel beside the inherited header and maintenance fields.
 */
using System;

[Serializable]
public class PentagramTopRes : BaseMsgPackDataRes
{
    public PentagramTopModel pentagramTop;
}
