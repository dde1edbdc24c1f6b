/*
 * Builds and places the visual attachments of a battle unit: lazily created effect loaders for
 * item recovery and bad statuses, one-off die and run-away effects, a damage text, a shadow, an HP
 * bar, an armor break effect and a target mark. Positions come from the unit's BoxCollider2D
 * through CalcLocalPosition, so the collider must exist before any loader or child is made. Start
 * initialises existing child loaders, adds the damage text, hooks its cleanup to the unit
 * context's OnDestroy, then calls the overridable OnStart for the remaining children. ShowEffect
 * and HideEffect toggle the shadow and HP bar, and PrepareApply reactivates this object before
 * preparing its loaders.
 */
using UnityEngine;

public class UnitEffect : UnitBaseBehaviour {
	// 死亡時エフェクトのプレハブ
	public GameObject dieEffectPrefab;

	// ダメージテキストの位置
	public enum DamageTextPosition
	{
		UpperHigh,	// 上（高）ＨＰバーの上
		UpperLow,	// 上（低）ＨＰバーより下
		Center,		// 中央
		Manual,		// 手動指定
	}
	// ダメージテキストを表示する位置
	public DamageTextPosition damageTextPosition;

	public Transform damageTextTransform; // 手動配置する場合のダメージテキストの参照

	#region 各エフェクト持つか
	/// <summary>
	/// Created on first read as an inactive child at the collider center with autoDestroy true; the
	/// bad status loaders below use false, and blindness and silence sit at CenterFront.
	/// </summary>
	public EffectLoader itemRecoveryEffect {
		get {
			if (_itemRecoveryEffect == null) {
				_itemRecoveryEffect = CreateEffectLoader("Item Recovery", context.setting.dropItem.recoveryEffect, CalcLocalPosition(UnitEffect.Position.Center), true);

			}
			return _itemRecoveryEffect;
		}
	}
	EffectLoader _itemRecoveryEffect;

	public EffectLoader poisonEffect {
		get {
			if (_poisonEffect == null) {
				_poisonEffect = CreateEffectLoader("Poison", context.setting.badStatus.poisonEffect, CalcLocalPosition(UnitEffect.Position.Center), false);
			}
			return _poisonEffect;
		}
	}
	EffectLoader _poisonEffect;

	public EffectLoader paralysisEffect {
		get {
			if (_paralysisEffect == null) {
				_paralysisEffect = CreateEffectLoader("Paralysis", context.setting.badStatus.paralysisEffect, CalcLocalPosition(UnitEffect.Position.Center), false);
			}
			return _paralysisEffect;
		}
	}
	EffectLoader _paralysisEffect;

	public EffectLoader curseEffect {
		get {
			if (_curseEffect == null) {
				_curseEffect = CreateEffectLoader("Curse", context.setting.badStatus.curseEffect, CalcLocalPosition(UnitEffect.Position.Center), false);
			}
			return _curseEffect;
		}
	}
	EffectLoader _curseEffect;

	public EffectLoader blindnessEffect {
		get {
			if (_blindnessEffect == null) {
				_blindnessEffect = CreateEffectLoader("Blindness", context.setting.badStatus.blindnessEffect, CalcLocalPosition(UnitEffect.Position.CenterFront), false);
			}
			return _blindnessEffect;
		}
	}
	EffectLoader _blindnessEffect;

	public EffectLoader silenceEffect {
		get {
			if (_silenceEffect == null) {
				_silenceEffect = CreateEffectLoader("Blindness", context.setting.badStatus.silenceEffect, CalcLocalPosition(UnitEffect.Position.CenterFront), false);
			}
			return _silenceEffect;
		}
	}
	EffectLoader _silenceEffect;

	#endregion
	protected GameObject hpBarObject;
	protected GameObject targetMarkObject;
	GameObject _shadowObject;

	DamageText _damageText;

	void Start() {
		// Passing true also reaches loaders on inactive children, such as those CreateEffectLoader
		// has already deactivated.
		foreach (var l in GetComponentsInChildren<EffectLoader>(true)) {
			l.Init(context, unit);
		}
		// Without a damage text prefab, _damageText stays null and both ShowDamageText overloads
		// return without doing anything.
		if (context.setting.damageText.damageTextPrefab != null) {
			var damageTextObject = GameObjectUtility.AddChild("Damage Text", gameObject);
			_damageText = damageTextObject.AddComponent<DamageText>();
			_damageText.Init(context);
			var t = damageTextObject.transform;
			var bodyRect = unit.boxCollider2D;
			// The text is drawn at half scale in x and y.
			t.localScale = new Vector3(0.5f, 0.5f, 1f);
			t.localPosition = CalcDamageTextPosition();
		}

		// Queued damage text entries are cleared when the unit context is destroyed;
		// DeleteDamageText returns early in the null case.
		unitContext.OnDestroy += DeleteDamageText;

		OnStart();
	}

	protected virtual void OnStart() {
		if (context.setting.shadow.unitShadow != null && CommonScene.isEffectEnabled) {
			// Parented to the unit's parent, outside this object, and skipped entirely when
			// CommonScene.isEffectEnabled is false.
			var shadow = GameObjectUtility.AddChild<UnitShadow>("Shadow", unit.transform.parent.gameObject);
			shadow.Init(unit);
			_shadowObject = shadow.gameObject;
		}

		// 味方以外のみ生成
		if (unitContext.parameter.type != UnitType.Player && context.setting.hpBar.hpBarPrefab != null) {
			hpBarObject = GameObjectUtility.AddChild(gameObject, context.setting.hpBar.hpBarPrefab);
			hpBarObject.transform.localPosition = CalcLocalPosition(UnitEffect.Position.Top);
			var hpBar = hpBarObject.GetComponent<HpBar>();
			hpBar.Init(unit);

			// pvpは敵味方ともに作成するが、色を変更する
			if (context.battleType == BattleType.Pvp) {
				hpBar.barSprite.color = Color.red;
			}
		}

		// !=味方で作成。敵のみHPバー作成とは限らないが、ターゲットマークは作る
		if (unitContext.parameter.type != UnitType.Player) {
			// 超過装甲SE効果を追加
			if (unitContext.initialParameter.superArmorPoint > 0.0f) {
				// The armor break effect is added only when initial super armor is positive and
				// the unit is a BattleUnit; other unit types are passed over without error.
				var targetUnit = unit as BattleUnit;
				if (targetUnit != null) {
					var armorBreakEffect = this.gameObject.AddComponent<ArmorBreakEffect>();
					armorBreakEffect.Init(targetUnit);
				}
			}

			// ターゲットマークプレハブが指定されていれば作成
			if (context.setting.targetUnit.targetMarkPrefab != null) {
				targetMarkObject = GameObjectUtility.AddChild(gameObject, context.setting.targetUnit.targetMarkPrefab);
				targetMarkObject.transform.localPosition = CalcLocalPosition(UnitEffect.Position.Center);
				var targetMarkEffect = targetMarkObject.GetComponent<TargetMarkEffect>();
				targetMarkEffect.Init(unit);
			}
		}
	}

	/// <summary>
	/// ダメージテキストの座標を計算
	/// </summary>
	Vector3 CalcDamageTextPosition() {
		Vector3 result;
		switch (damageTextPosition) {
		// Unlisted values fall back to UpperHigh. Example: collider center y 0.5 and size y 1 give
		// Top y 1.0; with padding 0.2, UpperHigh yields 1.2 and UpperLow 0.8.
		default:
		case DamageTextPosition.UpperHigh:
			result = CalcLocalPosition(UnitEffect.Position.Top);
			result.y += context.setting.damageText.padding;
			break;
		case DamageTextPosition.UpperLow:
			result = CalcLocalPosition(UnitEffect.Position.Top);
			result.y -= context.setting.damageText.padding;
			break;
		case DamageTextPosition.Center:
			result = CalcLocalPosition(UnitEffect.Position.Center);
			break;
		case DamageTextPosition.Manual:
			// Manual needs damageTextTransform assigned; its localPosition is copied as is,
			// relative to that transform's own parent.
			result = damageTextTransform.localPosition;
			break;
		}
		return result;
	}

	/// <summary>
	/// エフェクト表示
	/// </summary>
	public void ShowEffect() {
		// ShadowがオブジェクトがUnitEffectの外側に作られるため別途表示制御を行う
		if (_shadowObject != null) {
			_shadowObject.SetActive(true);
		}
		// Only the shadow and HP bar are toggled; the target mark and damage text keep their
		// state.
		if (hpBarObject != null) {
			hpBarObject.SetActive(true);
		}
	}
	/// <summary>
	/// エフェクト非表示
	/// </summary>
	public void HideEffect() {
		// ShadowがオブジェクトがUnitEffectの外側に作られるため別途表示制御を行う
		if (_shadowObject != null) {
			_shadowObject.SetActive(false);
		}
		if (hpBarObject != null) {
			hpBarObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// 死亡エフェクトのロード
	/// </summary>
	public GameObject LoadDieEffect() {
		// Bottom has no case in CalcLocalPosition, so the die effect is placed at the local
		// origin; a new loader child is made on every call.
		var loader = CreateEffectLoader("Die Effect", dieEffectPrefab, CalcLocalPosition(UnitEffect.Position.Bottom), true);
		return loader.Load(unit);
	}

	// 逃げた効果
	public GameObject LoadRunAwayEffect() {
		var loader = CreateEffectLoader("Run Away Effect", context.setting.AI.runAwayEffect, CalcLocalPosition(UnitEffect.Position.Center), true);
		return loader.Load(unit);
	}

	/// <summary>
	/// エフェクトロード作成
	/// </summary>
	public EffectLoader CreateEffectLoader(string name, GameObject effect, Vector3 localPosition, bool autoDestroy) {
		// The loader is deactivated before its fields are set and is still inactive when returned.
		var loader = GameObjectUtility.AddChild<EffectLoader>(name, this.gameObject);
		loader.gameObject.SetActive(false);
		loader.transform.localPosition = localPosition;
		loader.effect = effect;
		loader.autoDestoryEffect = autoDestroy;
		loader.Init(context, unit);
		return loader;
	}

	/// <summary>
	/// エフェクトロード作成
	/// </summary>
	public EffectLoader CreateEffectLoader(string name, GameObject effect, Position position, bool autoDestroy) {
		// Converts the named position through CalcLocalPosition and delegates to the Vector3
		// overload.
		return CreateEffectLoader(name, effect, CalcLocalPosition(position), autoDestroy);
	}

	/// <summary>
	/// ローカル座標を計算
	/// </summary>
	public Vector3 CalcLocalPosition(Position position) {
		Vector3 result;
		var bodyRect = unit.boxCollider2D;
		switch (position) {
		case Position.Top:
			result = bodyRect.center;
			// Top adds half the collider height, e.g. center y 0.5 and size y 1 give y 1.0.
			result.y += bodyRect.size.y / 2.0f;
			break;
		case Position.Center:
			result = bodyRect.center;
			break;
		case Position.CenterFront:
			result = bodyRect.center;
			// CenterFront keeps the center's x and y but forces z to -0.1.
			result.z = -0.1f;
			break;
		default:
			// Bottom and any other value land here, giving the local origin.
			result = Vector3.zero;
			break;
		}
		return result;
	}

	#region ダメージテキスト
	public void ShowDamageText(int damage, DamageTypeSetting typeSetting) {
		if (_damageText == null) {
			return;
		}
		_damageText.Add(damage.ToString(), typeSetting.color, typeSetting.iconName, 0, typeSetting.fontScale);
	}
	public void ShowDamageText(DamageTypeSetting typeSetting) {
		if (_damageText == null) {
			return;
		}
		// Empty text, so only the setting's color, icon and font scale are shown.
		_damageText.Add(string.Empty, typeSetting.color, typeSetting.iconName, 0, typeSetting.fontScale);
	}

	void DeleteDamageText() {
		if (_damageText == null) {
			return;
		}
		_damageText.DeleteAllEntry();
	}
	#endregion

	/// <summary>
	/// エフェクトロードを準備する
	/// </summary>
	public void PrepareApply() {
		// This object is activated first so that its children can count as active in the
		// hierarchy; without includeInactive only those active loaders are reached, and ones still
		// inactive from CreateEffectLoader are skipped.
		base.gameObject.SetActive(true);
		foreach (var l in GetComponentsInChildren<EffectLoader>()) {
			l.PrepareApply();
		}
	}

	public enum Position
	{
		Top,	// バストップ
		Center,	// バスの中央
		CenterFront,	//中央かつ手前
		Bottom,	// 足元
	}
}
