/*
 * Response carrying one CollectionListModel beside the inherited header and maintenance fields.
 */
using System;

[Serializable]
public class CollectionListRes : BaseMsgPackDataRes
{
    public CollectionListModel collectionList;
}
