// The base of the pages that live in the game's main scene.
public class GamePageBase : PageRoot
{
}
