/*
 * Init subscribes to the unit's break start and OnDestroy unsubscribes. On each break the sound
 * plays if one is named, and the effect is added as a child if it is set and effects are on, with
 * AutoDestoryParticle attached.
 */
using UnityEngine;

/// <summary>
/// アーマーを持つ敵に付ける。アーマーが崩れた(ブレイク)時にSEとエフェクトを出す
/// </summary>
public class ArmorBreakEffect : MonoBehaviour
{
	private BattleUnit _unit;
	private ArmorBreakSetting _setting;

	public void Init(BattleUnit unit)
	{
		_unit = unit;
		_setting = unit.battleContext.setting.armorBreak;
		_unit.unitContext.OnStartBreak += OnStartBreak;
	}

	void OnDestroy()
	{
		if (_unit != null)
		{
			_unit.unitContext.OnStartBreak -= OnStartBreak;
		}
	}

	private void OnStartBreak(BattleUnitBase unit)
	{
		if (!string.IsNullOrEmpty(_setting.breakSeName))
		{
			Singleton<SoundManager>.Instance.PlaySE(_setting.breakSeName);
		}
		if (_setting.breakEffect != null && CommonScene.isEffectEnabled)
		{
			GameObject effect = GameObjectUtility.AddChild(gameObject, _setting.breakEffect);
			effect.AddComponent<AutoDestoryParticle>();
		}
	}
}
