/*
 * Response carrying user data under two fields, user and user_data.
 */
using System;

[Serializable]
public class UserDataRes : BaseMsgPackDataRes
{
    public UserDataModel user;
    public UserDataModel user_data;
}
