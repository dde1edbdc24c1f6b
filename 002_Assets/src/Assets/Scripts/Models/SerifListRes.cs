/*
 * Response wrapping a serif list.
 */
using System;

[Serializable]
public class SerifListRes : BaseMsgPackDataRes
{
    public SerifListModel serifList;
}
