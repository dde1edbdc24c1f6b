/*
 * Response wrapping shop top data.
 */
using System;

[Serializable]
public class ShopTopRes : BaseMsgPackDataRes
{
    public ShopTopModel shopTop;
}
