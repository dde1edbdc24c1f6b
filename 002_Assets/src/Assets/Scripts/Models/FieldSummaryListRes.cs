/*
 * Response carrying an array of FieldSummaryModel beside the inherited header and maintenance
 * fields.
 */
using System;

[Serializable]
public class FieldSummaryListRes : BaseMsgPackDataRes
{
    public FieldSummaryModel[] fieldSummaryList;
}
