/*
 * Response whose payload is a unit list, alongside the inherited header fields.
 */
using System;

[Serializable]
public class UnitListRes : BaseMsgPackDataRes
{
    public UnitListModel unitList;
}
