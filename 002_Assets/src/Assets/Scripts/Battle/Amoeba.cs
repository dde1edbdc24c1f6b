// The game's own namespace Amoeba; BattleStage, BattleField and UnitSkillGenerator name it in a using, nothing of it is used.
namespace Amoeba
{
}
