/// <summary>
/// ヘッダーだけのレスポンス
/// </summary>
public class EmptyRes : BaseMsgPackDataRes {
}
