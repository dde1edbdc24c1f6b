/*
 * Runs the login bonus popup: it fills today's reward, the stamp sheet of past rewards, the next
 * reward and any special reward from the LoginBonusResultModel in the DataBase, then steps one
 * Animation through a small state machine. Start plays the list animation. Update pauses it at
 * fixed offsets from its start time. The screen-touch handler resumes it into the detail view, and
 * the OK handler plays it to the end and closes the page. OnEnable saves the escape-key handler
 * that was active before, and the OK handler restores it once the page is done.
 */
using System;
using System.Collections.Generic;

public class LoginBonusListPageController : UIControllerBase
{
	public UnityEngine.GameObject Page;
	//ログインボーナス全体タイトル　現在のログインスタンプ数が記載される
	public UILabel SheetNumLabel;
	//今日のログイン報酬アイテム画像を本日達成するボーナスと合わせて設定する
	public UISprite NextBonusSprite;
	//ステップ数が記述されたスプライト
	public UISprite NextBonusStepSprite;
	//もらえるアイテムの個数
	public UILabel NextBonusNumLabel;
	//ログイン報酬の説明コメント
	public UILabel NextBonusContentLabel;
	//すでに獲得している報酬のリスト
	public UnityEngine.GameObject BonusListParent;
	//今回獲得している報酬の詳細
	public UnityEngine.GameObject BonusDetailParent;
	//タッチスクリーン
	public UnityEngine.GameObject TouchScreenButton;
	//OKボタン
	public UnityEngine.GameObject TouchOKButton;
	//OKボタン親オブジェクト
	public UnityEngine.GameObject TouchOKParent;
	//「表示された報酬は後で受け取り可能です」帯の白線
	public UnityEngine.GameObject SpriteWhiteLine;
	//獲得報酬の詳細　アイテム画像
	public UISprite LoginBonusDetailSprite;
	//獲得報酬の詳細　アイテム説明
	public UILabel LoginBonusDetailLabel;
	//獲得報酬の詳細　特別報酬時　アイテム画像
	public UISprite SpecialRewardDetailSprite;
	//獲得報酬の詳細　特別報酬時　アイテム説明
	public UILabel SpecialRewardDetailLabel;
	//獲得報酬リストアニメーションを指定したゲームオブジェクト
	public UnityEngine.GameObject BonusAnimParent;
	//獲得報酬リストアニメーション制御用ステートオブジェクト
	private UnityEngine.AnimationState BonusAnimState;
	//獲得報酬リストアニメーションオブジェクト
	private UnityEngine.Animation BonusAnim;
	//ログインボーナスアニメーションのスタート時間
	private float BonusAnimStartTime;
	//ログインボーナスアニメーションの再生位置記録用
	private float BonusAnimTime;
	//ログインボーナスアニメーションの現在処理操作記録用
	private BonusAnimStep BonusAStep;
	//ログインボーナスマスタデータリスト
	private LoginBonusMstModel[] BonusListModel;
	//ログインボーナス結果
	private LoginBonusResultModel ResultModel;
	//表示前に登録されていた戻るボタンの処理
	private System.Action previousReturnEvent;

	/// <summary>
	/// Normal order is Stop, then ShowList (set in Start), then WaitForTouchScreen (set by Update),
	/// then ShowDetail (screen touch), then WaitForTouchOK (Update), then Over (OK). A touch only
	/// advances the animation when the step matches what that handler waits for.
	/// </summary>
	private enum BonusAnimStep
	{
		Stop,
		ShowList,
		WaitForTouchScreen,
		ShowDetail,
		WaitForTouchOK,
		Over
	}

	private void Awake()
	{
		if (TouchScreenButton != null)
		{
			this.RegistUIButton(TouchScreenButton, "OnTouchScreenButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (TouchOKButton != null)
		{
			this.RegistUIButton(TouchOKButton, "OnTouchOKButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		// While the step is Stop, neither touch handler resumes the animation. Start moves it on
		// only when BonusAnimParent is assigned.
		BonusAStep = BonusAnimStep.Stop;
	}

	// Use this for initialization
	private void Start()
	{
		LayerManager.DisableBackInput();

		LayerManager.ChangeLayerRecursively(Page.transform, Config.LAYER_2DPOPUP);
		LoginBonusResultModel lrModel = Singleton<DataBase>.Instance.GetModel<LoginBonusResultModel>();
		// With no result or no bonus for today, nothing else is filled and the animation never
		// starts. The OK handler can still close the page.
		if(lrModel == null || lrModel.loginBonusToday == null)
		{
			return;
		}
		if(SheetNumLabel != null)
		{
			SheetNumLabel.text = lrModel.loginBonusToday.sheet.ToString();
		}

//本日のログイン報酬　詳細
		LoginBonusDetailSprite.atlas.name = "Item_Img";
		LoginBonusDetailSprite.spriteName = GetSpriteNameFromItemAtlas( lrModel.loginBonusToday.rewardType );
		// The newline is passed as the first format argument, so the localized text's placeholder
		// order decides where the line break falls.
		LoginBonusDetailLabel.text = string.Format( Daldatra.Localization.getText("msg_receive_login_bonus") ,System.Environment.NewLine , lrModel.loginBonusToday.rewardName , lrModel.loginBonusToday.rewardNum);

		//登録済みのログインボーナスリスト表示をアニメーション演出する
		CheckShowBonusList();

//次回ログイン報酬
		LoginBonusMstModel nextModel = lrModel.loginBonusNext;
		if(nextModel != null)
		{
			// GameObject.Find with a slash path matches by hierarchy path and only returns active
			// objects.
			UnityEngine.GameObject nextParent = UnityEngine.GameObject.Find("Sprite_Next_Bonus/Label_Reward_Name");
			nextParent.GetComponentInChildren<UILabel>().text = string.Format(Daldatra.Localization.getText("text_login_reward"), nextModel.rewardName, System.Environment.NewLine, nextModel.rewardNum.ToString());//報酬名および報酬アイテム個数
			ShowLoginBonusItemNum("Sprite_Next_Bonus" , nextModel.rewardNum );
			UnityEngine.GameObject nextItemBg = UnityEngine.GameObject.Find("Sprite_Next_Bonus/Sprite_Bonus_Bg");
			nextItemBg.GetComponentInChildren<UISprite>().atlas.name = "login_bonus_parts";
			nextItemBg.GetComponentInChildren<UISprite>().spriteName = GetSpriteNameByRewardType(nextModel.rewardType);
			UnityEngine.GameObject nextStep = UnityEngine.GameObject.Find("Sprite_Next_Bonus/Sprite_Bonus_Step");
			nextStep.GetComponentInChildren<UISprite>().atlas.name = "login_bonus_parts";
			// Step sprites are named by the bare step number, so step 3 uses sprite "3" in
			// login_bonus_parts.
			nextStep.GetComponentInChildren<UISprite>().spriteName = nextModel.step.ToString();
		}

		if (BonusAnimParent != null)
		{
			BonusAnim = BonusAnimParent.GetComponent<UnityEngine.Animation>();
			// Enumerating an Animation yields its AnimationStates. Only the one named
			// sort_panel_loginB is kept for Update and the touch handlers to drive.
			foreach(UnityEngine.AnimationState state in BonusAnim) {
				if(state.name == "sort_panel_loginB") {
					this.BonusAnimState = state;
				}
			}
			// Update measures its pause points from this time: list at +1.8s, detail at +2.75s.
			BonusAnimStartTime = BonusAnimState.time;
			BonusAnim.Play();
			BonusAStep = BonusAnimStep.ShowList;
		}

		//特別報酬の獲得報酬詳細表示
		if(lrModel.loginSpecialRewardToday == null || lrModel.loginSpecialRewardToday.Length == 0)
		{
			this.SpecialRewardDetailSprite.gameObject.SetActive(false);
			this.SpecialRewardDetailLabel.gameObject.SetActive(false);
			this.SpriteWhiteLine.SetActive(false);
			return;
		}

		// Every entry with a positive mstId writes to the same sprite and label, so the last such
		// entry is the one shown.
		foreach(var specialModel in lrModel.loginSpecialRewardToday)
		{
			if(specialModel.mstId <= 0)
			{
				continue;
			}
			SpecialRewardDetailSprite.atlas.name = "Item_Img";
			SpecialRewardDetailSprite.spriteName = GetSpriteNameFromItemAtlas(specialModel.rewardType);
			SpecialRewardDetailLabel.text = string.Format( Daldatra.Localization.getText("msg_reward_receive") , specialModel.title , System.Environment.NewLine , specialModel.rewardName , specialModel.rewardNum);
		}
	}

	/// <summary>
	/// 過去のログインボーナスリストを一覧で表示する
	/// </summary>
	private void CheckShowBonusList()
	{
		// Re-reads the result model and keeps it and its list in fields.
		ResultModel = Singleton<DataBase>.Instance.GetModel<LoginBonusResultModel>();
		BonusListModel = ResultModel.loginBonusList;
		if(BonusListModel == null)
		{
			return;
		}
		foreach(var bonusModel in BonusListModel)
		{
			//prefabが用意している「ドロップボックス」に報酬を設定
			//この段階ではアニメーションもスクリプトもくっついてない
			int stepNum = bonusModel.step;
			// Each reward maps to a prefab slot by step, e.g. step 3 becomes "Sprite_3_Item" under
			// Sprite_Item_Bg.
			string targetName = "Sprite_" + stepNum + "_Item";

			ShowLoginBonusItemNum("Sprite_Item_Bg/" + targetName , bonusModel.rewardNum );
			UnityEngine.GameObject currentStep = UnityEngine.GameObject.Find("Sprite_Item_Bg/"+ targetName + "/Sprite_Days");
			currentStep.GetComponentInChildren<UISprite>().atlas.name = "login_bonus_parts";
			currentStep.GetComponentInChildren<UISprite>().spriteName = bonusModel.step.ToString();

			//ドロップボックスのスプライト画像を報酬アイテムに合わせて切り替え
			UnityEngine.GameObject currentItemBg = UnityEngine.GameObject.Find("Sprite_Item_Bg/"+ targetName);
			currentItemBg.GetComponentInChildren<UISprite>().atlas.name = "login_bonus_parts";
			currentItemBg.GetComponentInChildren<UISprite>().spriteName = GetSpriteNameByRewardType(bonusModel.rewardType);

			UnityEngine.GameObject currentStampBack = UnityEngine.GameObject.Find("Sprite_Item_Bg/" + targetName + "/Sprite_Stamp_back");
			if(currentStampBack != null)
			{
				//ドロップボックスの台紙は非表示
				currentStampBack.SetActive(false);
			}

			//スプライト上でのスタンプ表示、もしくは非表示
			if( bonusModel.step < ResultModel.loginBonusToday.step )
			{
				UnityEngine.GameObject currentStamp = UnityEngine.GameObject.Find("Sprite_Item_Bg/"+ targetName + "/Sprite_Stamp");
				if(currentStamp != null)
				{
					currentStamp.SetActive(false);
				}
				
				UnityEngine.GameObject currentStamp_Nonanim = UnityEngine.GameObject.Find("Sprite_Item_Bg/"+ targetName + "/Sprite_Stamp_nonanim");
				if(currentStamp_Nonanim != null)
				{
					currentStamp_Nonanim.SetActive(true);
				}
				
				UnityEngine.GameObject stampKira = UnityEngine.GameObject.Find("Sprite_Item_Bg/"+ targetName + "/ef_stamp_kira_" + stepNum);
				if(stampKira != null)
				{
					stampKira.SetActive(false);
				}
				continue;
			}
			else if(bonusModel.step == ResultModel.loginBonusToday.step)
			{
				UnityEngine.GameObject currentStamp = UnityEngine.GameObject.Find("Sprite_Item_Bg/"+ targetName + "/Sprite_Stamp");
				if(currentStamp != null)
				{
					currentStamp.SetActive(true);
				}
				
				UnityEngine.GameObject currentStamp_Nonanim = UnityEngine.GameObject.Find("Sprite_Item_Bg/"+ targetName + "/Sprite_Stamp_nonanim");
				if(currentStamp_Nonanim != null)
				{
					currentStamp_Nonanim.SetActive(false);
				}
				
				UnityEngine.GameObject stampKira = UnityEngine.GameObject.Find("Sprite_Item_Bg/"+ targetName + "/ef_stamp_kira_" + stepNum);
				if(stampKira != null)
				{
					stampKira.SetActive(true);
				}
				
				//最後にもらった報酬のエフェクトを設定
				UnityEngine.GameObject currentStampPrefab = UnityEngine.GameObject.Find("Sprite_Item_Bg/"+ targetName + "");
				if(currentStampPrefab != null)
				{
					UnityEngine.Animation anim = currentStampPrefab.GetComponent<UnityEngine.Animation>();
					if(anim != null)
					{
						anim.Play();
					}
				}
				continue;
			}
			else
			{
				UnityEngine.GameObject currentStamp = UnityEngine.GameObject.Find("Sprite_Item_Bg/"+ targetName + "/Sprite_Stamp");
				if(currentStamp != null)
				{
					currentStamp.SetActive(false);
				}
				
				UnityEngine.GameObject currentStamp_Nonanim = UnityEngine.GameObject.Find("Sprite_Item_Bg/"+ targetName + "/Sprite_Stamp_nonanim");
				if(currentStamp_Nonanim != null)
				{
					currentStamp_Nonanim.SetActive(false);
				}
				
				UnityEngine.GameObject stampKira = UnityEngine.GameObject.Find("Sprite_Item_Bg/"+ targetName + "/ef_stamp_kira_" + stepNum);
				if(stampKira != null)
				{
					stampKira.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// In Unity this runs before Start. The escape handler saved here is put back by
	/// OnTouchOKButtonClicked, and until then escape acts like a screen touch.
	/// </summary>
	void OnEnable()
	{
		SetAtlasTexture();
		SetLabelText();
		previousReturnEvent = Singleton<NativeButtonUtility>.Instance.getEscapeEvent();
		this.RegistNativeButton(TouchScreenButton, NativeButtonUtility.buttonType.Escape, OnTouchScreenButtonClicked);
	}

	private void Update()
	{
		// Once the list part has played 1.8s past the start, the animation is paused for a touch.
		// Stop rewinds the state, so the reached time is saved and written back before Play in the
		// touch handlers.
		if((BonusAnimState != null) && (BonusAStep == BonusAnimStep.ShowList) && (BonusAnimState.time >= ( BonusAnimStartTime + 1.8f) ) )
		{
			BonusAnimTime = BonusAnimState.time;
			BonusAnim.Stop();
			BonusAStep = BonusAnimStep.WaitForTouchScreen;
		}
		else if((BonusAnimState != null) && (BonusAStep == BonusAnimStep.ShowDetail) && (BonusAnimState.time >= ( BonusAnimStartTime + 2.75f) ) )
		{
			BonusAnimTime = BonusAnimState.time;
			BonusAnim.Stop();
			BonusAStep = BonusAnimStep.WaitForTouchOK;
		}
	}
	
	/// <summary>
	/// Maps reward types 3 to 7 to background sprites in login_bonus_parts. Any other type falls
	/// back to item_gold.
	/// </summary>
	private string GetSpriteNameByRewardType(int rewardType)
	{
		string spriteName = string.Empty;
		switch(rewardType)
		{
			case 3:
				return spriteName + "item_stone";
			case 4:
				return spriteName + "item_gold";
			case 5:
				return spriteName + "item_summon";
			case 6:
				return spriteName + "item_medal";
			case 7:
				return spriteName + "icon_powerup";
			default:
				return spriteName + "item_gold";
		}
	}

	//報酬アイテム詳細表示用
	private string GetSpriteNameFromItemAtlas(int rewardType)
	{
		string spriteName = string.Empty;
		switch(rewardType)
		{
			case 3:
				return spriteName + "item_summonblock";
			case 4:
				return spriteName + "item_gold";
			case 5:
				return spriteName + "item_summonpt";
			case 6:
				return spriteName + "item_medal";
			case 7:
				return spriteName + "icon_powerup";
			default:
				return spriteName + "item_gold";
		}
	}

	/// <summary>
	/// Splits totalNum into decimal digits from the ten-thousands place down, dropping leading
	/// zeros. For example, 1250 gives [1,2,5,0]: the trailing 0 is kept because haveNum is already
	/// true.
	/// </summary>
	private void ShowLoginBonusItemNum( string prefix , int totalNum )
	{
		List<int> numList = new List<int>();
		int num10000 = totalNum / 10000;
		var haveNum = false;
		if(num10000 > 0)
		{
			haveNum = true;
			numList.Add(num10000);
		}
		int num1000 = ( totalNum - (num10000 * 10000)) / 1000;
		if(num1000 > 0 || haveNum)
		{
			haveNum = true;
			numList.Add(num1000);
		}
		int num100 = ( totalNum - (num10000 * 10000) - (num1000 * 1000)) / 100;
		if( num100 > 0 || haveNum)
		{
			haveNum = true;
			numList.Add(num100);
		}
		int num10 = ( totalNum - (num10000 * 10000) - (num1000 * 1000) - (num100 * 100)) / 10;
		if( num10 > 0 || haveNum)
		{
			haveNum = true;
			numList.Add(num10);
		}
		int num1 = ( totalNum - (num10000 * 10000) - (num1000 * 1000) - (num100 * 100) - (num10 * 10)) / 1;
		if( num1 > 0 || haveNum)
		{
			haveNum = true;
			numList.Add(num1);
		}

		// Digit count equals the number of slots used. A totalNum of 0 yields no digits.
		int[] nums = numList.ToArray();
		
		int i = 0;
		// Slots 1 to 5 receive sprites "item_<digit>" in order, and unused slots are deactivated.
		// For 1250, slots 1–4 show item_1, item_2, item_5, item_0 and slot 5 is hidden.
		for(int j = 1; j <= 5; j++)
		{
			i = j-1;
			if(j <= nums.Length)
			{
				UnityEngine.GameObject targetObj = UnityEngine.GameObject.Find(prefix + "/Sprite_RewardNum_" + j);
				if(targetObj != null)
				{
					targetObj.GetComponentInChildren<UISprite>().atlas.name = "login_bonus_parts";
				}
				if(targetObj != null)
				{
					targetObj.GetComponentInChildren<UISprite>().spriteName = "item_" + nums[i].ToString();
				}
				continue;
			}
			else
			{
				UnityEngine.GameObject targetObj = UnityEngine.GameObject.Find(prefix + "/Sprite_RewardNum_" + j);
				if(targetObj != null)
				{
					// Find only returns active objects, so a slot hidden here is not found by
					// later calls with the same prefix.
					targetObj.SetActive(false);
				}

			}
		}



	}

	/// <summary>
	/// Also bound to the escape key in OnEnable.
	/// </summary>
	private void OnTouchScreenButtonClicked()
	{
		// Resumes from the paused time into the detail part.
		if(BonusAStep == BonusAnimStep.WaitForTouchScreen)
		{
			BonusAnimState.time = BonusAnimTime;
			BonusAnim.Play();
			BonusAStep = BonusAnimStep.ShowDetail;
		}
		// Runs whatever the step is, so after any screen touch or escape press, escape triggers
		// the OK handler.
		this.RegistNativeButton(TouchOKButton, NativeButtonUtility.buttonType.Escape, OnTouchOKButtonClicked);
	}

	private void OnTouchOKButtonClicked()
	{
		// Resumes the rest of the animation and marks the sequence finished.
		if(BonusAStep == BonusAnimStep.WaitForTouchOK)
		{
			BonusAnimState.time = BonusAnimTime;
			BonusAnim.Play();
			BonusAStep = BonusAnimStep.Over;
		}
		// The page is hidden, and the home page continues only when a HomePageController exists.
		HomePageController homePageCtrl = UnityEngine.Object.FindObjectOfType<HomePageController>();
		if(homePageCtrl != null)
		{
			Singleton<PageLoader>.Instance.SetPageActive("login_bonus_list_page", false);

			homePageCtrl.OpenInfoPageAfterLoginBonus();
			homePageCtrl.RefreshPresentNum();
		}

		// Hands the escape key back to the handler saved in OnEnable.
		this.RegistNativeButton(base.gameObject, NativeButtonUtility.buttonType.Escape, this.previousReturnEvent);
	}
}
