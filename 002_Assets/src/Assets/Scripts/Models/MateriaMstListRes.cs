/*
 * Response carrying a MateriaMstListModel and its MateriaSortDataModel sort info.
 */
using System;

[Serializable]
public class MateriaMstListRes : BaseMsgPackDataRes
{
    public MateriaMstListModel materiaMstList;
    public MateriaSortDataModel sortInfo;
}
