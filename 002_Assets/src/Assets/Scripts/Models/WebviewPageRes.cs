// A web page of the game server as the web view shows it: its links.
public class WebviewPageRes : BaseMsgPackDataRes
{
    public WebviewLinkModel[] links;
}
