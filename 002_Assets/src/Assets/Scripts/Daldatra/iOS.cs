// The game's iOS-only namespace; UnitSalePageController names it in a using, nothing of it is used off iOS.
namespace Daldatra.iOS
{
}
