// A link of a web page: its text, and the message with JSON data that the page's script sends the game.
public class WebviewLinkModel
{
    public string text;
    public string message;
    public string data;
}
