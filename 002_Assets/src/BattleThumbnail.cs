/*
 * Mirrors one battle unit's state on a thumbnail and turns taps, swipes and long presses on it
 * into skill calls. OnInit caches component references, draws the starting state through UpdateUI,
 * then subscribes handlers to unitContext events, so everything after that is event-driven. HP and
 * ultra-skill gauge changes run as named iTween value tweens that call back into UpdateHp and
 * UpdateUltraSkillPower, with the _view fields holding what is currently drawn. EnableClick and
 * DisableClick share the collider and the uncontrollable filter, and EnableClick refuses while
 * skill recovery, a healer barrier or a disabling bad status holds. Death runs a delayed shrink
 * tween that ends by deactivating the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトル中のサムネイルコンポーネント。
/// </summary>
public class BattleThumbnail : UnitBehaviour
{
	// 一桁達成。
	private const string count10 = ":";
	// 無限大。
	private const string countInfinity = "*";
	// 最大スキル数。
	private const int maxSkillCount = 10;

	// ツイーン名。
	private string _tweenName;

	/// <summary>
	///  顔アイコン。
	/// </summary>
	public UITexture faceIcon;

	/// <summary>
	///  体力ゲージ。
	/// </summary>
	public UISlider hpBar;

	/// <summary>
	/// 危険閾値。
	/// </summary>
	[Range(0f, 1f)]
	public float hpThreshold = 0.25f;

	/// <summary>
	/// 体力数値。
	/// </summary>
	public UILabel hpNum;
	
	/// <summary>
	/// 体力数値り増減アニメーションの時間。
	/// </summary>
	public float hpTweenTime = 0.5f;

	/// <summary>
	/// 通常状態でのHPバー。
	/// </summary>
	public Transform NormalBar;
	
	/// <summary>
	/// 危険状態でのHPバー。
	/// </summary>
	public Transform DangerBar;
	
	/// <summary>
	/// 危険モード中かどうか。
	/// </summary>
	private bool inDangerMode;
	
	/// <summary>
	/// スキルカウンター（1の位）。
	/// </summary>
	public UISlider skillFirstCounter;
	
	/// <summary>
	/// スキルカウンター（10の位）。
	/// </summary>
	public UISlider skillSecoundCounter;
	
	/// <summary>
	/// スキル数を数値で表示する表示
	/// </summary>
	public UILabel skillCountLabel;
	
	/// <summary>
	/// 一桁から十桁までのスキルカウントテーブル。
	/// </summary>
	[Range(0f, 1f)]
	public float[] skillCounterValues;

	/// <summary>
	/// 奥義ゲージ。
	/// </summary>
	public UISlider ultraSkillBar;
	
	/// <summary>
	/// 奥義ゲージの増減アニメーション時間。
	/// </summary>
	public float ultraSkillBarTweenTime = 0.5f;

	/// <summary>
	/// プレイヤー用の枠。
	/// </summary>
	public GameObject normalFrame;

	/// <summary>
	/// ヘルパー・救援用の枠。
	/// </summary>
	public GameObject friendFrame;

	/// <summary>
	/// 奥義ふるぱわちゃーじ演出。
	/// </summary>
	public GameObject fullPowerEffect;

	/// <summary>
	/// スキル発動後加算演出。 
	/// </summary>
	public EffectLoader skillStaterEffectLoader;

	/// <summary>
	/// タッチ演出。
	/// </summary>
	public GameObject touchEffect;
	
	/// <summary>
	/// タッチ演出表示時間。
	/// </summary>
	public float touchEffectDispTime = 0.3f;

	// 属性UI。
	public AttributeUI fireUI;
	public AttributeUI waterUI;
	public AttributeUI windUI;
	public AttributeUI lightUI;
	public AttributeUI darkUI;
	/// <summary>
	/// UpdateUI turns on the one job icon matching unitBattleType; nothing in this class turns
	/// these off again.
	/// </summary>
	public GameObject jobLongUI;
	public GameObject jobShortUI;
	public GameObject jobMagicUI;
	public GameObject jobHealingUI;

	// 必殺技発動回数表示。
	public GameObject skillUseCount;
	/// <summary>
	/// ShowSkillUseCount fills these from the runtime superSkillCount and esotericSkillCount.
	/// </summary>
	public UILabel skillUseCountLabel;
	public UILabel ultraSkillUseCountLabel;

	/// <summary>
	/// 死亡時に表示するフィルター。
	/// </summary>
	public InvisibleUIWidget invisibleDeathFilter;
	
	/// <summary>
	/// 行動不能時に表示するフィルター。
	/// </summary>
	public InvisibleUIWidget invisibleUncontrollFilter;
    
    /// <summary>
    /// 状態異常確率表示バフ・デバフアイコン
    /// </summary>
    public GameObject badStatusIcon;

    /// <summary>
    /// 死亡エフェクト。
    /// </summary>
    public GameObject thumbnailDeathEffect;

    /// <summary>
    /// When set, OnClickHandler replaces unit.InvokeSkill on click, and OnSwipeUpHander replaces
    /// the ultra-skill call on an upward swipe.
    /// </summary>
    public System.Action OnClickHandler;
    public System.Action OnSwipeUpHander;

	// 表示中の値。
	private int _viewHp;
	/// <summary>
	/// These lag behind the unit parameters while tweens run; each new tween starts from them, and
	/// UpdateSkillCounter compares against _viewSkillCount to detect a drop.
	/// </summary>
	private float _viewUltraSkillPower;
	private int _viewSkillCount;

	// 選択中の属性UI。
	private AttributeUI _attributeUI;

	// タッチ演出の状態。
	private float _swipeStartTime;
	/// <summary>
	/// A held long press or a forced show keeps Update from hiding the touch effect;
	/// _swipeStartTime is only set by a successful swipe.
	/// </summary>
	private bool _isLongPress;
	private bool _isForceShowTouchEffect;
	private InvisibleUIWidget _invisibleTouchEffect;
	private UISpriteAnimation _touchEffectAnimation;
	private UITweener _touchEffectTween;

	// 必殺技発動回数表示。
	private InvisibleUIWidget _invisibleSkillUseCount;
	private Animation _skillUseCountAnimation;

	// 状態異常アイコン。
	private UISprite _badStatusSprite;
	private InvisibleUIWidget _invisibleBadStatusIcon;
	private UITweener _badStatusIconTween;

	/// <summary>
	/// ユーザー操作を無効にするかどうか。
	/// </summary>
	public bool disableUserInteraction;

	private LongPressTrigger _longPressTrigger;
    
	public string SkillCountMaxStr { get { return count10; } }

	/// <summary>
	/// サムネイルの表示を更新。
	/// </summary>
	protected override void OnInit()
	{
		// The instance ID makes the death tween's name unique per thumbnail, so StopByName on it
		// leaves other thumbnails' tweens running.
		_tweenName = GetInstanceID() + ":updatePvpThumbnail";

		// touchEffect, skillUseCount and badStatusIcon must carry these components, since later
		// calls use the cached references without null checks.
		_invisibleTouchEffect = touchEffect.GetComponent<InvisibleUIWidget>();
		_touchEffectAnimation = touchEffect.GetComponent<UISpriteAnimation>();
		_touchEffectTween = touchEffect.GetComponent<UITweener>();
		_invisibleSkillUseCount = skillUseCount.GetComponent<InvisibleUIWidget>();
		_skillUseCountAnimation = skillUseCount.animation;
		_badStatusSprite = badStatusIcon.GetComponent<UISprite>();
		_invisibleBadStatusIcon = badStatusIcon.GetComponent<InvisibleUIWidget>();
        _badStatusIconTween = badStatusIcon.GetComponent<UITweener>();
		_longPressTrigger = GetComponent<LongPressTrigger>();

		// Runs before the event subscriptions, so the first draw comes straight from current
		// parameters and sets the _view values that later tweens start from.
		UpdateUI();

		// イベントを設定。
		unitContext.thumbnail = this;
		// Registers as the unit's thumbnail and routes each unit event to its handler here.
		unitContext.OnChangeHp += OnChangeHp;
		unitContext.OnChangeSkillCount += OnChangeSkillCount;
		unitContext.OnChangeUltraSkillPower += OnChangeUltraSkillPower;
		unitContext.OnStartBadStatus += OnStartBadStatus;
		unitContext.OnFinishBadStatus += OnFinishBadStatus;
		unitContext.OnStartInBarrier += OnStartInBarrier;
		unitContext.OnFinishInBarrier += OnFinishInBarrier;
		unitContext.OnChangeMode += OnChangeMode;
		unitContext.OnHide += OnHide;
		unitContext.OnShow += OnShow;
		
		// With effects off, particles are reduced and the child named ring_framein under the first
		// child of fullPowerEffect is hidden.
		if( !CommonScene.isEffectEnabled) 
		{
			CommonScene.reduceParticles( fullPowerEffect );
			fullPowerEffect.transform.GetChild(0).Find("ring_framein").gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// サムネイルを更新。
	/// </summary>
	private void UpdateUI()
	{
		// The HP ratio divides by initialParameter.hp, so initialParameter holds base values while
		// parameter holds the changing ones.
		BattleUnitParameter initialParam = unitContext.initialParameter;
		BattleUnitRuntimeParameter runtimeParam = unitContext.parameter;

		// 顔アイコン。
		faceIcon.mainTexture = unit.uiParameter.normalFace;
		
		// 体力・スキルカウンター・奥義ゲージ。
		UpdateHp(runtimeParam.hp);
		UpdateSkillCounter(runtimeParam.skillCount);
		UpdateUltraSkillPower(runtimeParam.ultraSkillPower);

		// 枠。
		// プレイヤー用とヘルパー用。
		switch(initialParam.friendType)
		{
		// Only FriendType.None shows the player frame; Helper and FromParty1 share the friend
		// frame, and any other type hides both.
		case FriendType.None:
			normalFrame.SetActive(true);
			friendFrame.SetActive(false);
			break;
		case FriendType.Helper:
			normalFrame.SetActive(false);
			friendFrame.SetActive(true);
			break;
		case FriendType.FromParty1:
			normalFrame.SetActive(false);
			friendFrame.SetActive(true);
			break;
		default:
			normalFrame.SetActive(false);
			friendFrame.SetActive(false);
			break;
		}
		// 属性・職業。
		switch(initialParam.attribute)
		{
		case UnitBattleAttribute.Fire:
			_attributeUI = fireUI;
			break;
		case UnitBattleAttribute.Water:
			_attributeUI = waterUI;
			break;
		case UnitBattleAttribute.Wind:
			_attributeUI = windUI;
			break;
		case UnitBattleAttribute.Light:
			_attributeUI = lightUI;
			break;
		case UnitBattleAttribute.Dark:
			_attributeUI = darkUI;
			break;
		}
		// A new full-power effect is instanced under fullPowerEffect from the attribute's prefab;
		// it starts active only if the gauge is at least 1 and the HP just drawn is above zero.
		_attributeUI.icon.SetActive(true);
		_attributeUI.fullPowerEffect = GameObjectUtility.AddChild(fullPowerEffect, _attributeUI.fullPowerEffectPrefab);
		_attributeUI.fullPowerEffect.SetActive(unitContext.parameter.ultraSkillPower >= 1f && _viewHp > 0);
		switch(initialParam.unitBattleType)
		{
		case UnitBattleType.LongPhysic:
			jobLongUI.SetActive(true);
			break;
		case UnitBattleType.ShortPhysic:
			jobShortUI.SetActive(true);
			break;
		case UnitBattleType.AttackMagic:
			jobMagicUI.SetActive(true);
			break;
		case UnitBattleType.HealingMagic:
			jobHealingUI.SetActive(true);
			break;
		}

		// スキル加算演出と状態異常アイコン。
		skillStaterEffectLoader.effect = _attributeUI.skillStaterEffectPrefab;
		// The loader gets the attribute's prefab and stays hidden until UpdateSkillCounter calls
		// Load; the bad status tween stays off until a status starts.
		skillStaterEffectLoader.Init(context, unit);
		skillStaterEffectLoader.gameObject.SetActive(false);
		_badStatusIconTween.enabled = false;
	}

	#region 必殺技ゲージ

	void Update()
	{
    	// Hides a visible touch effect once no long press is held, it is not forced, and
    	// touchEffectDispTime has passed since the swipe. Example: swipe at 10.0 s with 0.3 s
    	// shows it until the first frame at or after 10.3 s. An effect shown by a long press is
    	// hidden on the first frame after release, since _swipeStartTime is old.
    	if(_invisibleTouchEffect.visible)
    	{
    		if(_isLongPress)
    			return;

    		if(_isForceShowTouchEffect || Time.time < _swipeStartTime + touchEffectDispTime)
    			return;

    		HideTouchEffect();
    	}
	}

	private void OnClick()
	{
		// Clicks do nothing while disableUserInteraction is set.
		if(disableUserInteraction)
		{
			return;
		}

		if(OnClickHandler != null)
    	{
    		OnClickHandler();
    		return;
    	}
		unit.InvokeSkill();
	}

    private void OnSwipe(List<SwipeTrigger.SwipeType> types)
	{
		// Only an UP swipe counts, and the effect and timer start only if InvokeUltraSkill reports
		// success.
		if(types.Contains(SwipeTrigger.SwipeType.UP))
		{
			if(OnSwipeUpHander != null)
			{
				OnSwipeUpHander();
				return;
			}

			// スワイプすると奥義発動。
			if(!unit.InvokeUltraSkill())
	        {
    	        return;
        	}
			_swipeStartTime = Time.time;
			ShowTouchEffect();
		}
    }

    private void OnLongPress(bool isStart)
    {
    	// Release only clears the flag and leaves hiding to Update; a press start shows the effect
    	// only if the ultra skill can be invoked.
    	_isLongPress = isStart;
    	if(!isStart)
    		return;

    	if(!unit.CanInvokeUltraSkill()) {
			return;
    	}
		ShowTouchEffect();
    }

	#endregion

	/// <summary>
	/// ユニットの体力を更新。
	/// </summary>
	private void OnChangeHp()
	{
		// Stopping the running tween of the same name first makes a new change restart from the
		// value on screen. Example: showing 800 while heading to 500, a new HP of 300 tweens 800
		// to 300 over hpTweenTime.
		string tweenName = this.gameObject.name + ":updateHp";
		iTween.StopByName(tweenName);

		// 体力ツイーン。
		Hashtable param = new Hashtable();
		param["name"] = tweenName;
		param["from"] = (float)_viewHp;
		param["to"] = (float)unitContext.parameter.hp;
		param["time"] = hpTweenTime;
		param["onupdate"] = "UpdateHpTween";
		// iTween calls these methods by name on this object, passing the interpolated value to
		// UpdateHpTween.
		param["oncomplete"] = "OnCompleteHpTween";

		iTween.ValueTo(this.gameObject, param);
	}

	/// <summary>
	/// 体力ツイーンの更新。
	/// </summary>
	/// <param name="value">Value.</param>
	private void UpdateHpTween(float value)
	{
		// Rounds the tweened float so the label shows whole HP, e.g. 412.6 becomes 413.
		UpdateHp(Mathf.RoundToInt(value));
	}

	/// <summary>
	/// 体力を更新。
	/// </summary>
	/// <param name="hp">Hp.</param>
	private void UpdateHp(int hp)
	{
		_viewHp = hp;
		// Ratio against base HP decides the state: 200 of 1000 gives 0.2, below the 0.25 default,
		// so the number blinks and the danger bar turns on; exactly 0 turns the warning off.
		float hpPercent = (float)hp / (float)unitContext.initialParameter.hp;
		hpBar.value = hpPercent;
		hpNum.text = _viewHp.ToString();

		// 危険判定
		if( hpPercent <= float.Epsilon )
		{
			//カラーを白に
			hpNum.GetComponent<TweenColor>().enabled = false;
			hpNum.color = Color.white;
			SwitchDangerMode( false );
		}
		else if( hpPercent < hpThreshold )
		{
			//赤色点滅
			hpNum.GetComponent<TweenColor>().enabled = true;

			// Danger mode is only switched on when entering it, so the alpha tween is not
			// re-enabled on every tween frame.
			if( !this.inDangerMode )
			{
				SwitchDangerMode( true );
			}
		}
		else
		{
			hpNum.GetComponent<TweenColor>().enabled = false;
			hpNum.color = Color.white;
			SwitchDangerMode( false );
		}
	}

	/// <summary>
	/// HPの表示切り替え
	/// </summary>
	/// <param name="inDanger">危険状態かどうか</param>
	private void SwitchDangerMode( bool inDanger )
	{
		this.inDangerMode = inDanger;
		
		if( inDanger )
  		{
  			// Danger shows a red, pulsing bar; leaving it sets the bar black and stops the pulse.
  			this.DangerBar.GetComponent<UISprite>().color = Color.red;
  			this.DangerBar.GetComponent<TweenAlpha>().enabled = true;
		}
		else
		{
  			this.DangerBar.GetComponent<UISprite>().color = Color.black;
  			this.DangerBar.GetComponent<TweenAlpha>().enabled = false;
		}
	}
	
	/// <summary>
	/// 体力変更アニメーションの完了時処理。
	/// </summary>
	private void OnCompleteHpTween()
	{
		// Only the finished tween decides death, so a thumbnail passing through low values
		// mid-tween is not hidden. Any nonzero final value clears the death filter.
		if (_viewHp == 0)
		{
			invisibleDeathFilter.Visible();
			_attributeUI.fullPowerEffect.SetActive(false);
			gameObject.SetActive(false);
		}
		else
		{
			invisibleDeathFilter.Invisible();
		}
	}

	/// <summary>
	/// 隙間スキルのカウントを更新。
	/// </summary>
	private void OnChangeSkillCount()
	{
		// The infinity flag is only passed here. Zero count shows the filter; reaching base
		// skillCount plus skillUpCount calls EnableClick, which may still refuse.
		UpdateSkillCounter(unitContext.parameter.skillCount, unitContext.parameter.isInfinitySkillCount);
		if(unitContext.parameter.skillCount == 0)
		{
			// スキルカウントが0の場合はフィルターを表示。
			invisibleUncontrollFilter.Visible();
		}
		else if(unitContext.parameter.skillCount == unitContext.initialParameter.skillCount + unitContext.initialParameter.skillUpCount)
		{
			// スキルカウントが最大に達した場合はタップ可能にする。
			EnableClick();
		}
	}

	/// <summary>
	/// スキルカウンター更新。
	/// </summary>
	/// <param name="count"></param>
	/// <param name="infinity"></param>
	private void UpdateSkillCounter(int count, bool infinity = false)
	{
		// Infinity and counts of maxSkillCount or more are both drawn as 10.
		if(infinity)
			count = maxSkillCount;

		// 10以上はいらない。
		if(count >= maxSkillCount)
			count = maxSkillCount;

		// 第二カウンターは5以上なら5。
		if(count >= 5)
		{
			// Two five-step gauges: 7 gives values[5] and values[2], 3 gives values[3] and
			// values[0], and 10 gives values[5] twice. skillCounterValues needs at least six
			// entries.
			skillFirstCounter.value = skillCounterValues[5];
			skillSecoundCounter.value = skillCounterValues[count - 5];
		}
		else
		{
			skillFirstCounter.value = skillCounterValues[count];
			skillSecoundCounter.value = skillCounterValues[0];
		}

		// The label shows countInfinity for infinity, count10 at the cap, and the number
		// otherwise.
		if(infinity)
			skillCountLabel.text = countInfinity;
		else if(count >= maxSkillCount)
			skillCountLabel.text = count10;
		else
			skillCountLabel.text = count.ToString();

		// Only a drop in the clamped count plays the effect, so 15 to 12 (both 10) plays nothing,
		// and the first call at init compares against 0.
		if( _viewSkillCount > count )
		{
			// ここでスキル発動後演出を呼ぶ
			if(CommonScene.isEffectEnabled)
			{
				skillStaterEffectLoader.Load(gameObject);
			}
		}
		_viewSkillCount = count;
	}

	/// <summary>
	/// 必殺技ゲージを更新。
	/// </summary>
	private void OnChangeUltraSkillPower()
	{
		// Same restart-from-shown-value pattern as HP, without a completion step. The full-power
		// effect follows the target value at once, not the animated one.
		string tweenName = this.gameObject.name + ":updateUltraSkillPower";
		iTween.StopByName(tweenName);
		
		// 必殺技ゲージのツイーン。
		Hashtable param = new Hashtable();
		param["name"] = tweenName;
		param["from"] = _viewUltraSkillPower;
		param["to"] = unitContext.parameter.ultraSkillPower;
		param["time"] = ultraSkillBarTweenTime;
		param["onupdate"] = "UpdateUltraSkillPower";
		
		iTween.ValueTo(this.gameObject, param);
		
		_attributeUI.fullPowerEffect.SetActive(unitContext.parameter.ultraSkillPower >= 1f);
	}

	/// <summary>
	/// 必殺技ゲージを更新。
	/// </summary>
	/// <param name="power">Power.</param>
	private void UpdateUltraSkillPower(float power)
	{
		// Serves both the initial draw and each tween frame.
		_viewUltraSkillPower = power;
		ultraSkillBar.value = power;
	}

	#region 必殺技発動回数表示

	/// <summary>
	/// スキル発動回数を表示。
	/// </summary>
	public void ShowSkillUseCount()
	{
		// Labels are refreshed from current parameters each time before the animation replays.
		skillUseCountLabel.text = unitContext.parameter.superSkillCount.ToString();
		ultraSkillUseCountLabel.text = unitContext.parameter.esotericSkillCount.ToString();
		_invisibleSkillUseCount.Visible();
		_skillUseCountAnimation.Play();
	}

	/// <summary>
	/// スキル発動回数を隠す。
	/// </summary>
	public void HideSkillUseCount()
	{
		_skillUseCountAnimation.Stop();
		_invisibleSkillUseCount.Invisible();
	}
    
    #endregion

	/// <summary>
	/// オーナーがunitかどうか。
	/// </summary>
	/// <param name="unit">Unit.</param>
	public bool IsOwner(BattleUnit unit)
	{
		// Reference comparison against the unit this thumbnail belongs to.
		return this.unit == unit;
	}

	/// <summary>
	/// タッチ演出を常時表示。（必殺技使用可能であれば）
	/// </summary>
	public void ForceShowTouchEffect()
	{
		// The forced flag keeps Update from hiding the effect until HideTouchEffect clears it.
		_isForceShowTouchEffect = true;
		ShowTouchEffect();
	}
	
	/// <summary>
	/// タッチ演出の制御。
	/// </summary>
	private void ShowTouchEffect()
	{
		// Showing leaves the forced flag and timer untouched; callers set those first.
		_invisibleTouchEffect.Visible();
		_touchEffectAnimation.enabled = true;
		_touchEffectTween.enabled = true;
	}

	/// <summary>
	/// タッチ演出を隠す。
	/// </summary>
	public void HideTouchEffect()
	{
		_isForceShowTouchEffect = false;
		_touchEffectAnimation.enabled = false;
		_touchEffectTween.enabled = false;
		_invisibleTouchEffect.Invisible();
	}

	private void OnChangeMode(BattleUnitMode prev, BattleUnitMode next)
	{
		// Only shows the filter; leaving Skill mode does not hide it, which is left to
		// EnableClick.
		if (next == BattleUnitMode.Skill || unitContext.parameter.skillCount == 0)
		{
			invisibleUncontrollFilter.Visible();
		}
	}

	#region 状態異常

	private void OnStartBadStatus()
	{
		// Paralysis, petrifaction and silence also block clicks, the same three statuses
		// EnableClick checks. The icon is shown whatever the status.
		switch (unitContext.parameter.badStatus.status)
		{
		case BadStatus.Poison:
			_badStatusSprite.spriteName = "icon05"; // 毒状態
			break;
		case BadStatus.Paralysis:
			_badStatusSprite.spriteName = "icon06"; // 麻痺状態
			DisableClick();
			break;
		case BadStatus.Curse:
			_badStatusSprite.spriteName = "icon01"; // 呪い状態
			break;
		case BadStatus.Petrifaction:
			_badStatusSprite.spriteName = "icon04"; // 石化状態
			DisableClick();
			break;
		case BadStatus.Blindness:
			_badStatusSprite.spriteName = "icon02"; // 盲目状態
			break;
		case BadStatus.Silence:
			_badStatusSprite.spriteName = "icon03"; // 沈黙状態
			DisableClick();
			break;
		}
		_invisibleBadStatusIcon.Visible();
		_badStatusIconTween.enabled = true;
	}

	private void OnFinishBadStatus()
	{
		// EnableClick still applies its own checks before the collider comes back.
		EnableClick();
		_invisibleBadStatusIcon.Invisible();
		_badStatusIconTween.enabled = false;
	}

	private void OnStartInBarrier()
	{
		// Barriers block input only for healing-magic units; when a barrier ends, clicks return
		// only if skill recovery is not active.
		if (unitContext.initialParameter.unitBattleType == UnitBattleType.HealingMagic)
		{
			invisibleUncontrollFilter.Visible();
		}
	}

	private void OnFinishInBarrier()
	{
		if (unitContext.initialParameter.unitBattleType == UnitBattleType.HealingMagic && unitContext.parameter.skillRecover == false)
		{
			EnableClick();
		}
	}

	#endregion

	public void EnableClick()
	{
		// Each early return leaves the collider and filter unchanged, so a blocked call keeps the
		// thumbnail unclickable.
		if( unitContext.parameter.skillRecover )
			return;
		
		// スキルリカバー中、もしくは行動不能フィルター表示中なら押せなくする。
		if( unitContext.parameter.barrier != null &&
			unitContext.initialParameter.unitBattleType == UnitBattleType.HealingMagic )
			return;
		
		if( unitContext.parameter.badStatus != null )
		{
			switch (unitContext.parameter.badStatus.status)
			{
			case BadStatus.Paralysis:
			case BadStatus.Petrifaction:
			case BadStatus.Silence:
				return;
			}
		}
		
		// Collider and filter always change together here and in DisableClick.
		collider.enabled = true;
		invisibleUncontrollFilter.Invisible();
	}

	public void DisableClick()
	{
		collider.enabled = false;
		invisibleUncontrollFilter.Visible();
	}

	/// <summary>
	/// OnDie演出を開始。
	/// </summary>
	public void OnDie()
	{
		// The death effect's active state is what OnDisable checks to clean up an unfinished
		// death.
		thumbnailDeathEffect.SetActive(true);
		StartTween();
	}

	/// <summary>
	/// ツイーン開始。
	/// </summary>
	private void StartTween()
	{
		// After a 0.4 s delay the uniform scale goes from the current x to 0.0001 over 0.1 s, then
		// DisableThumbnail deactivates the object.
		iTween.StopByName(_tweenName);
		
		// 拡縮ツイーン。
		Hashtable param = new Hashtable();
		param["name"] = _tweenName;
		param["delay"] = 0.4f;
		param["from"] = transform.localScale.x;
		param["to"] = 0.0001f;
		param["time"] = 0.10f;
		param["onupdate"] = "UpdateScale";
		param["oncomplete"] = "DisableThumbnail";
		
		iTween.ValueTo(this.gameObject, param);
	}
	
	/// <summary>
	/// 拡縮ツイーン開始。
	/// </summary>
	/// <param name="value">Value.</param>
	private void UpdateScale(float value)
	{
		transform.localScale = new Vector3(value,value,value); 
	}

	private void DisableThumbnail()
	{
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// If disabled during the death sequence, the effect is hidden, the tween stopped and the scale
	/// set to the tween's end value.
	/// </summary>
	void OnDisable()
	{
		if(thumbnailDeathEffect.activeSelf)
		{
			thumbnailDeathEffect.SetActive(false);
			iTween.StopByName(_tweenName);
			transform.localScale = new Vector3(0.0001f, 0.0001f, 0.0001f);
		}
	}
	
	void OnEnable()
	{
		// hpが0のサムネイルがEnableになって表示されてしまう場合は非表示。
		if(unitContext != null && unitContext.parameter != null && unitContext.parameter.hp <= 0)
		{
			gameObject.SetActive(false);
		}
	}

	void OnDestoy()
	{
		// Stops this thumbnail's death tween by its unique name.
		iTween.StopByName(_tweenName);
	}

	private void OnHide()
	{
		// Clears any press in progress and hides the touch effect, including a forced one; OnShow
		// only re-enables the trigger.
		_longPressTrigger.ResetPress();
		_longPressTrigger.DisconnectLongPress();
		_longPressTrigger.enabled = false;
		_isLongPress = false;
		HideTouchEffect();
	}

	private void OnShow()
	{
		_longPressTrigger.enabled = true;
	}
}
