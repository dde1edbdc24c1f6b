/*
 * Response carrying one InputSerialCodeResultModel beside the inherited header and maintenance
 * fields.
 */
using System;

[Serializable]
public class InputSerialCodeRes : BaseMsgPackDataRes
{
    public InputSerialCodeResultModel inputSerialCodeResult;
}
