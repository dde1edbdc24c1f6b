/// <summary>
/// レスポンスの基底クラス。メンテナンス中はどのレスポンスにも maintenance が入る
/// </summary>
public class BaseMsgPackDataRes {

    public MsgPackDataHeader header;
    public MaintenanceModel maintenance;
}
