/*
 * Hit trigger carried by a bullet. Normal bullets report their first valid hit to the bullet,
 * which is then removed or frozen; Penetration bullets keep hitting.
 */
using UnityEngine;

public class BulletRangeTrigger : AttackRangeTrigger {

    public BulletType bulletType;

    public enum BulletType
    {
        Normal,
        Penetration,
    }

    private BattleBullet _bullet;

	public void Init(BattleBullet bullet) {
		_bullet = bullet;
	}

	public override bool IsValid (BattleUnitBase unit)
	{
		bool isValid = base.IsValid(unit);
        if (bulletType == BulletType.Normal && isValid)
        {
            _bullet.OnHit();
		}
		return isValid;
	}

	protected override void OnEnable ()
	{
		Clear ();
	}
}
