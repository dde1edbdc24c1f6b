// The game's own namespace Heroicrpg; PresentBoxPageController names it in a using, nothing of it is used.
namespace Heroicrpg
{
}
