/*
 * Request body pairing an event id with a serial code, both set by the constructor.
 */
using System;

[Serializable]
public class InputSerialCodeReq
{
    public int eventId;
    public string serialCode;

    public InputSerialCodeReq(int eventId, string serialCode)
    {
        this.eventId = eventId;
        this.serialCode = serialCode;
    }
}
