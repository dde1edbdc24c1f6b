/*
 * Response type that adds nothing to the header and maintenance fields it inherits from
 * BaseMsgPackDataRes.
 */
using System;

[Serializable]
public class BigBannerRes : BaseMsgPackDataRes
{
}
