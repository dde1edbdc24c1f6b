/*
 * Response whose payload is an array of world map records.
 */
using System;

[Serializable]
public class WorldMapListRes : BaseMsgPackDataRes
{
    public WorldMapDataModel[] worldMapList;
}
