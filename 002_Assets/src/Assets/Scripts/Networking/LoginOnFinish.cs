/// <summary>
/// ログイン完了時に呼ばれる
/// </summary>
public delegate void LoginOnFinish();
