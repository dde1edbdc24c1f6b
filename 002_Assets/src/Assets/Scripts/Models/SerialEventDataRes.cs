/*
 * Response carrying the serial event list.
 */
using System;

[Serializable]
public class SerialEventDataRes : BaseMsgPackDataRes
{
    public SerialEventDataModel[] serialEventDataList;
}
