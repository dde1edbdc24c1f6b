/*
 * Server response carrying a list of friend entries in applyingFriendList.
 */
using System;

[Serializable]
public class ApplyingFriendListRes : BaseMsgPackDataRes
{
    public FriendDataModel[] applyingFriendList;
}
