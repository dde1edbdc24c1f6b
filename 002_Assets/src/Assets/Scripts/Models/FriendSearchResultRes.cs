/*
 * Response carrying the found users as an array of FriendDataModel entries.
 */
using System;

[Serializable]
public class FriendSearchResultRes : BaseMsgPackDataRes
{
    public FriendDataModel[] searchUsersResult;
}
