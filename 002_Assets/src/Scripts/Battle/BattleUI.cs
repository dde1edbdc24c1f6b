using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleUI : UIControllerBase {

	/// <summary>
	/// Caps the thumbnail naming sequence: the first thumbnail added is named "thumbnail5", the
	/// next "thumbnail4", and so on, because InitThumbnail subtracts the current list count from
	/// this value.
	/// </summary>
	const int thumbnailMaxCount = 5;

	public Camera uiCamera;
	public UIFont cutinFont;

	public GameObject thumbnailPrefab;
	public UIGrid thumbnailGrid;
	public List<GameObject> thumbnails;
	public InvisibleUIWidget comboCounterRoot;
	public GameObject comboCounter;
	public UILabel comboCountLabel;
	public GameObject comboMultiple;
	public UISprite comboDamageSprite;
	public UILabel comboMultipleLabel;
	public InvisibleUIWidget breakCountRoot;
	public GameObject breakCount;
	public UISprite breakCountSprite;
	public GameObject spModeCounter;
	public UILabel spModeCountLabel;

	public GameObject feverModeCounter;
	public UILabel feverModeCountLabel;
	public UILabel feverModeCountLabelAnim;

	public GameObject anchorCenter;
	public GameObject wavePrefab;
	public HpBar bossBodyHpBar;
	public UISprite boxImage;
	public UILabel itemCountLabel;
	public UILabel itemCountLabelSign;
	public GameObject ItemCountBG;
	public EffectLoader getItemEffectLoader;
	public GameObject ScreenShotButton;
	public GameObject EveryplayEnableButton;
	public GameObject PauseButton;
	public UILabel waveCountLabel;
	public GameObject nextTargetButton;
	public GameObject previousTargetButton;
	public InvisibleUIWidget targetUnitStatus;
	public UILabel targetUnitNameLabel;
	public UILabel targetUnitWeakJobLabel;
	public HpBar targetUnitHpBar;

	public GameObject friendDistancePanelBase;
	public GameObject nextFriendUserInfo;

	public GameObject nextDistanceReward;

	public GameObject breakCutin;

	public bool enableStopOnPause;

	// VS
	public GameObject timer;
	public Animation timerAnimation;
	public UILabel timerLabel;
	public UILabel timerBackLabel;
	public UISprite battleLight;
	public ParticleSystem particleLight;
	public GameObject playerUnitStatus;
	public GameObject enemyUnitStatus;
	public PvpHpBar playerUnitHpBar;
	public PvpHpBar enemyUnitHpBar;
	public GameObject targetSlider;
	public GameObject targetBackground;
	public float comboDamageSpriteWidth = 120;
	public float comboCounterCharWidth = 70;
	public float damagePlusCharaWidth = 15;
	public float comboMultipleCharWidth = 26;
	public float comboMultipleGap = 15;

	public UIGrid playerThumbnailGrid;
	public List<GameObject> playerThumbnails;
	public UIGrid enemyThumbnailGrid;
	public List<GameObject> enemyThumbnails;
	[Range(0f, 1f)]
	public float targetButtonAlphaLow = 0.5f;

	public InvisibleUIWidget comboCounterRootEnemy;
	public GameObject comboCounterEnemy;
	public UILabel comboCountLabelEnemy;
	public GameObject comboMultipleEnemy;
	public UISprite comboDamageSpriteEnemy;
	public UILabel comboMultipleLabelEnemy;
	Animation _comboCounterAnimationEnemy;
	Vector3 _comboMultiplePositionEnemy;
	Vector2 _comboDamageLabelSizeEnemy;
	public GameObject autoBattleButton;
	public GameObject fastButton;
	/// <summary>
	/// Starts at normal speed and sets the UI camera's culling mask to LAYER_NONE, so nothing is
	/// drawn until ShowUICoroutine or ShowUIAction switches the mask to LAYER_2DGUI.
	/// </summary>
	private void Awake()
	{
		Singleton<TimeManager>.Instance.SetNormalPlaySpeed();

		uiCamera.cullingMask = 1 << Config.LAYER_NONE;
	}


	/// <summary>
	/// Calls ResetTimeScale when the UI is destroyed, after the auto-battle and fast buttons may
	/// have changed TimeManager's speed during the battle.
	/// </summary>
	void OnDestroy() {
		Singleton<TimeManager>.Instance.ResetTimeScale();
	}

	/// <summary>
	/// Assigned only in Init. Every event handler and most public methods read it, so Init must run
	/// before any context event fires.
	/// </summary>
	BattleContext _battleContext;

	Animation _comboCounterAnimation;
	Animation _breakCountAnimation;
	/// <summary>
	/// Gates SetFeverModeCount. ShowFeverModeCount(true) sets it and ShowFeverModeCount(false)
	/// clears it, and while it is false, counter updates are dropped.
	/// </summary>
	bool _feverModeEffectFinish;
	/// <summary>
	/// Starts false, so ShowBreakCount only swaps the sprite until HideBreakCount has run at least
	/// once and set this to true. After one show it is false again, so later count changes update
	/// the sprite without replaying the animation.
	/// </summary>
	bool _breakCountEffectFinish;
	Animation _spModeCounterAnimation;

	WaveInterval _waveInterval;
	/// <summary>
	/// ShowComboCount writes only x, so the combo-multiple label always gets y and z of zero.
	/// </summary>
	Vector3 _comboMultiplePosition;
	Vector2 _comboDamageLabelSize;
	UISprite _nextTargetButtonSprite;
	UISprite _previousTargetButtonSprite;

	// Use this for initialization
	void Start ()
	{
		// When the tutorial forbids photos, the screenshot button is unregistered and greyed out.
		// OnScreenShotButtonClicked repeats this check in case it is invoked some other way.
		if(!TutorialManager.CanTakeBattlePhoto())
		{
			UnregistUIButton(ScreenShotButton);
		    ScreenShotButton.GetComponent<UISprite>().color = Color.gray;
		}
		else
		{
			RegistUIButton(ScreenShotButton, gameObject, "OnScreenShotButtonClicked");
		}

		BattleSelectedModel selectedModel = BattleSelectedModel.Get();
		// Competition battles hide the screenshot button entirely, regardless of the tutorial
		// state above.
		if (selectedModel != null && selectedModel.battleType == BattleType.Competition)
		{
			ScreenShotButton.SetActive(false);	
		}
		if (!TutorialManager.CanPauseBattle())
		{
			UnregistUIButton(PauseButton);
			PauseButton.GetComponent<UISprite>().color = Color.gray;
		}
		else
		{
			RegistUIButton(PauseButton, gameObject, "OnPauseButtonClicked");
		}

		// The Kamcord button gets a click handler only while recording is still off. Once
		// recording is enabled, the button is unregistered.
		if(Kamcord.IsEnabled() && TutorialManager.CanOpenKamcord() && KamcordManager.Instance.isEnableMode)
		{
			if(KamcordManager.Instance.isRecordingEnabled)
			{
				UnregistUIButton(EveryplayEnableButton);
			}
			else
			{
				RegistUIButton(EveryplayEnableButton, gameObject, "OnEveryplayEnableClicked");
			}
		}

		RegistLegacyUIButton(nextTargetButton, "OnNextTargetButtonClicked");
		RegistLegacyUIButton(previousTargetButton, "OnPreviousTargetButtonClicked");
		RegistUIButton(autoBattleButton, gameObject, "OnAutoBattleButtonClicked");
		RegistUIButton(fastButton, gameObject, "OnFastButtonClicked");

		// Escape is mapped to pause here, and again from OnApplicationPause during a page switch.
		RegisterNativeBack();
	}

	/// <summary>
	/// Runs on every enable, so atlas textures and label texts are reapplied each time the object
	/// is reactivated.
	/// </summary>
	void OnEnable()
	{
		SetAtlasTexture();
		SetLabelText();
	}

	/// <summary>
	/// pauseStatus is not checked, so this runs on both pause and resume. The Escape-to-pause
	/// mapping is re-registered only while a page switch is in progress.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (Singleton<PageSwitchManager>.Instance.IsPageSwitching ()) { 
			RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnPauseButtonClicked);
		}
	}

	/// <summary>
	/// Wires this UI to the battle: it subscribes handlers to the context's events, caches
	/// Animation and sprite components, creates the wave-interval panel under anchorCenter, and
	/// then configures widgets per battle type. It ends by scheduling the one-frame-delayed reveal
	/// of the hidden UI.
	/// </summary>
	public void Init(BattleContext context)
	{
		_battleContext = context;

		_battleContext.OnAddUnit += InitThumbnail;
		_battleContext.OnFinishWave += OnFinishWave;
		_battleContext.OnMoveAnotherWorld += OnMoveAnotherWorld;
		_battleContext.OnComeBackAnoterWorld += OnComeBackAnoterWorld;
		_battleContext.OnChangeRewardItemCount += UpdateItemCount;
		_battleContext.OnContinue += ResetThumbnail;
		_battleContext.OnStartWave += OnStartWave;
		_battleContext.OnChangeComboCount += OnChangeComboCount;
		_battleContext.OnChangeBreakCount += OnChangeBreakCount;
		_battleContext.OnChangeTargetUnit += OnChangeTargetUnit;

		_comboCounterAnimation = comboCounter.GetComponent<Animation>();

		_comboCounterAnimationEnemy = comboCounterEnemy.GetComponent<Animation>();

		_breakCountAnimation = breakCount.GetComponent<Animation>();
		_spModeCounterAnimation = spModeCounter.GetComponent<Animation>();
		_nextTargetButtonSprite = nextTargetButton.GetComponent<UISprite>();
		_previousTargetButtonSprite = previousTargetButton.GetComponent<UISprite>();

		_waveInterval = GameObjectUtility.AddChild(anchorCenter, wavePrefab).GetComponent<WaveInterval>();
		_waveInterval.Init(_battleContext);

		// The first UpdateItemCount call also loads the item effect and plays the box tween once
		// at battle start.
		UpdateItemCount();
		UpdateWaveCount();

		getItemEffectLoader.effect = context.setting.dropItem.getItemEffect;
		getItemEffectLoader.Init(context);
		getItemEffectLoader.gameObject.SetActive(false);

		EveryplayEnableButton.SetActive(false);

		// Target switching starts dimmed with colliders off. OnStartWave turns the colliders back
		// on, and OnChangeTargetUnit raises the alpha once a target exists.
		if (context.setting.targetUnit.enable)
		{
			_nextTargetButtonSprite.alpha = targetButtonAlphaLow;
			_previousTargetButtonSprite.alpha = targetButtonAlphaLow;

			DisableInBattleButtons();

			nextTargetButton.SetActive(true);
			previousTargetButton.SetActive(true);
		}

		targetUnitWeakJobLabel.text = string.Empty;

		// Competition and Joint build the friend-distance panels and reward info, and Competition
		// also hides the item counter. Competition, Joint and Tower reveal the UI through
		// WaitOneFrame(ShowUIAction), while the other types use ShowUICoroutine.
		switch (_battleContext.battleType)
		{
			case BattleType.Competition:
				CreateFriendPanel();
			InitNextUserInfo();
			InitNextDistanceReward();
			Singleton<CoroutineUtility>.Instance.WaitOneFrame(ShowUIAction);
			boxImage.enabled = false;
			itemCountLabel.enabled = false;
			itemCountLabelSign.enabled = false;
			ItemCountBG.SetActive(false);
				break;
			case BattleType.Joint:
				CreateFriendPanel();
			InitNextUserInfo();
			InitNextDistanceReward();
			Singleton<CoroutineUtility>.Instance.WaitOneFrame(ShowUIAction);
			break;
		case BattleType.Tower:
			Singleton<CoroutineUtility>.Instance.WaitOneFrame(ShowUIAction);
			break;
		case BattleType.Pvp:
			// Pvp removes the combo and break handlers that were subscribed a few lines earlier,
			// so the player combo counter and break counter stay hidden in Pvp.
			_battleContext.OnChangeComboCount -= OnChangeComboCount;
			_battleContext.OnChangeBreakCount -= OnChangeBreakCount;

			boxImage.gameObject.SetActive(false);
			itemCountLabel.gameObject.SetActive(false);
			itemCountLabelSign.gameObject.SetActive(false);
			ItemCountBG.gameObject.SetActive(false);
			PauseButton.SetActive(false);
			targetSlider.transform.localPosition = new Vector3(-80, 0.05f, 0);
			targetSlider.transform.localScale = new Vector3(0.65f, 1, 1);

			targetBackground.transform.localPosition = new Vector3(-75f, 0, 0);
			targetBackground.transform.localScale = new Vector3(0.7f, 1, 1);
			targetUnitStatus.transform.localPosition = new Vector3(-138f, -112f, 0f);
			playerUnitStatus.SetActive(true);
			enemyUnitStatus.SetActive(true);
			timer.SetActive(true);

			battleLight.spriteName = "Battle_Light_Red";
			particleLight.startColor = Color.red;

			// Grids are repositioned a frame later, after the thumbnails added through OnAddUnit
			// have been parented.
			Singleton<CoroutineUtility>.Instance.WaitOneFrame(()=>{
				playerThumbnailGrid.Reposition();
				enemyThumbnailGrid.Reposition();
			});
			StartCoroutine( ShowUICoroutine() );
			break;
		case BattleType.Normal:
		case BattleType.Boss:
		case BattleType.Daily:
			// Normal, Boss and Daily show the auto button greyed with its collider off.
			// RegistUIButton is called for it only when context.canAutoBattle is true.
			autoBattleButton.SetActive(true);
			autoBattleButton.GetComponent<BoxCollider>().enabled = false;
			autoBattleButton.GetComponentInChildren<UISprite>().color = Color.gray;
			autoBattleButton.GetComponentInChildren<UIGradientLabel>().color = Color.gray;
			if (context.canAutoBattle) {
				RegistUIButton(autoBattleButton, gameObject, "OnAutoBattleButtonClicked");
			}

			StartCoroutine(ShowUICoroutine());
			break;
		default:
			StartCoroutine(ShowUICoroutine());
			break;
		}
	}

	/// <summary>
	/// yield return 0 waits one frame before switching the culling mask to LAYER_2DGUI, revealing
	/// the UI hidden by Awake or ResetThumbnail.
	/// </summary>
	IEnumerator ShowUICoroutine()
	{
		yield return 0;
		uiCamera.cullingMask = 1 << Config.LAYER_2DGUI;
	}

	void ShowUIAction()
	{
		uiCamera.cullingMask = 1 << Config.LAYER_2DGUI;
	}

	public void SetupBossBodyHpBar(BattleUnitBase body)
	{
		bossBodyHpBar.gameObject.SetActive(true);
		bossBodyHpBar.Init(body);
	}

	/// <summary>
	/// Toggles only the thumbnail objects in all three lists. OnMoveAnotherWorld and
	/// OnComeBackAnoterWorld call it together with Hide.
	/// </summary>
	public void Show()
	{
		foreach (var unit in thumbnails)
		{
			unit.SetActive(true);
		}
		foreach (var unit in playerThumbnails)
		{
			unit.SetActive(true);
		}
		foreach (var unit in enemyThumbnails)
		{
			unit.SetActive(true);
		}
	}

	public void Hide()
	{
		foreach (var unit in thumbnails)
		{
			unit.SetActive(false);
		}
		foreach (var unit in playerThumbnails)
		{
			unit.SetActive(false);
		}
		foreach (var unit in enemyThumbnails)
		{
			unit.SetActive(false);
		}
	}

	public void ShowSpModeCount()
	{
		spModeCounter.SetActive(true);
		// The initial "0" has no "m" suffix. SetSpModeCount adds the suffix on its first update.
		spModeCountLabel.text = "0";
	}

	/// <summary>
	/// With false, the counter is deactivated and later SetFeverModeCount calls are ignored. With
	/// true, the flag is only armed and the label tweens are rewound; the counter becomes active on
	/// the next SetFeverModeCount call.
	/// </summary>
	public void ShowFeverModeCount(bool mustShow)
	{
		_feverModeEffectFinish = mustShow;
		if (!mustShow)
		{
			feverModeCounter.SetActive(mustShow);
		}
		else
		{
			resetTween(feverModeCountLabelAnim.GetComponent<TweenAlpha>());
			resetTween(feverModeCountLabelAnim.GetComponent<TweenScale>());
		}
	}

	/// <summary>
	/// Null-tolerant, so a label missing a TweenAlpha or TweenScale is simply skipped. The tween is
	/// enabled before Reset so that it runs again.
	/// </summary>
	void resetTween(UITweener tween)
	{
		if (tween != null)
		{
			tween.enabled = true;
			tween.Reset();
		}
	}

	/// <summary>
	/// The animated label is written only at the moment the counter activates. For example, after
	/// ShowFeverModeCount(true), a call with 10 sets both labels to "10", and a later call with 9
	/// changes only feverModeCountLabel.
	/// </summary>
	public void SetFeverModeCount(int remainingTime)
	{
		if (!_feverModeEffectFinish)
		{
			return;
		}
		if (!feverModeCounter.activeSelf)
		{
			feverModeCounter.SetActive(true);
			feverModeCountLabelAnim.text = remainingTime.ToString();
		}
		feverModeCountLabel.text = remainingTime.ToString();
	}

	/// <summary>
	/// A distance equal to competitionDistance leaves the label unchanged. Any other value, for
	/// example 120, becomes "120m", and Stop before Play restarts the pulse animation from its
	/// start.
	/// </summary>
	public void SetSpModeCount(int distance)
	{
		int endDistance = _battleContext.endData.competitionDistance;
		if (distance != endDistance)
		{
			spModeCountLabel.text = distance.ToString() + "m";
			_spModeCounterAnimation.Stop();
			_spModeCounterAnimation.Play();
		}
	}

	/// <summary>
	/// Setting the UICamera event mask to LAYER_NONE stops touch events from reaching any widget.
	/// EnableTouch restores LAYER_2DGUI.
	/// </summary>
	public void DisableTouch()
	{
		uiCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
	}

	public void EnableTouch()
	{
		uiCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DGUI;
	}

	/// <summary>
	/// Limits input to the thumbnail owned by unit. Every other thumbnail loses its collider and
	/// click handler. The owner's swipe is replaced by the no-op handler, its uncontrollable
	/// overlay is hidden, and the unit's skillRecover is turned off. EnableThumbnailAll clears
	/// these handlers again.
	/// </summary>
	public void EnableThumbnailOnlyClick(BattleUnit unit, System.Action onClick)
	{
		uiCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DGUI;
		foreach (var thumbnail in thumbnails)
		{
			var it = thumbnail.GetComponent<BattleThumbnail>();
			if (it.IsOwner(unit))
			{
				thumbnail.collider.enabled = true;
				it.OnClickHandler = onClick;
				it.OnSwipeUpHander = EmptyHandler;
				it.invisibleUncontrollFilter.Invisible();
				unit.unitContext.parameter.skillRecover = false;
			}
			else
			{
				thumbnail.collider.enabled = false;
				it.OnClickHandler = null;
			}
		}
	}

	/// <summary>
	/// Mirrors EnableThumbnailOnlyClick, with the roles swapped: the owner's click becomes the
	/// no-op and its swipe-up runs onSwipUp.
	/// </summary>
	public void EnableThumbnailOnlySwipeUp(BattleUnit unit, System.Action onSwipUp)
	{
		uiCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DGUI;
		foreach (var thumbnail in thumbnails)
		{
			var it = thumbnail.GetComponent<BattleThumbnail>();
			if (it.IsOwner(unit))
			{
				thumbnail.collider.enabled = true;
				it.OnClickHandler = EmptyHandler;
				it.OnSwipeUpHander = onSwipUp;
				it.invisibleUncontrollFilter.Invisible();
				unit.unitContext.parameter.skillRecover = false;
			}
			else
			{
				thumbnail.collider.enabled = false;
				it.OnClickHandler = null;
			}
		}
	}

	/// <summary>
	/// A non-null no-op delegate, assigned to whichever gesture is not being offered.
	/// </summary>
	static void EmptyHandler() {}

	/// <summary>
	/// Turns every thumbnail collider back on and nulls both handlers, which undoes either
	/// EnableThumbnailOnly method.
	/// </summary>
	public void EnableThumbnailAll()
	{
		uiCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DGUI;
		foreach (var thumbnail in thumbnails)
		{
			thumbnail.collider.enabled = true;
			thumbnail.GetComponent<BattleThumbnail>().OnClickHandler = null;
			thumbnail.GetComponent<BattleThumbnail>().OnSwipeUpHander = null;
		}
	}

	/// <summary>
	/// Runs for each unit the context adds. Outside Pvp, only units that pass IsShowThumbnail get a
	/// thumbnail; in Pvp, only player units do, and those thumbnails have interaction disabled. All
	/// thumbnails go into thumbnailGrid and the thumbnails list, and each is hooked to its unit's
	/// OnDie.
	/// </summary>
	void InitThumbnail(BattleUnitBase unit)
	{
		bool isVsMode = _battleContext.battleType == BattleType.Pvp;
		bool isPlayerUnit = unit.unitContext.parameter.type == UnitType.Player;
		if(!isVsMode)
		{
			if(!IsShowThumbnail(unit))
			{
				return;
			}
		}
		else if(!isPlayerUnit)
		{
			return;
		}

		var thumbnailParent = thumbnailGrid;
		var thumbnailList = thumbnails;
		var name = "thumbnail" + (thumbnailMaxCount - thumbnailList.Count);
		var thumbnailObject = GameObjectUtility.AddChild(name, thumbnailParent.gameObject, thumbnailPrefab);
		thumbnailList.Add(thumbnailObject);
		var thumbnail = thumbnailObject.GetComponent<BattleThumbnail>();

		thumbnail.Init(unit as BattleUnit);

		if(isVsMode)
		{
			thumbnail.disableUserInteraction = true;
		}

		unit.unitContext.OnDie += thumbnail.OnDie;

		thumbnailParent.Reposition();
	}

	/// <summary>
	/// Enemies never get a thumbnail. Among the others, the type is read from the current parameter
	/// but friendType from initialParameter; None and Helper return true and every other friend
	/// type returns false.
	/// </summary>
	bool IsShowThumbnail(BattleUnitBase unit)
	{
		if (unit.unitContext.parameter.type == UnitType.Enemy)
		{
			return false;
		}

		var parameter = unit.unitContext.initialParameter;

		if (parameter.friendType == FriendType.None)
		{
			return true;
		}
		if (parameter.friendType == FriendType.Helper)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs on continue. It hides the UI, destroys the children of thumbnailGrid and empties all
	/// three lists, then shows the pause button that a lost wave hid, and reveals the UI again a
	/// frame later.
	/// </summary>
	void ResetThumbnail()
	{
		uiCamera.cullingMask = 1 << Config.LAYER_NONE;
		GameObjectUtility.ClearChildren(thumbnailGrid.gameObject);
		thumbnails.Clear();

		playerThumbnails.Clear();
		enemyThumbnails.Clear();

		PauseButton.SetActive(true);
		StartCoroutine( ShowUICoroutine() );
	}

	void OnChangeComboCount()
	{
		if (_battleContext.comboCount > 0)
		{
			ShowComboCount();
		}
		else
		{
			HideComboCount();
		}
	}

	/// <summary>
	/// Reads the current target's superArmorPoint. Values 1 to 3 show a counter, for example 2
	/// shows the sprite "break_count_2"; no target, 0, negatives or values above 3 hide it.
	/// </summary>
	void OnChangeBreakCount()
	{
		int breakPoint = 0;
		if (_battleContext.currentTargetUnit != null)
		{
			breakPoint = _battleContext.currentTargetUnit.unitContext.parameter.superArmorPoint;
		}

		if (breakPoint <= 3 && breakPoint > 0)
		{
			ShowBreakCount(breakPoint);
		}
		else
		{
			HideBreakCount();
		}
	}

	/// <summary>
	/// Places the "+N%" label to the right of the centred count so that it clears both the digits
	/// and the damage sprite. With the default widths and combo 12: counterLength = 70*2/2 = 70,
	/// multipleLength = 26*2/2 + 15 = 41, Max(111, 70 + 60 = 130) + 15 = 145.
	/// </summary>
	void ShowComboCount()
	{
		comboCounterRoot.Visible();
		var comboCountText = _battleContext.comboCount.ToString();
		comboCountLabel.text = comboCountText;

		comboMultipleLabel.text = string.Format("+{0}%", comboCountText);

		float counterLength = comboCounterCharWidth * comboCountText.Length / 2;
		float multipleLength = comboMultipleCharWidth * comboCountText.Length / 2 + damagePlusCharaWidth;


		_comboMultiplePosition.x = Mathf.Max(counterLength + multipleLength, counterLength + comboDamageSpriteWidth / 2) + comboMultipleGap;
		comboMultiple.transform.localPosition = _comboMultiplePosition;

		_comboCounterAnimation.Stop();
		_comboCounterAnimation.Play();
	}

	void HideComboCount()
	{
		comboCounterRoot.Invisible();
	}

	void OnChangeComboCountEnemy()
	{
		if (_battleContext.comboCountEnemy > 0)
		{
			ShowComboCountEnemy();
		}
		else
		{
			HideComboCountEnemy();
		}
	}

	/// <summary>
	/// Same layout as ShowComboCount, mirrored to the left: damagePlusCharaWidth is subtracted and
	/// x is negated. Combo 12 gives multipleLength 11, Max(81, 130) + 15 = 145, then -145.
	/// </summary>
	void ShowComboCountEnemy()
	{
		comboCounterRootEnemy.Visible();
		var comboCountText = _battleContext.comboCountEnemy.ToString();
		comboCountLabelEnemy.text = comboCountText;

		comboMultipleLabelEnemy.text = string.Format("+{0}%", comboCountText);

		float counterLength = comboCounterCharWidth * comboCountText.Length / 2;
		float multipleLength = comboMultipleCharWidth * comboCountText.Length / 2 - damagePlusCharaWidth;

		_comboMultiplePositionEnemy.x = Mathf.Max(counterLength + multipleLength, counterLength + comboDamageSpriteWidth / 2) + comboMultipleGap;
		_comboMultiplePositionEnemy.x *= -1;
		comboMultipleEnemy.transform.localPosition = _comboMultiplePositionEnemy;

		_comboCounterAnimationEnemy.Stop();
		_comboCounterAnimationEnemy.Play();
	}

	void HideComboCountEnemy()
	{
		comboCounterRootEnemy.Invisible();
	}

	/// <summary>
	/// The sprite name is updated on every call. Visibility and the animation replay only when
	/// HideBreakCount has run since the last show.
	/// </summary>
	void ShowBreakCount(int breakConut)
	{
		breakCountSprite.spriteName = "break_count_" + breakConut.ToString();
		if (_breakCountEffectFinish)
		{
			breakCountRoot.Visible();
			_breakCountAnimation.Stop();
			_breakCountAnimation.Play();
			_breakCountEffectFinish = false;
		}
	}

	void HideBreakCount()
	{
		breakCountRoot.Invisible();
		_breakCountEffectFinish = true;
	}

	/// <summary>
	/// keepInactiveOnStartWave leaves the target button colliders off that OnFinishWave disabled.
	/// </summary>
	void OnStartWave()
	{
		if (!_battleContext.keepInactiveOnStartWave)
		{
			EnableInBattleButtons();
		}
		UpdateWaveCount();
	}

	/// <summary>
	/// A loss, or a win on the final wave (waveNumber equals waveCount), hides pause, which also
	/// makes OnPauseButtonClicked return early. A mid-battle win shows the interval, staggers the
	/// skill counts, and after 0.5 s either advances automatically under auto battle or subscribes
	/// the click handler.
	/// </summary>
	void OnFinishWave(bool isWin)
	{
		if (!isWin)
		{
			PauseButton.SetActive(false);
			return;
		}
		if (_battleContext.startData.waveCount == _battleContext.waveNumber)
		{
			PauseButton.SetActive(false);
		}
		else
		{
			if(Kamcord.IsEnabled() && !KamcordManager.Instance.isRecordingEnabled && TutorialManager.CanOpenKamcord() && KamcordManager.Instance.isEnableMode)
			{
				EveryplayEnableButton.SetActive(true);
			}
			else
			{
				EveryplayEnableButton.SetActive(false);
			}

			DisableInBattleButtons();

			_waveInterval.Show(_battleContext.waveNumber);

			// Started by name so that OnClickWaveInterval can stop it by name with StopCoroutine.
			StartCoroutine("ShowSkillUseCountCoroutine");

			if (_battleContext.autoBattleEnabled)
			{
				// Invoke looks methods up by string name, so renaming OnClickWaveInterval or
				// SetWaveIntervalClickHander would silently stop these calls.
				Invoke("OnClickWaveInterval", 0.5f);
			}
			else
			{
				 Invoke("SetWaveIntervalClickHander", 0.5f);
			}

		}
	}

	public void EnableInBattleButtons()
	{
		nextTargetButton.collider.enabled = true;
		previousTargetButton.collider.enabled = true;
	}

	public void DisableInBattleButtons()
	{
		nextTargetButton.collider.enabled = false;
		previousTargetButton.collider.enabled = false;
	}

	void SetWaveIntervalClickHander()
	{
		_waveInterval.OnClickHandler += OnClickWaveInterval;
	}

	/// <summary>
	/// Walks from the last thumbnail to the first, waiting 0.1 s before each. With 3 thumbnails,
	/// indexes 2, 1 and 0 appear at 0.1, 0.2 and 0.3 s; an empty list shows nothing.
	/// </summary>
	IEnumerator ShowSkillUseCountCoroutine()
	{
		var count = thumbnails.Count - 1;
		for (var index = count; index >= 0; --index)
		{
			yield return new WaitForSeconds(0.1f);
			thumbnails[index].GetComponent<BattleThumbnail>().ShowSkillUseCount();
		}
	}

	/// <summary>
	/// Unsubscribes itself so each interval is handled once; on the auto-battle path nothing was
	/// subscribed and the removal does nothing. The staggered coroutine is stopped before the
	/// counts are hidden so that none appear afterwards.
	/// </summary>
	void OnClickWaveInterval()
	{
		EveryplayEnableButton.SetActive(false);
		_waveInterval.OnClickHandler -= OnClickWaveInterval;

		StopCoroutine("ShowSkillUseCountCoroutine");

		_battleContext.NoticeFinishWaveInterval();
		foreach (var thumbnail in thumbnails)
		{
			thumbnail.GetComponent<BattleThumbnail>().HideSkillUseCount();
		}
	}

	void OnMoveAnotherWorld()
	{
		Hide();
	}

	void OnComeBackAnoterWorld()
	{
		Show();
	}

	/// <summary>
	/// Greys out and disables the button while the capture runs. The callback checks
	/// ScreenShotButton against null because Unity's == also reports destroyed objects as null.
	/// </summary>
	void OnScreenShotButtonClicked()
	{
		if(!TutorialManager.CanTakeBattlePhoto())
		{
			return;
		}

		if (ScreenShotButton != null)
		{
			ScreenShotButton.GetComponent<BoxCollider>().enabled = false;
			ScreenShotButton.GetComponent<UISprite>().color = Color.gray;
		}

		Singleton<CaptureManager>.Instance.Screenshot_Manual( () => {
			if (ScreenShotButton != null)
			{
				StartCoroutine(EnableScreenShotButton(1.0f));
			}
		});		
	}

	/// <summary>
	/// After the wait, the button's enabled state and colour follow CanTakeManualScreenshot rather
	/// than always re-enabling.
	/// </summary>
	IEnumerator EnableScreenShotButton(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		if(Singleton<CaptureManager>.Instance.CanTakeManualScreenshot())
		{
			ScreenShotButton.GetComponent<BoxCollider>().enabled = true;
			ScreenShotButton.GetComponent<UISprite>().color = Color.white;
		}
		else
		{
			ScreenShotButton.GetComponent<BoxCollider>().enabled = false;
			ScreenShotButton.GetComponent<UISprite>().color = Color.gray;
		}
	}

	void OnPauseStopClick()
	{

	}

	/// <summary>
	/// Shared by the button and the Escape key. Returns when the pause button is inactive in the
	/// hierarchy, as it is after a loss, on the final wave and in Pvp. Time is stopped before the
	/// pause page is loaded additively.
	/// </summary>
	public void OnPauseButtonClicked()
	{
		Debug.Log("Pause Game");
		if (!PauseButton.activeInHierarchy)
		{
			return;
		}

		if(!TutorialManager.CanPauseBattle())
		{
			return;
		}

		Singleton<TimeManager>.Instance.Stop();

		Singleton<PageSwitchManager>.Instance.SwitchPage("battle_scene_pages/battle_pause_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
	}

	/// <summary>
	/// One-shot: recording is switched on, the button hides, and the event is logged to Flurry.
	/// </summary>
	void OnEveryplayEnableClicked() {
		KamcordManager.Instance.isRecordingEnabled = true;
		EveryplayEnableButton.SetActive(false);
		FlurryManager.Instance.LogEvent("Use Kamcord");
	}

	/// <summary>
	/// Updates the label, loads the get-item effect under the loader's parent object, and replays
	/// the box scale tween from its start.
	/// </summary>
	void UpdateItemCount()
	{
		itemCountLabel.text = _battleContext.rewardItemCount.ToString();
		getItemEffectLoader.Load(getItemEffectLoader.transform.parent.gameObject);

		var tweenScale = boxImage.GetComponent<TweenScale>();
		tweenScale.Reset();
		tweenScale.Play();
	}

	/// <summary>
	/// The current wave number is wrapped in NGUI colour markup, so wave 2 of 5 renders as
	/// "BATTLE:" followed by a coloured 2, then "/5".
	/// </summary>
	void UpdateWaveCount() {
		waveCountLabel.text = string.Format("BATTLE:[FBC500]{0}[-]/{1}", _battleContext.waveNumber, _battleContext.startData.waveCount);
	}

	/// <summary>
	/// Creates panels only for entries whose distance exceeds the previous panel's. Distances 100,
	/// 100, 250, 200, 300 yield panels at 100, 250 and 300. Because the tracker starts at 0,
	/// entries at 0 or below are skipped.
	/// </summary>
	void CreateFriendPanel() {
		GameObject parent = _battleContext.stage
			.GetComponent<BattleStage>()
			.friendDistancePanel;

		UserDataModel userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();

		int before_distance = 0;
		foreach (FriendDistanceModel it in _battleContext.startData.friendDistance)
		{
			if (before_distance >= it.distance)
			{
				continue;
			}

			GameObject obj = NGUITools.AddChild(parent, friendDistancePanelBase);
			var control = obj.GetComponent<BattleFriendPanelBaseController>();
			control.battleContext = this._battleContext;
			control.model = it;
			control.Init();
			before_distance = it.distance;
		}
	}

	void InitNextUserInfo() {
		var control = nextFriendUserInfo.GetComponent<EventQuestNextUserInfoController>();
		control.model = _battleContext.startData.friendDistance;
		control.battleContext = _battleContext;
		control.Init();
	}

	/// <summary>
	/// Hiding the break count also arms _breakCountEffectFinish, so the new target's break counter
	/// replays its animation.
	/// </summary>
	void OnNextTargetButtonClicked()
	{
		_battleContext.targetHander.ChangeNext();
		HideBreakCount();
	}

	void OnPreviousTargetButtonClicked()
	{
		_battleContext.targetHander.ChangePrevicus();
		HideBreakCount();
	}

	/// <summary>
	/// With no target, the status panel is hidden, the HP bar stopped and the target buttons
	/// dimmed. Otherwise the name and weak-job line are filled, the HP bar is stopped and
	/// re-initialised for the new unit, and the buttons return to full alpha.
	/// </summary>
	void OnChangeTargetUnit()
	{
		if (_battleContext.currentTargetUnit == null || _battleContext.currentTargetUnit == null)
		{
			targetUnitStatus.Invisible();
			targetUnitHpBar.Stop();
			nextTargetButton.GetComponent<UISprite>().alpha = targetButtonAlphaLow;
			previousTargetButton.GetComponent<UISprite>().alpha = targetButtonAlphaLow;
			return;
		}
		var parameter = _battleContext.currentTargetUnit.unitContext.initialParameter;

		targetUnitNameLabel.text = parameter.name;
		if (!string.IsNullOrEmpty(parameter.weakJobName))
		{
			targetUnitWeakJobLabel.text = Daldatra.Localization.getText("text_15_72") + parameter.weakJobName;
		}
		else
		{
			targetUnitWeakJobLabel.text = string.Empty;
		}

		targetUnitHpBar.Stop();
		targetUnitHpBar.Init(_battleContext.currentTargetUnit);
		targetUnitStatus.Visible();
		nextTargetButton.GetComponent<UISprite>().alpha = 1.0f;
		previousTargetButton.GetComponent<UISprite>().alpha = 1.0f;
	}

	void InitNextDistanceReward() {
		var control = nextDistanceReward.GetComponent<EventQuestNextRewardInfoController>();
		control.model = _battleContext.startData.distanceReward;
		control.battleContext = _battleContext;
		control.Init();
	}

	/// <summary>
	/// Replays the first UITweener on the cut-in from its start. HideBreakCutin instead targets
	/// TweenPosition and snaps the object back to its from position.
	/// </summary>
	public void ShowBreakCutin() {
		if (breakCutin == null) return;
		var tp = breakCutin.GetComponent<UITweener>();
		tp.enabled = true;
		tp.Reset();
		tp.Play();
	}

	public void HideBreakCutin() {
		if (breakCutin == null) return;
		var tp = breakCutin.GetComponent<TweenPosition>();
		tp.enabled = false;
		tp.transform.localPosition = tp.from;
	}

	/// <summary>
	/// Reads autoBattleEnabled from the context and flips playerBattleController, the button sprite
	/// and the play speed to the opposite mode.
	/// </summary>
	void OnAutoBattleButtonClicked()
	{
		if(_battleContext.autoBattleEnabled)
		{
			// マニュアル再開
			_battleContext.playerBattleController.enabled = false;
			autoBattleButton.GetComponent<UISprite>().spriteName = "btn_sq";
			Singleton<TimeManager>.Instance.SetNormalPlaySpeed();
		}
		else
		{
			// オート再開
			_battleContext.playerBattleController.enabled = true;
			autoBattleButton.GetComponent<UISprite>().spriteName = "btn_sq_red";
			Singleton<TimeManager>.Instance.SetFastPlaySpeed();
		}
	}

	/// <summary>
	/// One-shot: the button hides itself after setting the time scale to 1.6.
	/// </summary>
	void OnFastButtonClicked(){
		fastButton.SetActive(false);
		Singleton<TimeManager>.Instance.SetTimeScale(1.6f, false);
	}

	/// <summary>
	/// Hides the base RegisterNativeBack and maps Escape to pause only when the tutorial allows
	/// pausing.
	/// </summary>
	new public void RegisterNativeBack()
	{
		if (TutorialManager.CanPauseBattle()) {
			RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnPauseButtonClicked);
		}
	}
}
