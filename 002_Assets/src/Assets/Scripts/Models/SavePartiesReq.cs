/*
 * Request holding the parties to save; the constructor stores the given array reference.
 */
using System;

[Serializable]
public class SavePartiesReq
{
    public PartyModel[] parties;

    public SavePartiesReq(PartyModel[] parties)
    {
        this.parties = parties;
    }
}
