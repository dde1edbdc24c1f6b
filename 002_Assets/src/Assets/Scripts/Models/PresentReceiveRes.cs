/*
 * Response wrapping the present receive list.
 */
using System;

[Serializable]
public class PresentReceiveRes : BaseMsgPackDataRes
{
    public PresentReceiveListModel presentReceive;
}
