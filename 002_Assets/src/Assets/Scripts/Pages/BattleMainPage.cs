/*
 * Builds a BattleContext from the inspector-assigned camera, UI and settings when the page opens,
 * and attaches battle components to this GameObject. onOpen may first redirect away when an
 * OnErrorModel with a header exists for Daily, Competition or Joint battles. Otherwise it adds the
 * components, checks tutorials, loads the server BattleDataModel, subscribes a win handler and a
 * lose handler chosen by battle type, then loads objects and initializes the camera and UI. Each
 * end handler resets auto battle, builds result models and switches additively to a result page.
 * Two of the lose handlers arm _canContinue so that onResume continues the battle later.
 */
using System; //using 必要
using System.Collections; //using 必要
using UnityEngine;
using Daldatra;

public class BattleMainPage : PageRoot {

	public BattleCamera mainCamera;
	public GameObject surfaceEffectArea;
	public BattleUI ui;

	public BattlePageSetting setting;

	/// <summary>
	/// Set to true in onOpen once a BattleDataModel is found, so the inspector value only remains
	/// when onOpen returns earlier.
	/// </summary>
	public bool useServerValues;
	/// <summary>
	/// In onResume, true makes the continue use a locally built HP recovery model instead of the
	/// BattleContinueModel from DataBase.
	/// </summary>
	[HideInInspector]	//共通ページからの呼び出し専用フラグ
	public bool clientMode;
	
	[HideInInspector]
	public BattleContext battleContext;
	/// <summary>
	/// Set by OnLoseBattle and OnLoseBattleOfCompetition, then consumed once by onResume; the win
	/// and Pvp lose paths leave it false.
	/// </summary>
	private bool _canContinue = false;

	protected override void onOpen(params object[] parameters) {
		iTween.tweens.Clear();	//tweenによって値を変更させ続けているのでそれを停止
		this.battleContext = new BattleContext();
		this.battleContext.rootObject = this.gameObject;
		this.battleContext.mainCamera = this.mainCamera;
		this.battleContext.ui = this.ui;
		this.battleContext.surfaceEffectCamera = this.surfaceEffectArea;
		this.setting.InitStatics();
		this.battleContext.setting = this.setting;

		BattleSelectedModel bsm = BattleSelectedModel.Get();
		
		// Both redirect checks run before StartScreenshot and recording, so a redirect returns
		// with no capture started and no component added.
		if (bsm != null && bsm.battleType == BattleType.Daily){
			OnErrorModel ems = Singleton<DataBase>.Instance.GetModel<OnErrorModel>();
			if(ems != null && ems.header != null){
				// 期間限定モードのバトルリトライ時にホーム画面に戻り、ロックに引っかかると警告ダイアログが出る。
				// サーバーエラー or 参加期間外アラートダイアログ用に期間限定モードトップに戻る
				// EventQuestTopPagePretask も別タスクで設定されるが、待ち受けされないため細工
				Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "events/event_quest_top_page",PageSwitchManager.Effect.Fade, new EventQuestTopPagePretask());
				return;	
			}
		}

		//サーバーエラー時に期間限定モードの詳細ページに戻す
		if(bsm != null){
			if(bsm.battleType == BattleType.Competition || bsm.battleType == BattleType.Joint ){
				OnErrorModel ems = Singleton<DataBase>.Instance.GetModel<OnErrorModel>();
				if(ems != null && ems.header != null){
					Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "events/event_quest_detail_page",PageSwitchManager.Effect.Fade, new EventQuestDetailPagePretask());
					return;	
				}
			}
		}

		Singleton<CaptureManager>.Instance.StartScreenshot();
		Kamcord.StartRecording();
		
		// Every component added here receives the same battleContext, and each is added before the
		// tutorial check, so tutorial battles get them too.
		var brr = this.gameObject.AddComponent<BattleResultRegister>();
		brr.Init(this.battleContext);

		var bcc = this.gameObject.AddComponent<BattleComboCounter>();
		bcc.Init(this.battleContext);

		// Pvp adds a second combo counter flagged as the enemy's, so this GameObject then carries
		// two BattleComboCounter components.
		if (bsm != null && bsm.battleType == BattleType.Pvp) {
			var bccEnemy =this.gameObject.AddComponent<BattleComboCounter>();
			bccEnemy.Init(this.battleContext, isEnemyCounter:true);
		}
		
		
		var bab = this.gameObject.AddComponent<BattleArmorBreakEffect>();
		bab.Init(this.battleContext);

		// When targetUnit is disabled, targetHander is left unassigned.
		if (this.battleContext.setting.targetUnit.enable) {
			var thud = this.gameObject.AddComponent<TargetUnitHandler>();
			thud.Init(this.battleContext);
			this.battleContext.targetHander = thud;
		}
		
		// Only the first and second tutorial battles stop setup here; the third and fourth add
		// their tutorial and continue through the server-driven setup below.
		if (this.IsUseTutorialInitial()) {
			return;
		}
		
		
		
		BattleStartData battleStartData = null;

		var battledataModel = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();
		// Returning here leaves the components added, but no win or lose handler is subscribed and
		// no battle objects are loaded.
		if (battledataModel == null) {
			Debug.LogError(Daldatra.Localization.getText("debug_13_2"));
			return;
		}

		battleStartData = new BattleStartData();
		battleStartData.SetFromOnlineData(battledataModel);
		battleContext.SetBattleAchieveList(battledataModel);

		this.useServerValues = true;
		this.battleContext.useServerValues = this.useServerValues;
		this.battleContext.OnWinBattle += OnWinBattle;
		battleContext.startData = battleStartData;
		// Runs after useServerValues and the win handler are set, and after startData is assigned.
		this.battleContext.ApplyServerSetting();
		
		this.battleContext.isBossBattle = battleStartData.battleType == BattleType.Boss;
		this.battleContext.canAutoBattle = battleStartData.canAutoBattle;
		
		//ここで初期化する事で複数回のバトルでも正常な状態を保つ
		this.battleContext.runtimeSetting = new BattlePageRuntimeSetting();
		this.battleContext.ResetRuntimeSetting();

		// battleStartData was assigned above, so this is always true; Competition and Joint are
		// read from the start data, while Pvp is read from BattleSelectedModel.
		if(battleStartData != null){
			if (battleStartData.battleType == BattleType.Competition || battleStartData.battleType == BattleType.Joint ) {
				this.battleContext.OnLoseBattle += OnLoseBattleOfCompetition;
				this.gameObject.AddComponent<BattleFeverComponent>().Init(this.battleContext);
			} else if(bsm != null && bsm.battleType == BattleType.Pvp) {
				this.battleContext.OnLoseBattle += OnLoseBattlePvp;
			} else {
				this.battleContext.OnLoseBattle += OnLoseBattle;
			}
		}
		
		
		//他バトルもここから呼ぶように変更
		this.GetComponent<BattleObjectLoader>().LoadInitial(battleStartData, this.battleContext);
		
		Singleton<TimeManager>.Instance.SetNormalPlaySpeed();

		this.mainCamera.Init(this.battleContext);
		// Applied after mainCamera.Init, so these zoom limits replace whatever Init set.
		if (bsm != null && bsm.battleType == BattleType.Pvp) {
			this.mainCamera.zoomMin = 50f;
			this.mainCamera.zoomMax = 100f;
		}
		this.ui.Init(this.battleContext);
	}
	
	/// <summary>
	/// Returns true only for the first and second tutorial battles; outside a tutorial it returns
	/// false without adding a component.
	/// </summary>
	private bool IsUseTutorialInitial() {
		if (!TutorialManager.inTutorial) {
			return false;
		}
			
		BattleTutorial tutorial = null;
		bool ignoreTutorial = false;
		if (TutorialManager.IsFirstBattle()) {
			tutorial = this.gameObject.AddComponent<BattleBasicTutorial>();
			ignoreTutorial = true;
 		} else if (TutorialManager.IsSecondBattle()) {
			tutorial = this.gameObject.AddComponent<BattleSlimeTutorial>();
			ignoreTutorial = true;
		} else if (TutorialManager.IsThirdBattle()) {
			tutorial = this.gameObject.AddComponent<BattleGoblinTutorial>();
		} else if (TutorialManager.IsFourthBattle()) {
			tutorial = this.gameObject.AddComponent<BattleBossTutorial>();
		}

		if (tutorial != null) {
			tutorial.Init(this.battleContext);		
		}
		
		return ignoreTutorial;
	}

	/// <summary>
	/// Runs the continue only once per armed loss, because the flag is cleared before the continue
	/// model is applied.
	/// </summary>
	protected override void onResume(params object[] parameters) {
		if(_canContinue) {
			_canContinue = false;
			BattleContinueModel bcm;
			if (this.clientMode) {
				bcm = ScriptableObject.CreateInstance<BattleContinueModel>();
				// Client mode restores HP by 100 and reports a successful recovery, without
				// reading the server model.
				bcm.recoveryType = (int)BattleContinueRecoveryType.HP;
				bcm.recoveryVolume = 100;
				bcm.recoveryResult = 1;
			} else {
				bcm = Singleton<DataBase>.Instance.GetModel<BattleContinueModel>();
			}
			iTween.Stop(); //tween止める
			this.GetComponent<BattleObjectLoader>().Continue(bcm);
			BattleSelectedModel bsm = BattleSelectedModel.Get();
			// Competition and Joint battles allow enemies to appear again after continuing.
			if (bsm != null && (bsm.battleType == BattleType.Competition || bsm.battleType == BattleType.Joint)) {
				this.battleContext.spBattleMgr.allowEnemyAppear = true;
			} 
		}
		
		
		// Forwards the resume to the boss tutorial on every resume, whether or not a continue
		// happened.
		if(TutorialManager.IsFourthBattle()) {
			BattleBossTutorial bbt = this.GetComponent<BattleBossTutorial>();
			if (bbt != null) {
				bbt.OnResume();
			}
		}
	}
	
	/// <summary>
	/// Stops recording, resets auto battle, marks the result as a win and switches to the quest
	/// result page with asset bundles and textures kept loaded.
	/// </summary>
	private void OnWinBattle() {
		Kamcord.StopRecording();
        
		this.ResetSettings();
		//アトリビュート
		if(TutorialManager.IsFifthBattle()){
			MATManager.Instance.OnTutorialComplete();
			AdjustManager.OnTutorialComplete();
		}

		BattleResultModel brm = this.battleContext.GetResultModel();
		brm.win = true;
		//継続操作でのEP回復の有無を格納
		brm.useSummonstoneContinued = BattleRuntimeModel.Get().useSummonstoneContinued;
		
		BattleEndPreTask task = new BattleEndPreTask(brm);
		//NOTE:確認ダイアログが出るからreloadされても良い
		task.SetUnloadAssetBundleAll(false);
		//NOTE:スロットガチャ命なので解放しないでおく
		task.SetUnloadTextureAll(false, false);

		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"battle_scene_pages/quest_result_page",
			PageSwitchManager.Effect.None,
			PageSwitchManager.LoadType.Additional,
			task
		);
	}

	/// <summary>
	/// Pauses rather than stops recording, arms the continue, and stores both result models in
	/// DataBase before opening the continue page.
	/// </summary>
	private void OnLoseBattle() {
		
		Kamcord.Pause();
        
		this.ResetSettings();
		this._canContinue = true;
		
		BattleResultModel brm = this.battleContext.GetResultModel();
		brm.win = false;
		Singleton<DataBase>.Instance.SetModel(brm);
		
		BattleResultShowModel brsm = this.battleContext.GetResultShowModel();
		Singleton<DataBase>.Instance.SetModel(brsm);
		
		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"battle_scene_pages/battle_result_continue_page",
			PageSwitchManager.Effect.None,
			PageSwitchManager.LoadType.Additional,
			new EventBattleResultContinuePagePretask() //リロードを含むため
		);
	}
	
	/// <summary>
	/// Ends a Pvp battle with no continue, disabling recording and going to the same quest result
	/// page as a win; brm.win is not set here.
	/// </summary>
	private void OnLoseBattlePvp() {
		
		Kamcord.StopRecording();
		KamcordManager.Instance.isRecordingEnabled = false;
        
		this.ResetSettings();
		
		//***競争ギルドバトルと同じにする
		
		//Data保存
		BattleResultModel brm = this.battleContext.GetResultModel();
		Singleton<DataBase>.Instance.SetModel(brm);

		BattleEndPreTask task = new BattleEndPreTask(brm);
		//NOTE:確認ダイアログが出るからreloadされても良い
		task.SetUnloadAssetBundleAll(false);
		//NOTE:スロットガチャ命なので解放しないでおく
		task.SetUnloadTextureAll(false, false);

		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"battle_scene_pages/quest_result_page",
			PageSwitchManager.Effect.None,
			PageSwitchManager.LoadType.Additional,
			task
		);

	}
	
	/// <summary>
	/// Like OnLoseBattle, but recording is stopped and disabled, and the continue page task is
	/// built from the result model with assets kept loaded.
	/// </summary>
	private void OnLoseBattleOfCompetition() {
		
		Kamcord.StopRecording();
		KamcordManager.Instance.isRecordingEnabled = false;
        
		this.ResetSettings();
		this._canContinue = true;
				
		//Data保存
		BattleResultModel brm = this.battleContext.GetResultModel();
		Singleton<DataBase>.Instance.SetModel(brm);

		BattleResultShowModel brsm = this.battleContext.GetResultShowModel();
		Singleton<DataBase>.Instance.SetModel(brsm);

		EventBattleResultContinuePagePretask task = new EventBattleResultContinuePagePretask(brm);
		//NOTE:確認ダイアログが出るからreloadされても良い
		task.SetUnloadAssetBundleAll(false);
		//NOTE:スロットガチャ命なので解放しないでおく
		task.SetUnloadTextureAll(false, false);

		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"battle_scene_pages/battle_result_continue_page",
			PageSwitchManager.Effect.None,
			PageSwitchManager.LoadType.Additional,
			task
		);
	}
	
	/// <summary>
	/// Hides the whole UI camera and removes the cameras under the surface effect area.
	/// </summary>
	public void ChangeBattleResultView() {
		//圧縮のためキャンペーンを2Dにした弊害でのみ行う特殊処理
		//UIカメラごと消す
		this.ui.uiCamera.gameObject.SetActive(false);
		
		//マスクの描画ターゲットにされているカメラを削除
		GameObjectUtility.ClearChildren(this.battleContext.surfaceEffectCamera);
	}

	/// <summary>
	/// Does nothing outside the fourth tutorial battle, or when no BattleBossTutorial is attached.
	/// </summary>
	public void NoticeEnableBarrierClick() {
		if (!TutorialManager.IsFourthBattle()) {
			return;
		}
		
		BattleBossTutorial bbt = this.GetComponent<BattleBossTutorial>();
		if (bbt != null) {
			bbt.EnableBarrierClick();
		}
	}

	/// <summary>
	/// Acts only while auto battle is enabled: it disables the player controller, restores the
	/// button sprite and resets play speed, but leaves autoBattleEnabled unchanged.
	/// </summary>
	private void ResetSettings() {	//半自動機能のリセット
		if (this.battleContext.autoBattleEnabled) {
			this.battleContext.playerBattleController.enabled = false;
			this.battleContext.ui.autoBattleButton.GetComponent<UISprite>().spriteName = "btn_sq";
			Singleton<TimeManager>.Instance.SetNormalPlaySpeed();
		}
	}
}
