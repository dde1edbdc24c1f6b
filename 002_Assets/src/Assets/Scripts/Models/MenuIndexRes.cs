/*
 * Response carrying one MenuDataModel beside the inherited header and maintenance fields.
 */
using System;

[Serializable]
public class MenuIndexRes : BaseMsgPackDataRes
{
    public MenuDataModel menuData;
}
