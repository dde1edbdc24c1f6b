/*
 * Collects unit skill commands and applies their effects as components on units or on this object,
 * recording which components each effect enabled so DisableSkill can undo them. Skills without
 * conditions are passive and are applied when a wave starts; skills with conditions each get a
 * SkillActiveComponent that is prepared at the same time. Three flags remember whether battle,
 * player and enemy targets already carry the passive effects. The continue event resets the player
 * flag and the wave-init event resets the enemy flag, so the next wave start applies effects only
 * to the groups that were rebuilt. In competition battles, passive enemy effects are also given to
 * units spawned mid-battle.
 */
using UnityEngine;
using System.Collections.Generic;
using Amoeba;

public class UnitSkillGenerator : MonoBehaviour {
	/// <summary>
	/// The owner is used only for Self targets. The map holds, for each effect, the components that
	/// effect was enabled on.
	/// </summary>
	private class SkillData
	{
		public BattleUnitBase owner;
		public Dictionary<UnitSkillEffect, HashSet<SkillEffectComponent>> effectiveEffects = new Dictionary<UnitSkillEffect, HashSet<SkillEffectComponent>>();
	};

	private BattleContext _context;
	private List<UnitSkillCommand> _passiveSkills = new List<UnitSkillCommand>();
	private List<SkillActiveComponent> _activeSkills = new List<SkillActiveComponent>();
	/// <summary>
	/// The key set is every command accepted by AddSkills. DisableSkill and the Enable methods
	/// index it directly, so the command must have been added first.
	/// </summary>
	private Dictionary<UnitSkillCommand, SkillData> _effectiveSkills = new Dictionary<UnitSkillCommand, SkillData>();

	// デバッグ用．有効化できていないスキルがあれば確認できる
	public bool isEffectiveSkillTargetBattle = false;
	public bool isEffectiveSkillTargetPlayers = false;
	public bool isEffectiveSkillTargetEnemies = false;

	/// <summary>
	/// Init this instance.
	/// </summary>
	/// <param name="context">Context.</param>
	public void Init(BattleContext context) {
		_context = context;
		_context.OnStartWave += PrepareSkills;
		_context.OnContinue += OnCreatePlayers;
		_context.OnInitWave += OnCreateEnemies;
	}

	/// <summary>
	/// スキルを追加する
	/// </summary>
	public void AddSkills(UnitSkillCommand[] skills, BattleUnitBase owner = null) {
		foreach (var skill in skills) {
			// 必ず効果を持つのでそうでないのは除く
			if (ArrayUtility.IsNullOrEmpty(skill.effectList)) {
				continue;
			}

			// 条件がない場合は，パッシブなスキルとする
			if (ArrayUtility.IsNullOrEmpty(skill.conditionList)) {
				_passiveSkills.Add(skill);
			}
			// アクティブ用のコンポーネントを生成する
			else {
				SkillActiveComponent activeSkill = gameObject.AddComponent<SkillActiveComponent>();
				activeSkill.Init(_context, skill);
				_activeSkills.Add(activeSkill);
			}

			SkillData skillData = new SkillData();
			skillData.owner = owner;
			foreach (var effect in skill.effectList) {
				skillData.effectiveEffects[effect] = new HashSet<SkillEffectComponent>();
			}
			_effectiveSkills[skill] = skillData;
		}
	}

	/// <summary>
	/// Preparations the skills.
	/// 戦闘開始時のスキルの初期化
	/// </summary>
	private void PrepareSkills() {
		foreach (var skill in _passiveSkills) {
			PreparePassiveSkill(skill);
		}

		foreach (var skill in _activeSkills) {
			skill.Prepare();
		}

		isEffectiveSkillTargetBattle = true;
		isEffectiveSkillTargetPlayers = true;
		isEffectiveSkillTargetEnemies = true;

		// 競合バトルでは途中で生成されるユニットにも効果を適用する
		if (_context.battleType != BattleType.Competition) {
			return;
		}
		// The handler is added on every wave start of a competition battle.
		_context.OnAddUnit += OnSpawnCompetitionUnit;
	}
	
	/// <summary>
	/// 未適用の対象に対してパッシブスキルの効果を有効化する
	/// </summary>
	/// <param name="skill">Skill.</param>
	private void PreparePassiveSkill(UnitSkillCommand skill) {
		if (!isEffectiveSkillTargetBattle) {
			EnableSkillTargetBattle(skill);
		}
		
		if (!isEffectiveSkillTargetPlayers) {
			EnableSkillTargetPlayers(skill);
		}
		
		if (!isEffectiveSkillTargetEnemies) {
			EnableSkillTargetEnemies(skill);
		}
	}

	/// <summary>
	/// Enables the skill target battle.
	/// バトル対象のスキル効果を生成
	/// </summary>
	/// <param name="skill">Skill.</param>
	public void EnableSkillTargetBattle(UnitSkillCommand skill) {
		foreach (var effect in skill.effectList) {
			// 戦闘の効果でない場合は飛ばす
			if (effect.type != UnitSkillType.Client) { continue; }

			// 戦闘対象でない場合は飛ばす
			if (!IsTargetTypeBattle(effect.targetType)) { continue; }

			// 効果を有効化する
			List<SkillEffectComponent> components = EnableBattleSkillEffect(effect);
			if(components == null) {
				continue;
			}
		
			// 有効にしたコンポーネントを記録しておく
			_effectiveSkills[skill].effectiveEffects[effect].UnionWith(components);
		}
	}

	/// <summary>
	/// Enables the skill target players.
	/// 味方ユニットにスキル効果をセットする
	/// </summary>
	/// <param name="skill">Skill.</param>
	public void EnableSkillTargetPlayers(UnitSkillCommand skill) {
		foreach (var effect in skill.effectList) {
			// 戦闘の効果でない場合は飛ばす
			if (effect.type != UnitSkillType.Client) { continue; }

			// 戦闘対象の場合は飛ばす
			if (IsTargetTypeBattle(effect.targetType)) { continue; }

			// 対象のユニットを取得
			HashSet<BattleUnitBase> target = GetPlayerTargetUnits(skill, effect.targetType);
			// Units that fail any of the effect's limits are removed before components are made.
			target.RemoveWhere((u) => IsInvalidTarget(effect, u));

			// 効果を有効化する
			List<SkillEffectComponent> components = EnableUnitSkillEffect(target, effect);
			if(components == null) {
				continue;
			}

			// 有効にしたコンポーネントを記録しておく
			_effectiveSkills[skill].effectiveEffects[effect].UnionWith(components);
		}
	}

	/// <summary>
	/// Enables the skill target enemies.
	/// 敵ユニットにスキル効果をセットする
	/// </summary>
	/// <param name="skill">Skill.</param>
	public void EnableSkillTargetEnemies(UnitSkillCommand skill) {
		foreach (var effect in skill.effectList) {
			// 戦闘の効果でない場合は飛ばす
			if (effect.type != UnitSkillType.Client) { continue; }

			// 戦闘対象の場合は飛ばす
			if (IsTargetTypeBattle(effect.targetType)) { continue; }

			// 対象のユニットを取得
			HashSet<BattleUnitBase> target = GetEnemiesTargetUnits(effect.targetType);
            target.RemoveWhere((u) => IsInvalidTarget(effect, u));

			// 効果を有効化する
			List<SkillEffectComponent> components = EnableUnitSkillEffect(target, effect);
			if(components == null) {
				continue;
			}

			// 有効にしたコンポーネントを記録しておく
			_effectiveSkills[skill].effectiveEffects[effect].UnionWith(components);
		}
	}

	/// <summary>
	/// Enables the skill.
	/// 特定のスキルの効果を生成する
	/// </summary>
	/// <param name="skill">Skill.</param>
	public void EnableSkill(UnitSkillCommand skill) {
		EnableSkillTargetBattle(skill);
		EnableSkillTargetPlayers(skill);
		EnableSkillTargetEnemies(skill);
	}

	/// <summary>
	/// Disables the skill.
	/// </summary>
	/// <param name="skill">Skill.</param>
	public void DisableSkill(UnitSkillCommand skill) {
		var skillData = _effectiveSkills[skill];

		// 有効にしたスキルを非活性状態にする
		foreach (var pair in skillData.effectiveEffects) {
			foreach (var component in pair.Value) {
				// A Unity component destroyed together with its unit compares equal to null, so
				// such entries are skipped.
				if(component == null) { continue; }
				component.DisableSkillEffect(pair.Key);
			}
		}

		// 記録を削除
		foreach (var pair in skillData.effectiveEffects) {
			pair.Value.Clear();
		}
	}

	/// <summary>
	/// Enablers the skill effect.
	/// ユニットスキル効果の生成
	/// </summary>
	/// <returns>The skill effect.</returns>
	/// <param name="targets">Targets.</param>
	/// <param name="effect">Effect.</param>
	private List<SkillEffectComponent> EnableUnitSkillEffect(HashSet<BattleUnitBase> targets, UnitSkillEffect effect) {
		// スキル効果のコンポーネントを生成する
		System.Type componentType;
		switch (effect.property) {
		case UnitSkillEffectProperty.Attack:
		case UnitSkillEffectProperty.Defence:
			componentType = typeof(UnitParameterSkillEffect);
			break;	
		case UnitSkillEffectProperty.FireAttack:
		case UnitSkillEffectProperty.WaterAttack:
		case UnitSkillEffectProperty.WindAttack:
		case UnitSkillEffectProperty.LightAttack:
		case UnitSkillEffectProperty.DarkAttack:
			componentType = typeof(UnitAttributeAttackSkillEffect);
			break;	
		case UnitSkillEffectProperty.FireDefence:
		case UnitSkillEffectProperty.WaterDefence:
		case UnitSkillEffectProperty.WindDefence:
		case UnitSkillEffectProperty.LightDefence:
		case UnitSkillEffectProperty.DarkDefence:
			componentType = typeof(UnitAttributeDefenceSkillEffect);
			break;	
		case UnitSkillEffectProperty.DealDamage:
			componentType = typeof(UnitDealDamageSkillEffect);
			break;
		case UnitSkillEffectProperty.DealedDamage:
			componentType = typeof(UnitDealedDamageSkillEffect);
			break;
		case UnitSkillEffectProperty.PoisonAvoidance:
		case UnitSkillEffectProperty.ParalysisAvoidance:
		case UnitSkillEffectProperty.PetrifactionAvoidance:
		case UnitSkillEffectProperty.CurseAvoidance:
		case UnitSkillEffectProperty.DarknessAvoidance:
		case UnitSkillEffectProperty.SilenceAvoidance:
			componentType = typeof(UnitBadStatusResistanceFactorSkillEffect);
			break;
		case UnitSkillEffectProperty.PoisonSuccess:
		case UnitSkillEffectProperty.ParalysisSuccess:
		case UnitSkillEffectProperty.PetrifactionSuccess:
		case UnitSkillEffectProperty.CurseSuccess:
		case UnitSkillEffectProperty.DarknessSuccess:
		case UnitSkillEffectProperty.SilenceSuccess:
			componentType = typeof(UnitBadStatusProbabilitySkillEffect);
			break;
		case UnitSkillEffectProperty.PoisonEffectiveTime:
		case UnitSkillEffectProperty.ParalysisEffectiveTime:
		case UnitSkillEffectProperty.PetrifactionEffectiveTime:
		case UnitSkillEffectProperty.CurseEffectiveTime:
		case UnitSkillEffectProperty.DarknessEffectiveTime:
		case UnitSkillEffectProperty.SilenceEffectiveTime:
			componentType = typeof(UnitBadStatusProbabilitySkillEffect);
			break;
		case UnitSkillEffectProperty.SkillAttack:
		case UnitSkillEffectProperty.UltraSkillAttack:
			componentType = typeof(UnitAttackTypeAttackSkillEffect);
			break;
		case UnitSkillEffectProperty.SkillCritical:
		case UnitSkillEffectProperty.UltraSkillCritical:
			componentType = typeof(UnitAttackTypeCriticalProbabilitySkillEffect);
			break;
        case UnitSkillEffectProperty.SkillRecoverySpeed:
            componentType = typeof(UnitSkillRecoveryTimeSkillEffect);
            break;
		default: return null;
		}

		List<SkillEffectComponent> components = new List<SkillEffectComponent>();
		// Stays empty when no targets remain after filtering.
		foreach(var target in targets)
		{
			// スキル効果コンポーネントを取得する
			UnitSkillEffectComponent component = target.GetComponent(componentType) as UnitSkillEffectComponent;
			if(component == null) {
				component = target.gameObject.AddComponent(componentType) as UnitSkillEffectComponent;
			}

			// スキルを有効にして覚えておく
			component.EnableSkillEffect(effect);
			components.Add(component);
		}
		return components;
	}
	/// <summary>
	/// Determines if is target type battle the specified targetType.
	/// </summary>
	/// <returns><c>true</c> if is target type battle the specified targetType; otherwise, <c>false</c>.</returns>
	/// <param name="targetType">Target type.</param>
	public bool IsTargetTypeBattle(UnitSkillTargetType targetType) {
		return targetType == UnitSkillTargetType.Battle ||
			   targetType == UnitSkillTargetType.Player;
	}

	/// <summary>
	/// プレイヤー対象ユニットを取得
	/// </summary>
	/// <returns>The player target units.</returns>
	/// <param name="targetType">Target type.</param>
	public HashSet<BattleUnitBase> GetPlayerTargetUnits(UnitSkillCommand skill, UnitSkillTargetType targetType) {
		switch(targetType) {
		// Only units whose friend type is Player are taken from the players list.
		case UnitSkillTargetType.OnlyMyParty: {
			HashSet<BattleUnitBase> targets = new HashSet<BattleUnitBase>();
			foreach(var player in _context.players)
			{
				if (player.unitContext.initialParameter.friendType != BattleFriendType.Player) { continue; }
				targets.Add(player);
			}
			return targets;
		}
		// Empty when the skill was added without an owner.
		case UnitSkillTargetType.Self: {
			HashSet<BattleUnitBase> targets = new HashSet<BattleUnitBase>();
			if(_effectiveSkills[skill].owner != null) {
				targets.Add(_effectiveSkills[skill].owner);
			}
			return targets;
		}
		case UnitSkillTargetType.WholeParty:
			return new HashSet<BattleUnitBase>(_context.players);
		// Takes the first Player-type unit flagged as leader, so at most one unit.
		case UnitSkillTargetType.Leader: {
			HashSet<BattleUnitBase> targets = new HashSet<BattleUnitBase>();
			foreach(var player in _context.players) {
				if (player.unitContext.initialParameter.friendType != BattleFriendType.Player) { continue; }
				if (player.unitContext.initialParameter.isLeader)
				{
					targets.Add(player);
					break;
				}
			}
			return targets;
		}
		default:
			return new HashSet<BattleUnitBase>();
		}
	}

	/// <summary>
	/// エネミー対象のユニットを取得
	/// </summary>
	/// <returns>The enemies target units.</returns>
	/// <param name="targetType">Target type.</param>
	public HashSet<BattleUnitBase> GetEnemiesTargetUnits(UnitSkillTargetType targetType) {
		switch(targetType)
		{
		case UnitSkillTargetType.Enemies:
			return new HashSet<BattleUnitBase>(_context.enemies);
		default:
			return new HashSet<BattleUnitBase>();
		}
	}

	/// <summary>
	/// Determines if is invalid target the specified effect unit.
	/// </summary>
	/// <returns><c>true</c> if is invalid target the specified effect unit; otherwise, <c>false</c>.</returns>
	/// <param name="effect">Effect.</param>
	/// <param name="unit">Unit.</param>
	private bool IsInvalidTarget(UnitSkillEffect effect, BattleUnitBase unit) {
		var unitParam = unit.unitContext.initialParameter;

		// 属性が対象でない
		if (effect.attributeLimits != null && !effect.attributeLimits.Contains(unitParam.attribute)) {
			return true;
		}
		
		// バトルタイプが対象でない
		if (effect.battleTypeLimits != null && !effect.battleTypeLimits.Contains(unitParam.unitBattleType)) {
			return true;
		}
		
		// 移動タイプが対象でない
		if (effect.moveTypeLimits != null && !effect.moveTypeLimits.Contains(unitParam.moveType)) {
			return true;
		}
		
		// 職タイプが対象でない
		if (effect.jobLimits != null && !effect.jobLimits.Contains(unitParam.jobType)) {
			return true;
		}
		
		// フィールドが対象でない
		if (effect.fieldLimits != null && !effect.fieldLimits.Contains(unitParam.fieldType)) {
			return true;
		}
		
		// レアリティが対象でない
		if (effect.rarityLimits != null && !effect.rarityLimits.Contains(unitParam.rarity)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Enables the battle skill effect.
	/// バトル効果の生成
	/// </summary>
	/// <param name="effect">Effect.</param>
	private List<SkillEffectComponent> EnableBattleSkillEffect(UnitSkillEffect effect) {
		BattleSkillEffectComponent component = GetComponent<BattleSkillEffectComponent>();
		if(component == null) {
			component = this.gameObject.AddComponent<BattleSkillEffectComponent>();
			component.battleContext = _context;
		}
		component.EnableSkillEffect(effect);

		List<SkillEffectComponent> components = new List<SkillEffectComponent>();
		components.Add(component);
		return components;
	}

	private void OnCreatePlayers() {
		isEffectiveSkillTargetPlayers = false;
	}

	private void OnCreateEnemies() {
		isEffectiveSkillTargetEnemies = false;
	}

	/// <summary>
	/// 競合バトルで途中でユニットが生成されたときのスキル設定
	/// </summary>
	/// <param name="unit">Unit.</param>
	private void OnSpawnCompetitionUnit(BattleUnitBase unit) {
		if (unit.unitContext.parameter.type == UnitType.None || 
			unit.unitContext.parameter.type == UnitType.PvpEnemy) { return; }

		foreach (var skill in _passiveSkills) {
			
			foreach (var effect in skill.effectList) {
				// 敵への効果以外は飛ばす
				if (effect.type != UnitSkillType.Client) { continue; }
				if (effect.targetType != UnitSkillTargetType.Enemies) { continue; }

                if (IsInvalidTarget(effect, unit)) {
                    continue;
                }

				// 効果を有効化する
				HashSet<BattleUnitBase> target = (new HashSet<BattleUnitBase>());
                target.Add(unit);
				List<SkillEffectComponent> components = EnableUnitSkillEffect(target, effect);
				if(components == null) {
					continue;
				}

				// 有効にしたコンポーネントを記録しておく
				_effectiveSkills[skill].effectiveEffects[effect].UnionWith(components);
			}
		}
	}
}
