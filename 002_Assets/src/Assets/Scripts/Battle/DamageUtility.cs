// The game's own namespace DamageUtility; BattleUnitContext names it in a using, the damage types it uses are global.
namespace DamageUtility
{
}
