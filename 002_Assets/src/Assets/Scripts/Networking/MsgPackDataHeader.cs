/// <summary>
/// 全レスポンス共通のヘッダー
/// </summary>
public class MsgPackDataHeader {

    public int status;
    public string errorMessage;

    public bool IsSuccess() {
        // Any status other than Success counts as a failure; errorMessage is not consulted.
        return status == (int)HttpResponseHeader.Status.Success;
    }
}
