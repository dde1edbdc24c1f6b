/*
 * Response carrying one MonthlyPaidModel beside the inherited header and maintenance fields.
 */
using System;

[Serializable]
public class MonthlyPaidRes : BaseMsgPackDataRes
{
    public MonthlyPaidModel monthlyPaid;
}
