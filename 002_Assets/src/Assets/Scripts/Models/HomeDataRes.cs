/*
 * Response carrying one HomeDataModel beside the inherited header and maintenance fields.
 */
using System;

[Serializable]
public class HomeDataRes : BaseMsgPackDataRes
{
    public HomeDataModel homeData;
}
