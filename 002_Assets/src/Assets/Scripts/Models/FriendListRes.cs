/*
 * Response carrying friend arrays and the request count, on top of BaseMsgPackDataRes.
 */
using System;

[Serializable]
public class FriendListRes : BaseMsgPackDataRes
{
    public FriendDataModel[] friendList;
    public FriendDataModel[] applyingFriendList;
    public int friendApplyCount;
}
