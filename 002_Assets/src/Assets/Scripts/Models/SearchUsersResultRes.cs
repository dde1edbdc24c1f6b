/*
 * Response carrying an array of search user results.
 */
using System;

[Serializable]
public class SearchUsersResultRes : BaseMsgPackDataRes
{
    public SearchUsersResultModel[] searchUsersResult;
}
