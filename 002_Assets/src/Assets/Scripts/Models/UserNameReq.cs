/*
 * Request body holding one name string, set only by the constructor.
 */
using System;

[Serializable]
public class UserNameReq
{
    public string name;

    public UserNameReq(string name)
    {
        this.name = name;
    }
}
