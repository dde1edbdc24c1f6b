/// <summary>
/// Subscribes OnAddUnit on initialization; the handler returns early for player units and changes
/// nothing for any unit.
/// </summary>
public class BattleGoblinTutorial : BattleTutorial
{
	private const int enemyHp = 5000;
	private const int enemyAttack = 400;
	private const int enemyDefence = 100;

	public override void OnInit()
	{
		context.OnAddUnit += OnAddUnit;
	}

	private void OnAddUnit(BattleUnitBase unit)
	{
		if(unit.unitContext.parameter.type == BattleParameterType.Player)
		{
			return;
		}
	}
}
