// The game's sprite (drawn as a UISprite).
public class UICustomSprite : UISprite
{
}
