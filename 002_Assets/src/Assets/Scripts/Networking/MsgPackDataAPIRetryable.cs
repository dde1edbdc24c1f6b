/// <summary>
/// 通信が切れた時にリトライできる API
/// </summary>
public class MsgPackDataAPIRetryable : MsgPackDataAPI {

    public MsgPackDataAPIRetryable(): base() {

    }

    /// <summary>
    /// Always true, so every request class deriving from this one reports itself as retryable.
    /// </summary>
    public override bool IsRetryable {
        get {
            return true;
        }
    }
}
