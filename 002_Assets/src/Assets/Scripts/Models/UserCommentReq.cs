/*
 * Request body holding one comment string, set only by the constructor.
 */
using System;

[Serializable]
public class UserCommentReq
{
    public string comment;

    public UserCommentReq(string comment)
    {
        this.comment = comment;
    }
}
