/// <summary>
/// サーバー設定。API_SERVER_URL はホストが起動時に設定する(末尾スラッシュなし)
/// </summary>
public static class APIConfig {

    public static string API_SERVER_URL = string.Empty;
}
