/// <summary>
/// レスポンスヘッダーのステータス
/// </summary>
public static class HttpResponseHeader {

    /// <summary>
    /// Only success is named here; other status codes stay plain numbers.
    /// </summary>
    public enum Status {
        Success = 0,
    }
}
