/*
 * Response carrying an array of PartyModel beside the inherited header and maintenance fields.
 */
using System;

[Serializable]
public class PartyRes : BaseMsgPackDataRes
{
    public PartyModel[] partyList;
}
