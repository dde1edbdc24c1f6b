using UnityEngine;
using System;

public class TowerPageController : UIControllerBase
{
	public UnityEngine.GameObject SelectTowerWindow;
	public SelectTowerContents SelectTower;
	public UnityEngine.GameObject SelectPopupWindow;
	public SelectPopupContents SelectPopup;
	public UnityEngine.GameObject RefillWindow;
	public RefillContents Refill;
	public UnityEngine.GameObject SelectRewardWindow;
	public RewardContents SelectReward;
	public UnityEngine.GameObject RankingWindow;
	public RankingContents Ranking;
	public UnityEngine.GameObject BattleWindow;
	public BattleContents Battle;
	public UnityEngine.GameObject ResetWindow;
	public ResetContents Reset;

	private int towerIdCache = 0;
	private int towerMstId;
	private int towerDifficultyId = 0;
	private int difficultyCount = 0;

	private int towerStageNum1;
	private int towerStageNum2;
	private int towerStageNum3;
	private int towerStaminaNum;

	private UserDataModel userData;

	public UILabel LabelName;
	public UILabel LabelStones;
	public UILabel LabelRank;
	public UILabel LabelRankDetail;
	public UILabel LabelStamina;
	public UILabel LabelStaminaTime;

	public UISlider RankProgressBar;
	public UISlider StaminaProgressBar;

	private float StaminaTimer = 0f;
	private float StaminaUpdateInterval = 0.5f;
	private float StaminaUpdateTimer = 0f;
	private float StaminaIntervalSecond;

	public UnityEngine.GameObject RewardButton;
	public UnityEngine.GameObject RankingButton;
	public UnityEngine.GameObject DifficultyButton;

	public UILabel LabelTowerName;
	public UILabel LabelDifficulty;
	public UILabel ResetTimer;
	public UIPanel panel;
	public UITexture bgImage;

	public UnityEngine.GameObject stagePanel;

	private UnityEngine.GameObject avatarIcon;
	public UnityEngine.GameObject LoadingPanel;

	public UnityEngine.GameObject[] StageList;
	public UnityEngine.GameObject StageButton;

	private int imageCount = 0;
	public static int returnPage = 0;
	private int listLength = 0;

	public UnityEngine.Camera NGUICamera;

	public TowerSelectionListModel towerSelectData;
	public TowerStageDataModel towerStageData;
	public TowerRankingListModel towerRankData;
	public static int myId = 0;

	private TowerRankingDataModel[] rankList;
	private string towerName;
	private UnityEngine.GameObject selectedUser;

	private bool mainRewardPage;
	private int gridItemCount;
	public CustomUICenterOnChild UICOC;
	private UnityEngine.GameObject currentCenter;

	private event System.Action<string> GoSwitchContainer;

	public int DefaultIndex
	{
		get;
		set;
	}

	void Awake()
	{
		if (panel != null) {
			panel.clipRange = new Vector4 (panel.clipRange.x, panel.clipRange.y, (float)(Screen.width * 640 / Screen.height), 640);
		}

		if (RewardButton != null) {
			RegistUIButton(RewardButton, "OnRewardButtonClicked", UIButtonMessage.Trigger.OnClick);
		}

		if (Refill.RightYesButton != null)
		{
			RegistUIButton(Refill.RightYesButton, "OnEnergyYesButtonClicked", UIButtonMessage.Trigger.OnClick);
		}

		if (Refill.LeftNoButton != null)
		{
			RegistUIButton(Refill.LeftNoButton, "OnEnergyNoButtonClicked", UIButtonMessage.Trigger.OnClick);
		}

		if (Refill.CenterReturnButton != null)
		{
			RegistUIButton(Refill.CenterReturnButton, "OnEnergyOKButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		
		if (Refill.ShopButton != null)
		{
			RegistUIButton(Refill.ShopButton, "OnYesToShopButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		
		if (SelectTower.LeftButton != null)
		{
			RegistUIButton(SelectTower.LeftButton, "OnLeftSelectButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		
		if (SelectTower.RightButton != null)
		{
			RegistUIButton(SelectTower.RightButton, "OnRightSelectButtonClicked", UIButtonMessage.Trigger.OnClick);
		}

		if (SelectReward.LeftButton != null)
		{
			RegistUIButton(SelectReward.LeftButton, "OnLeftRewardButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		
		if (SelectReward.RightButton != null)
		{
			RegistUIButton(SelectReward.RightButton, "OnRightRewardButtonClicked", UIButtonMessage.Trigger.OnClick);
		}

		if (RankingButton != null)
		{
			RegistUIButton(RankingButton, "OnRankingButtonClicked", UIButtonMessage.Trigger.OnClick);
		}

		if (Ranking.closeButton != null)
		{
			RegistUIButton(Ranking.closeButton, "OnRankingCloseButtonClicked", UIButtonMessage.Trigger.OnClick);
		}

		ShowUserStatus();
	}

	private void OnEnable()
	{
		this.SetAtlasTexture(false);
		this.SetLabelText(false);

		this.CheckCache();
	}

	// Update is called once per frame
	void Update()
	{
		this.StaminaUpdateTimer += Time.deltaTime;
		this.StaminaTimer += Time.deltaTime;
		if (this.StaminaTimer > this.StaminaUpdateInterval)
		{
			this.UpdateStamina();
			this.StaminaTimer = 0f;
		}
	}

	private void Init()
	{
		this.SetAtlasTexture(false);
		this.SetLabelText(false);
	}

	public void CheckCache()
	{
		if (Singleton<DataBase>.Instance.GetModel<TowerSelectionListRes>() != null && Singleton<DataBase>.Instance.GetModel<TowerSelectionListRes>().header.IsSuccess())
		{
			this.OnLoadSelectTower(Singleton<DataBase>.Instance.GetModel<TowerSelectionListRes>());
		}
		else if (Singleton<DataBase>.Instance.GetModel<TowerStageDataRes>() != null && Singleton<DataBase>.Instance.GetModel<TowerStageDataRes>().header.IsSuccess())
		{
			SelectTowerWindow.SetActive(false);
			this.OnLoadStageData(Singleton<DataBase>.Instance.GetModel<TowerStageDataRes>());
		}
	}
	
	public void CheckStageData(TowerStageDataRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<TowerStageDataModel>(res.userTowerStageData);
			this.towerStageData = res.userTowerStageData;
			this.createStageData();
		}
		else {
#if DEBUG
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
#endif
			if(res.header.status == 3) {
				MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<TowerSelectionListRes>("/tower/get_tower_selection", OnLoadSelectTower);
				Singleton<BasicConnectionUtility>.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);
			}
			else {
				if (this.NGUICamera != null)
				{
					this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << LayerMask.NameToLayer("2dPOPUP"));
				}
			}
		}
	}

	public void OnLoadSelectTower(TowerSelectionListRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<TowerSelectionListModel>(res.towerSelectionList);
			this.towerSelectData = res.towerSelectionList;
			this.createSelectData();
		}
		else {
#if DEBUG
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
#endif
			if(res.header.status == 1) {
				var task = new GroupConnectionTask();
				MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<TowerStageDataRes>("/tower/get_user_tower_stage_data", CheckStageData);
				Singleton<BasicConnectionUtility>.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);
			}
			else {
				if (this.NGUICamera != null)
				{
					this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << LayerMask.NameToLayer("2dPOPUP"));
				}
			}
		}
	}

	public void createSelectData()
	{
		int i = 0;
#if DEBUG
		Debug.Log(this.towerSelectData.towerList[0].towerMstId);
#endif
		
		PlayerPrefs.SetInt("towerDifficultyId", 1);

		this.ResetTimer.text = string.Format(Daldatra.Localization.getText("tower_event_6"), this.towerSelectData.resetTimeLeft);
		foreach (Transform child in this.SelectTower.SelectGrid.transform)
		{
			Destroy(child.gameObject);
		}

		if (StageList != null && StageList.Length > 0) {
			foreach (GameObject stage in StageList) {
				stage.transform.FindChild("avatar").gameObject.SetActive(false);
			}
		}

		if(this.towerSelectData.towerList.Length > 1) {
			this.SelectTower.RightButton.SetActive(true);
			this.SelectTower.LeftButton.SetActive(true);
		} else {
			this.SelectTower.RightButton.SetActive(false);
			this.SelectTower.LeftButton.SetActive(false);
		}

		foreach (TowerSelectionDataModel data in this.towerSelectData.towerList)
		{

			GameObject gridItem = null;
			gridItem = NGUITools.AddChild(this.SelectTower.SelectGrid.gameObject, SelectTower.TowerBase);
			TowerSelectListController controller = gridItem.GetComponent<TowerSelectListController>();
			controller.TowerTitle.text = data.towerName;
			towerName = data.towerName;
			controller.TowerMstId = data.towerMstId;
			
			string fileName = "tower_" + data.towerMstId + ".png";
			TextureModel textureModel = TextureListModel.GetTextureModel("tower", fileName, true);
			
			if (textureModel != null)
			{
				controller.TowerImg.mainTexture = textureModel.Texture;
			}

			string unitImg = data.clearRewardList[0][0].unitImg;
			TextureModel unitRewardTexture = TextureListModel.GetTextureModel("tower/reward", unitImg + ".png", true);
			
			if(unitRewardTexture != null)
			{
				controller.RewardUnitImg.mainTexture = unitRewardTexture.Texture;
			}

			controller.rewardList = data.rewardList;
			controller.clearRewardList = data.clearRewardList;
			controller.towerName = this.towerName; 
			controller.onTowerStartCb += this.onTowerButtonClicked;
			controller.onTowerRewardCb += this.onTowerRewardButtonClicked;
			controller.isShowTexture = true;
			
			gridItem.SetActive(true);

			controller.Init();
			i++;
		}

		this.SelectTower.SelectGrid.repositionNow = true;
		this.SelectTowerWindow.SetActive(true);

		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_2DPOPUP);

		this.SelectTower.Panel.GetComponent<UIDraggablePanel>().enabled = false;
	}

	public void createRewardData(TowerRewardDataModel[][] rewardList, TowerRewardDataModel[][] clearRewardList, string towerName, int towerIdReward)
	{
		if (this.SelectReward.rewardGrid.gameObject.transform.childCount > 0) {
			foreach (Transform child in this.SelectReward.rewardGrid.gameObject.transform)
			{
				Destroy(child.gameObject);
			}
		}

		LoadingPanel.SetActive(true);

		int j = 0;
		foreach (TowerRewardDataModel[] data in rewardList)
		{
			GameObject gridItem = null;
			gridItem = NGUITools.AddChild(this.SelectReward.rewardGrid.gameObject, SelectReward.rewardBase);
			TowerRewardListController controller = gridItem.GetComponent<TowerRewardListController>();
			string rewardText = string.Format(Daldatra.Localization.getText("tower_event_1" + j));
			controller.TowerName.text = towerName; 
			controller.TowerName.text += " (" + rewardText + ")";
			controller.onTowerRewardCloseCb += this.OnSelectRewardCloseButtonClicked;

			foreach (Transform child in controller.rewardSubGrid.transform)
			{
				Destroy(child.gameObject);
			}
			int smallRewardNumber = 0;
			
			this.gridItemCount = 0;
			GameObject rewardItem = null;
			foreach (TowerRewardDataModel reward in data)
			{
				if (reward.quantity > 1) {
					rewardItem = NGUITools.AddChild(controller.rewardSubGrid.gameObject, controller.rewardSubBase);
					TowerRewardBaseController sub_controller = rewardItem.GetComponent<TowerRewardBaseController>();
					sub_controller._init = false;
					sub_controller.RewardData.text = string.Format("{0} x {1}", reward.name , reward.quantity);
					if(reward.stageFactor > 0) {
						if(reward.stageFactor > 1) {
							sub_controller.StageCount.text = string.Format(Daldatra.Localization.getText("tower_event_22"),reward.stageFactor);
						} else if(reward.stageFactor == 1) {
							sub_controller.StageCount.text = Daldatra.Localization.getText("tower_event_23");
						}
					} else {
						sub_controller.StageCount.text = Daldatra.Localization.getText("tower_event_24") + reward.stage;
					}

					GameObject ItemIconBase = NGUITools.AddChild(sub_controller.Item1, sub_controller.ItemIconBase);
					ItemIconController controllerItemIcon = ItemIconBase.GetComponent<ItemIconController>();
					controllerItemIcon.CategoryId = reward.dataType;
					controllerItemIcon.ObjectId = reward.dataId;
					controllerItemIcon.CardImg = reward.unitImg;
					controllerItemIcon.ItemTexture.height = 62;
					controllerItemIcon.ItemTexture.width = 70;
					controllerItemIcon.ItemSprite.height = 62;
					controllerItemIcon.ItemSprite.width = 70;
					controllerItemIcon.Init();
					rewardItem.SetActive(true);
					sub_controller.Init();
					this.gridItemCount++;
				}
				else
				{
					GameObject itemIcon = null;
					if(smallRewardNumber < 1) {
						rewardItem = NGUITools.AddChild(controller.rewardSubGrid.gameObject, controller.rewardSubBase2);
						TowerRewardBaseController sub_controller = rewardItem.GetComponent<TowerRewardBaseController>();
						if(reward.stageFactor > 0) {
							if(reward.stageFactor > 1) {
								sub_controller.StageCount.text = string.Format(Daldatra.Localization.getText("tower_event_22"),reward.stageFactor);
							} else if(reward.stageFactor == 1) {
								sub_controller.StageCount.text = Daldatra.Localization.getText("tower_event_23");
							}
						} else {
							sub_controller.StageCount.text = Daldatra.Localization.getText("tower_event_24") + reward.stage;
						}

						rewardItem.SetActive(true);
						itemIcon = NGUITools.AddChild(sub_controller.Item1, sub_controller.ItemIconBase);
						ItemIconController controllerItemIcon = itemIcon.GetComponent<ItemIconController>();
						controllerItemIcon.CategoryId = reward.dataType;
						controllerItemIcon.ObjectId = reward.dataId;
						controllerItemIcon.CardImg = reward.unitImg;
						controllerItemIcon.ItemTexture.height = 62;
						controllerItemIcon.ItemTexture.width = 70;
						controllerItemIcon.ItemSprite.height = 62;
						controllerItemIcon.ItemSprite.width = 70;
						controllerItemIcon.Init();
						sub_controller.Init();
						this.gridItemCount++;
					} else {
						TowerRewardBaseController sub_controller = rewardItem.GetComponent<TowerRewardBaseController>();
						sub_controller.RewardData.text = reward.name;
						if(smallRewardNumber == 1) {
							itemIcon = NGUITools.AddChild(sub_controller.Item2, sub_controller.ItemIconBase);
						} else {
							itemIcon = NGUITools.AddChild(sub_controller.Item3, sub_controller.ItemIconBase);
						}
						ItemIconController controllerItemIcon = itemIcon.GetComponent<ItemIconController>();
						controllerItemIcon.CategoryId = reward.dataType;
						controllerItemIcon.ObjectId = reward.dataId;
						controllerItemIcon.CardImg = reward.unitImg;
						controllerItemIcon.ItemTexture.height = 62;
						controllerItemIcon.ItemTexture.width = 70;
						controllerItemIcon.ItemSprite.height = 62;
						controllerItemIcon.ItemSprite.width = 70;
						controllerItemIcon.Init();
						sub_controller.Init();
					}

					smallRewardNumber ++;
				}
				
			}

			foreach (TowerRewardDataModel clearReward in clearRewardList [j]) {
				TowerRewardBaseController sub_controller = controller.rewardSubBase3.GetComponent<TowerRewardBaseController>();
				
				TextureModel clearRewardTexture = TextureListModel.GetTextureModel("tower/reward", clearReward.unitImg + ".png", true);
				
				if(clearRewardTexture != null)
				{
					sub_controller.RewardUnitImg.mainTexture = clearRewardTexture.Texture;
				}
				
				controller.rewardSubBase3.SetActive(true);
				
				controller.rewardSubBase3.transform.localPosition = new Vector3(0, (-gridItemCount * 80) + 30);
				
				sub_controller.Init();
			}
			
			gridItem.SetActive(true);
			
			controller.Init();
			j++;
		}
		
		this.SelectReward.rewardGrid.repositionNow = true;

		if (rewardList.Length <= 1) {
			SelectReward.RightButton.SetActive(false);
			SelectReward.LeftButton.SetActive(false);
		} else {
			SelectReward.RightButton.SetActive(true);
			SelectReward.LeftButton.SetActive(true);
		}

		LoadingPanel.SetActive(false);

		if (UICOC == null)
		{
			UICOC = this.SelectReward.rewardGrid.gameObject.GetComponent<CustomUICenterOnChild>();
		}
		UICOC.onFinished = OnRewardSelected;

		if (UICOC != null && this.SelectReward.rewardGrid.gameObject.transform.childCount > 0)
		{
			UICOC.Recenter();
		}
	}

	public void OnRewardSelected() {
		if (this.currentCenter != UICOC.centeredObject)
		{
			this.currentCenter = UICOC.centeredObject;
		}
	}

	public void OnLeftSelectButtonClicked()
	{
		scrollTowerSelect(-1);
	}

	public void OnRightSelectButtonClicked()
	{
		scrollTowerSelect(1);
	}
	
	private void scrollTowerSelect(int offset)
	{
		foreach (Transform child in this.SelectReward.rewardGrid.transform)
		{
			Destroy(child.gameObject);
		}
		
		GameObject scrollViewObj = this.SelectTower.SelectGrid.transform.parent.gameObject;
		SelectorPanel panel = scrollViewObj.GetComponent<SelectorPanel>();
		
		int index = panel.Index + offset;
		
		if (index < 0)
		{
			index = this.SelectTower.SelectGrid.transform.childCount - 1;
		}
		else if (index >= this.SelectTower.SelectGrid.transform.childCount)
		{
			index = 0;
		}
		
		panel.GoIndex(index, false);
	}

	private void onTowerRewardButtonClicked(GameObject sender, TowerRewardDataModel[][] rewardList, TowerRewardDataModel[][] clearRewardList, string towerName, int towerIdReward)
	{
		this.createRewardData(rewardList, clearRewardList, towerName, towerIdReward);

		this.mainRewardPage = false;

		this.SelectTowerWindow.SetActive(false);
		this.SelectRewardWindow.SetActive(true);

		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_2DPOPUP);
		this.RegistNativeButton(this.SelectRewardWindow, NativeButtonUtility.buttonType.Escape, OnSelectRewardCloseButtonClicked);

	}

	public void OnLeftRewardButtonClicked()
	{
		scrollTowerReward(-1);
	}
	
	public void OnRightRewardButtonClicked()
	{
		scrollTowerReward(1);
	}
	
	private void scrollTowerReward(int offset)
	{		
		GameObject scrollViewObj = this.SelectReward.rewardGrid.transform.parent.gameObject;
		SelectorPanel panel = scrollViewObj.GetComponent<SelectorPanel>();
		
		int index = panel.Index + offset;
		
		if (index < 0)
		{
			index = this.SelectReward.rewardGrid.transform.childCount - 1;
		}
		else if (index >= this.SelectReward.rewardGrid.transform.childCount)
		{
			index = 0;
		}
		
		panel.GoIndex(index, false);
	}

	private void scrollDifficultyTowerReward(int offset)
	{		
		GameObject scrollViewObj = this.SelectReward.rewardGrid.transform.parent.gameObject;
		SelectorPanel panel = scrollViewObj.GetComponent<SelectorPanel>();
		if (offset == 0) {
			panel.GoIndex(offset, false);
		} else {
			panel.GoIndex(offset-1, false);
		}
	}
	
	public void OnSelectRewardCloseButtonClicked()
	{
		this.SelectRewardWindow.SetActive(false);

		if (!this.mainRewardPage) {
			this.SelectTowerWindow.SetActive(true);
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
			this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_2DPOPUP);
		}
		else {
			this.stagePanel.SetActive(true);
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
			this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_DEFAULT);
		}
	}

	
	private void onTowerButtonClicked(GameObject sender)
	{
		this.SelectTowerWindow.SetActive(false);
		this.SelectPopupWindow.SetActive(true);
		
		TowerSelectListController controller = sender.GetComponent<TowerSelectListController>();
		this.towerMstId = controller.TowerMstId;

		RegistUIButton(SelectPopup.LeftNoButton, "OnSelectPopupNoButtonClicked", UIButtonMessage.Trigger.OnClick);
		RegistUIButton(SelectPopup.RightYesButton, "OnSelectPopupYesButtonClicked", UIButtonMessage.Trigger.OnClick);

		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_2DPOPUP);
		this.RegistNativeButton(this.SelectPopupWindow, NativeButtonUtility.buttonType.Escape, OnSelectPopupNoButtonClicked);
	}
	
	public void OnSelectPopupNoButtonClicked()
	{
		this.SelectPopupWindow.SetActive(false);
		this.SelectTowerWindow.SetActive(true);

		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_2DPOPUP);
	}
	
	public void OnSelectPopupYesButtonClicked()
	{
		var task = new GroupConnectionTask();
		var api = task.AddRequest<TowerSetTowerSelectionRequest>(null, false);
		api.SetId(this.towerMstId);
		task.OnSuccess = this.OnSelectedStageDataCreate;
		task.Enqueue(PageSwitchManager.Effect.InPageLoading);

		this.SelectPopupWindow.SetActive(false);

		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_DEFAULT);
	}

	public void OnSelectedStageDataCreate()
	{
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<TowerStageDataRes>("/tower/get_user_tower_stage_data", OnLoadStageData);
		Singleton<BasicConnectionUtility>.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);
	}
	
	public void OnLoadStageData(TowerStageDataRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<TowerStageDataModel>(res.userTowerStageData);
			this.towerStageData = res.userTowerStageData;
			this.createStageData();
		}
		else {
			if(res.header.status == 3) {
				MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<TowerSelectionListRes>("/tower/get_tower_selection", OnLoadSelectTower);
				Singleton<BasicConnectionUtility>.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);
			}
		}
	}

	public void OnDifficultyButtonClicked()
	{
		this.towerDifficultyId = PlayerPrefs.GetInt("towerDifficultyId", 1);

		if(this.towerDifficultyId + 1 > this.difficultyCount)
		{
			this.towerDifficultyId = 1;
		}
		else
		{
			this.towerDifficultyId = this.towerDifficultyId + 1;
		}
		PlayerPrefs.SetInt("towerDifficultyId", this.towerDifficultyId);
		this.createStageData(false);
	}

	public void createStageData(bool createRewardList = true)
	{
		this.LabelTowerName.text = this.towerStageData.towerData.towerName;
		this.Ranking.title.text = this.towerStageData.towerData.towerName;
		this.towerName = this.towerStageData.towerData.towerName;
		this.towerMstId = this.towerStageData.towerData.towerMstId;

		int lastStage = 1;
		PlayerPrefs.SetInt("towerMstId", towerMstId);
		this.towerDifficultyId = PlayerPrefs.GetInt("towerDifficultyId", 1);
#if DEBUG
		Debug.Log("towerDifficultyId: " + this.towerDifficultyId);
#endif
		this.difficultyCount = 0;
		foreach(TowerStageDataListModel controller in this.towerStageData.towerStageDataList)
		{
			this.difficultyCount++;
		}
#if DEBUG
		Debug.Log("DifficultyCount:" + this.difficultyCount);
#endif
		if(this.difficultyCount >= 0)
		{
			if(this.difficultyCount > 1)
			{
				this.DifficultyButton.SetActive(true);
				RegistUIButton(DifficultyButton, "OnDifficultyButtonClicked", UIButtonMessage.Trigger.OnClick);
			}
			else
			{
				this.DifficultyButton.SetActive(false);
			}
			
			switch(this.towerDifficultyId)
			{
			case 1:
				LabelDifficulty.text = string.Format(Daldatra.Localization.getText("text_difficulty_1"));
				TextureModel bgImageN = TextureListModel.GetTextureModel("tower", "tower_normal_" + this.towerStageData.towerData.towerMstId + ".jpg", true);
				if(bgImageN != null)
				{
					bgImage.mainTexture = bgImageN.Texture;
				}
				break;
			case 2:
				LabelDifficulty.text = Daldatra.Localization.getText("text_difficulty_2");
				TextureModel bgImageH = TextureListModel.GetTextureModel("tower", "tower_hard_" + this.towerStageData.towerData.towerMstId + ".jpg", true);
				if(bgImageH != null)
				{
					bgImage.mainTexture = bgImageH.Texture;
				}
				break;
			case 3:
				LabelDifficulty.text = Daldatra.Localization.getText("text_difficulty_3");
				TextureModel bgImageD = TextureListModel.GetTextureModel("tower", "tower_hell_" + this.towerStageData.towerData.towerMstId + ".jpg", true);
				if(bgImageD != null)
				{
					bgImage.mainTexture = bgImageD.Texture;
				}
				break;
			}
		}

		int i = 1;
		int towerIndex = 0;
		
		foreach (GameObject stage in StageList)
		{
			switch(this.towerDifficultyId)
			{
			case 1:
				towerIndex = 0;
				if(i == this.towerStageData.userStageData.currentStage1 && this.towerStageData.userStageData.allCleared1 == false)
				{
					stage.GetComponent<BoxCollider>().enabled = enabled;
					RegistUIButton(stage, "onShowBossInfoPopup", UIButtonMessage.Trigger.OnClick);
					stage.transform.FindChild("icon_lock").gameObject.SetActive(true);
					stage.transform.FindChild("icon_lock").FindChild("Label").gameObject.GetComponent<UILabel>().text = i + "";
					stage.transform.FindChild("icon_lock").FindChild("Label").gameObject.SetActive(true);
					stage.transform.FindChild("icon_lock").FindChild("lock").gameObject.SetActive(false);
					stage.transform.FindChild("icon_lock").FindChild("lock_label").gameObject.SetActive(false);
					stage.transform.FindChild("icon_cleard").gameObject.SetActive(false);
					stage.transform.FindChild("avatar").gameObject.SetActive(true);
					avatarIcon = stage.transform.FindChild("avatar").gameObject;
					
					towerStageNum1 = this.towerStageData.userStageData.currentStage1;
					this.Battle.stageTitle.text = string.Format(Daldatra.Localization.getText("tower_event_9"), this.towerStageNum1);
				}
				else if(i < this.towerStageData.userStageData.currentStage1 || (i == this.towerStageData.userStageData.currentStage1 && this.towerStageData.userStageData.allCleared1 == true))
				{
					stage.transform.FindChild("icon_lock").gameObject.SetActive(false);
					stage.transform.FindChild("icon_cleard").gameObject.SetActive(true);
					stage.transform.FindChild("icon_cleard").FindChild("Label").gameObject.GetComponent<UILabel>().text = i + "";
					stage.transform.FindChild("avatar").gameObject.SetActive(false);

					this.UnregistUIButton(stage);
				}
				else
				{
					stage.transform.FindChild("icon_lock").gameObject.SetActive(true);
					stage.transform.FindChild("icon_cleard").gameObject.SetActive(false);
					stage.transform.FindChild("icon_lock").FindChild("Label").gameObject.SetActive(false);
					stage.transform.FindChild("icon_lock").FindChild("lock").gameObject.SetActive(true);
					stage.transform.FindChild("icon_lock").FindChild("lock_label").gameObject.SetActive(true);
					stage.transform.FindChild("icon_lock").FindChild("lock_label").FindChild("Label").gameObject.GetComponent<UILabel>().text = i + "";
					stage.transform.FindChild("avatar").gameObject.SetActive(false);
					
					this.UnregistUIButton(stage);
				}
				lastStage = this.towerStageData.userStageData.currentStage1;
				break;
			case 2:
				towerIndex = 1;
				if(i == this.towerStageData.userStageData.currentStage2 && this.towerStageData.userStageData.allCleared2 == false)
				{
					stage.GetComponent<BoxCollider>().enabled = enabled;
					RegistUIButton(stage, "onShowBossInfoPopup", UIButtonMessage.Trigger.OnClick);
					stage.transform.FindChild("icon_lock").gameObject.SetActive(true);
					stage.transform.FindChild("icon_lock").FindChild("Label").gameObject.GetComponent<UILabel>().text = i + "";
					stage.transform.FindChild("icon_lock").FindChild("Label").gameObject.SetActive(true);
					stage.transform.FindChild("icon_lock").FindChild("lock").gameObject.SetActive(false);
					stage.transform.FindChild("icon_lock").FindChild("lock_label").gameObject.SetActive(false);
					stage.transform.FindChild("icon_cleard").gameObject.SetActive(false);
					stage.transform.FindChild("avatar").gameObject.SetActive(true);
					avatarIcon = stage.transform.FindChild("avatar").gameObject;
					
					towerStageNum2 = this.towerStageData.userStageData.currentStage2;
					this.Battle.stageTitle.text = string.Format(Daldatra.Localization.getText("tower_event_9"), this.towerStageNum2);
				}
				else if(i < this.towerStageData.userStageData.currentStage2 || (i == this.towerStageData.userStageData.currentStage2 && this.towerStageData.userStageData.allCleared2 == true))
				{
					stage.transform.FindChild("icon_lock").gameObject.SetActive(false);
					stage.transform.FindChild("icon_cleard").gameObject.SetActive(true);
					stage.transform.FindChild("icon_cleard").FindChild("Label").gameObject.GetComponent<UILabel>().text = i + "";
					stage.transform.FindChild("avatar").gameObject.SetActive(false);
					
					this.UnregistUIButton(stage);
				}
				else
				{
					stage.transform.FindChild("icon_lock").gameObject.SetActive(true);
					stage.transform.FindChild("icon_cleard").gameObject.SetActive(false);
					stage.transform.FindChild("icon_lock").FindChild("Label").gameObject.SetActive(false);
					stage.transform.FindChild("icon_lock").FindChild("lock").gameObject.SetActive(true);
					stage.transform.FindChild("icon_lock").FindChild("lock_label").gameObject.SetActive(true);
					stage.transform.FindChild("icon_lock").FindChild("lock_label").FindChild("Label").gameObject.GetComponent<UILabel>().text = i + "";
					stage.transform.FindChild("avatar").gameObject.SetActive(false);
					
					this.UnregistUIButton(stage);
				}
				lastStage = this.towerStageData.userStageData.currentStage2;
				break;
			case 3:
				towerIndex = 2;
				if(i == this.towerStageData.userStageData.currentStage3 && this.towerStageData.userStageData.allCleared3 == false)
				{
					stage.GetComponent<BoxCollider>().enabled = enabled;
					RegistUIButton(stage, "onShowBossInfoPopup", UIButtonMessage.Trigger.OnClick);
					stage.transform.FindChild("icon_lock").gameObject.SetActive(true);
					stage.transform.FindChild("icon_lock").FindChild("Label").gameObject.GetComponent<UILabel>().text = i + "";
					stage.transform.FindChild("icon_lock").FindChild("Label").gameObject.SetActive(true);
					stage.transform.FindChild("icon_lock").FindChild("lock").gameObject.SetActive(false);
					stage.transform.FindChild("icon_lock").FindChild("lock_label").gameObject.SetActive(false);
					stage.transform.FindChild("icon_cleard").gameObject.SetActive(false);
					stage.transform.FindChild("avatar").gameObject.SetActive(true);
					avatarIcon = stage.transform.FindChild("avatar").gameObject;
					
					towerStageNum3 = this.towerStageData.userStageData.currentStage3;
					this.Battle.stageTitle.text = string.Format(Daldatra.Localization.getText("tower_event_9"), this.towerStageNum3);
				}
				else if(i < this.towerStageData.userStageData.currentStage3 || (i == this.towerStageData.userStageData.currentStage3 && this.towerStageData.userStageData.allCleared3 == true))
				{
					stage.transform.FindChild("icon_lock").gameObject.SetActive(false);
					stage.transform.FindChild("icon_cleard").gameObject.SetActive(true);
					stage.transform.FindChild("icon_cleard").FindChild("Label").gameObject.GetComponent<UILabel>().text = i + "";
					stage.transform.FindChild("avatar").gameObject.SetActive(false);
					
					this.UnregistUIButton(stage);
				}
				else
				{
					stage.transform.FindChild("icon_lock").gameObject.SetActive(true);
					stage.transform.FindChild("icon_cleard").gameObject.SetActive(false);
					stage.transform.FindChild("icon_lock").FindChild("Label").gameObject.SetActive(false);
					stage.transform.FindChild("icon_lock").FindChild("lock").gameObject.SetActive(true);
					stage.transform.FindChild("icon_lock").FindChild("lock_label").gameObject.SetActive(true);
					stage.transform.FindChild("icon_lock").FindChild("lock_label").FindChild("Label").gameObject.GetComponent<UILabel>().text = i + "";
					stage.transform.FindChild("avatar").gameObject.SetActive(false);
					
					this.UnregistUIButton(stage);
				}
				lastStage = this.towerStageData.userStageData.currentStage3;
				break;
			}
			
			stage.SetActive(true);
			i++;
		}

		this.towerStaminaNum = this.towerStageData.towerStageDataList[towerIndex].useStamina;
		this.Battle.stageStamina.text = this.towerStageData.towerStageDataList[towerIndex].useStamina + "";
		this.Battle.stageDifficulty.text = this.towerStageData.towerStageDataList[towerIndex].difficulty + "";

		this.Battle.BossInfoAttributeIcon.spriteName = this.towerStageData.bossInfoList[towerIndex].attributeIconLabel;

		if(this.towerStageData.towerStageRewardList[towerIndex].dataType == 1) {
			this.Battle.unitName.gameObject.SetActive(true);
			this.Battle.ItemIcon.SetActive(false);
			this.Battle.unitName.text = this.towerStageData.towerStageRewardList[towerIndex].name;
		} else {
			this.Battle.unitName.text = string.Empty;
			GameObject ItemIconBase = NGUITools.AddChild(this.Battle.ItemIcon, this.Battle.ItemIconBase);
			ItemIconController controllerItemIcon = ItemIconBase.GetComponent<ItemIconController>();
			controllerItemIcon.CategoryId = this.towerStageData.towerStageRewardList[towerIndex].dataType;
			controllerItemIcon.ObjectId = this.towerStageData.towerStageRewardList[towerIndex].dataId;
			controllerItemIcon.CardImg = this.towerStageData.towerStageRewardList[towerIndex].unitImg;
			controllerItemIcon.ItemTexture.height = 48;
			controllerItemIcon.ItemTexture.width = 50;
			controllerItemIcon.ItemSprite.height = 48;
			controllerItemIcon.ItemSprite.width = 50;
			controllerItemIcon.Init();
			this.Battle.ItemIcon.SetActive(true);
			this.Battle.unitName.gameObject.SetActive(false);
		}

		this.ResetTimer.text = string.Format(Daldatra.Localization.getText("tower_event_6"), this.towerStageData.resetTimeLeft);

		if (createRewardList) {
			this.createRewardData(this.towerStageData.towerData.rewardList, this.towerStageData.towerData.clearRewardList, this.towerStageData.towerData.towerName, this.towerStageData.towerData.towerMstId);
		}
	}

	public void onShowBossInfoPopup ()
	{
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_2DPOPUP);
		RegistUIButton(Battle.startButton, "OnStartBattleClicked", UIButtonMessage.Trigger.OnClick);
		this.avatarIcon.SetActive(false);
		RegistUIButton(Battle.closeButton, "OnBossInfoClose", UIButtonMessage.Trigger.OnClick);
		RegistNativeButton(base.gameObject, NativeButtonUtility.buttonType.Escape, OnBossInfoClose);

		this.BattleWindow.SetActive(true);
	}

	public void OnBossInfoClose()
	{
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_DEFAULT);
		this.avatarIcon.SetActive(true);
		this.BattleWindow.SetActive(false);
	}
	
	public void OnStartBattleClicked()
	{
		BattleSelectedModel model = BattleSelectedModel.Get();
		model.battleType = BattleType.Tower;
		model.towerMstId = this.towerMstId;
		model.towerDifficulty = this.towerDifficultyId;
		switch (towerDifficultyId)
		{
			
		case 1:
			model.towerStageNum = this.towerStageNum1;
			break;
			
		case 2:
			model.towerStageNum = this.towerStageNum2;
			break;
			
		case 3:
			model.towerStageNum = this.towerStageNum3;
			break;
			
		}
		Singleton<DataBase>.Instance.SetModel<BattleSelectedModel>(model);
		
		if(this.towerStaminaNum > userData.stamina)
		{
			this.BattleWindow.SetActive(false);
			this.ShowBuyEnergyWindow();
		}
		else
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage("party_select_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PartySelectPagePretask(0), null);
		}
	}
	
	public void OnRewardButtonClicked()
	{
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_2DPOPUP);
		this.mainRewardPage = true;
		this.stagePanel.SetActive(false);
		
		this.SelectRewardWindow.SetActive(true);

		Singleton<CoroutineUtility>.Instance.WaitAndExecute (0.5f, () => {
			scrollDifficultyTowerReward(towerDifficultyId);
			this.RegistNativeButton(this.SelectRewardWindow, NativeButtonUtility.buttonType.Escape, OnSelectRewardCloseButtonClicked);
		});
	}

	public void GetRankingData()
	{
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<TowerRankingListRes>(string.Format("/tower/get_ranking_page?tower_mst_id={0}&tower_difficulty={1}", this.towerMstId, this.towerDifficultyId), OnLoadRankingData);
		Singleton<BasicConnectionUtility>.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);	
	}
	
	public void OnLoadRankingData(TowerRankingListRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<TowerRankingListModel>(res.rankingPageData);
			this.towerRankData = res.rankingPageData;
			this.createRankingData();
		}
		else {
			if (this.NGUICamera != null)
			{
				this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << LayerMask.NameToLayer("2dPOPUP"));
			}
		}
	}
	
	public void createRankingData()
	{                
		this.rankList = Singleton<DataBase>.Instance.GetModel<TowerRankingListModel>().topUserList;
		
		foreach (TowerRankingDataModel data in rankList)
		{
			BackgroundLoader.AddTexture("unit/icon", data.leaderUnit.img + ".png");
		}
		
		BackgroundLoader.StartLoad(OnTextureDownloadFinished);
		
	}
	
	public void OnTextureDownloadFinished()
	{
		foreach (Transform child in this.Ranking.rankGrid.transform)
		{
			Destroy(child.gameObject);
		}
		
		foreach (TowerRankingDataModel data in this.rankList)
		{       
			GameObject gridItem = null;
			gridItem = NGUITools.AddChild(this.Ranking.rankGrid.gameObject, this.Ranking.rankBase);
			TowerRankingBaseController controller = gridItem.GetComponent<TowerRankingBaseController>();
			controller.UserNameLabel.text = data.userData.name + "";
			controller.Rank.text = data.rank + "";
			controller.PlayerRank.text = Daldatra.Localization.getText("text_prefab_16") + data.userData.level  + "";
			
			if(data.rank == 1)
			{
				controller.TopRank.SetActive(true); 
			}
			else
			{
				controller.TopRank.SetActive(false);
			}
			
			if (controller.UnitBase != null)
			{
				if(controller.transform.FindChild("Unit").gameObject != null)
				{
					foreach (Transform child in controller.transform.FindChild("Unit"))
					{
						Destroy(child.gameObject);
					}
				}
				
				GameObject UnitBase = NGUITools.AddChild(controller.transform.FindChild("Unit").gameObject, controller.UnitBase);
				LayerManager.ChangeLayerRecursively(UnitBase.transform, Config.LAYER_2DPOPUP);
				UnitBaseController unit_controller = UnitBase.GetComponent<UnitBaseController>();
				
				if (unit_controller != null)
				{
					if(data.leaderUnit.originUnitLevel > 0)
					{
						data.leaderUnit.unitLevel = data.leaderUnit.originUnitLevel;
					}
					unit_controller.PartyModel = data.leaderUnit;
					unit_controller.collider.enabled = false;
					UnitBase.GetComponent<UISprite>().width = 90;
					UnitBase.GetComponent<UISprite>().height = 90;
					unit_controller.Init();
					
					this.gameObject.SetActive(true);
				}
			}
			controller.isShowTexture = true;
			
			gridItem.SetActive(true);
			
			controller.Init();
		}
		
		this.Ranking.rankGrid.Reposition();
		Singleton<CoroutineUtility>.Instance.WaitOneFrame(() => {
			this.Ranking.rankGrid.transform.parent.gameObject.GetComponent<UIDraggablePanel>().ResetPosition();
		});
	
	}

	public void OnRankingButtonClicked()
	{
		this.GetRankingData();
		
		this.stagePanel.SetActive(false);
		this.RankingWindow.SetActive(true);
		
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_2DPOPUP);
		this.RegistNativeButton(this.RankingWindow, NativeButtonUtility.buttonType.Escape, OnRankingCloseButtonClicked);
	}

	public void OnRankingCloseButtonClicked()
	{
		this.RankingWindow.SetActive(false);
		this.stagePanel.SetActive(true);
		
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_DEFAULT);
	}

	public void ShowUserStatus()
	{
		this.userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		
		if (this.userData != null)
		{
			this.LabelStaminaTime.gameObject.SetActive(false);
			this.LabelStamina.text = string.Format(Daldatra.Localization.getText("text_13_581"), this.userData.stamina, this.userData.staminaMax);
			this.LabelRank.text = string.Format(Daldatra.Localization.getText("text_info_rank"), this.userData.level);;
			this.StaminaProgressBar.value = (float)this.userData.stamina / (float)this.userData.staminaMax;

#if DEBUG
			Debug.Log("UserLevel:" + this.userData.level + " MaxLevel:" + this.userData.playerParameterMst.maxLevel);
#endif
			if (this.userData.level >= this.userData.playerParameterMst.maxLevel) {
				this.LabelRankDetail.text = string.Format("MAX");
				this.RankProgressBar.value = 1f;
			}
			else {
				this.RankProgressBar.value = (float)(this.userData.exp - this.userData.playerParameterMst.accumExp) / (float)this.userData.playerParameterMst.nextExp;
				this.LabelRankDetail.text = string.Format("{0}/{1}", (this.userData.exp - this.userData.playerParameterMst.accumExp), this.userData.playerParameterMst.nextExp);
			}

			this.LabelStones.text = string.Format(Daldatra.Localization.getText("tower_event_7"), this.userData.coin);
			this.LabelName.text = this.userData.name + "";

			this.StaminaIntervalSecond = (float)this.userData.staminaRecoveryIntervalSec;
			this.StaminaUpdateTimer = (float)this.userData.elapsedSecond;
		}
	}
	
	private void UpdateStamina()
	{
		if (this.userData.stamina < this.userData.staminaMax)
		{
			this.LabelStaminaTime.gameObject.SetActive(true);
			
			if (this.StaminaUpdateTimer > this.StaminaIntervalSecond)
			{
				this.userData.stamina += this.userData.staminaRecoveryVal;
				this.StaminaUpdateTimer = 0f;
			}
			
			int seconds = (int)(this.StaminaIntervalSecond - this.StaminaUpdateTimer);
			TimeSpan span = new TimeSpan(0, 0, seconds);
			this.LabelStaminaTime.text = string.Format(Daldatra.Localization.getText("text_stamina_time"), span.Minutes, span.Seconds);
		}
		else
		{
			this.LabelStaminaTime.gameObject.SetActive(false);
		}
		
			this.LabelStamina.text = string.Format(Daldatra.Localization.getText("text_13_581"), this.userData.stamina, this.userData.staminaMax);
			this.StaminaProgressBar.value = (float)this.userData.stamina / (float)this.userData.staminaMax;
	}

	public void ShowBuyEnergyWindow()
	{
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_2DPOPUP);
		this.Refill.TitleLabel.text = Daldatra.Localization.getText("text_not_enough_stamina");
		this.Refill.BodyLabel.text = string.Format(Daldatra.Localization.getText("msg_stamina_refill_stone"), userData.staminaRecoveryCost, Environment.NewLine, Environment.NewLine, userData.coin);
		this.Refill.RightYesButton.SetActive(true);
		this.Refill.LeftNoButton.SetActive(true);
		this.Refill.CenterReturnButton.SetActive(false);
		this.Refill.ShopButton.SetActive(false);
		
		this.RefillWindow.SetActive(true);
		this.RegistNativeButton(this.RefillWindow, NativeButtonUtility.buttonType.Escape, OnEnergyNoButtonClicked);
	}
	
	public void OnEnergyYesButtonClicked()
	{
		if (this.userData.coin >= userData.staminaRecoveryCost) {
			MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<StaminaRecRsltRes>("/shop/recovery_stamina", OnReceiveStaminaRec);
			Singleton<APIManager>.Instance.StartConnection(api);
		}
		else
		{
			this.Refill.TitleLabel.text = Daldatra.Localization.getText("text_buy_stone");
			this.Refill.BodyLabel.text = string.Format(Daldatra.Localization.getText("msg_stone_shop_opt"),Environment.NewLine);
			this.Refill.RightYesButton.SetActive(false);
			this.Refill.LeftNoButton.SetActive(true);
			this.Refill.CenterReturnButton.SetActive(false);
			this.Refill.ShopButton.SetActive(true);
			
			this.RefillWindow.SetActive(true);
			this.RegistNativeButton(this.RefillWindow, NativeButtonUtility.buttonType.Escape, OnEnergyNoButtonClicked);
		}
	}

	public void OnReceiveStaminaRec(StaminaRecRsltRes res)
	{
		if (res.header.IsSuccess())
		{
			this.userData.stamina = res.staminaRecRslt.afterStamina;
			this.LabelStamina.text = string.Format(Daldatra.Localization.getText("text_13_581"), this.userData.stamina, this.userData.staminaMax);
			this.StaminaProgressBar.value = (float)this.userData.stamina / (float)this.userData.staminaMax;
			this.Refill.TitleLabel.text = Daldatra.Localization.getText("text_stamina_refill");
			this.Refill.BodyLabel.text = Daldatra.Localization.getText("text_stamina_refill_done");
			
			if (res.staminaRecRslt != null && res.staminaRecRslt.staminaMax > res.staminaRecRslt.afterStamina)
			{
				LocalNotificationUtility.SetStaminaNotification (res.staminaRecRslt.staminaMax - res.staminaRecRslt.afterStamina);
			}
			else
			{
				LocalNotificationUtility.RemoveStaminaNotification ();
			}
		}
		else
		{
#if DEBUG
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
#endif
			this.Refill.BodyLabel.text = res.header.errorMessage;
		}
		
		this.Refill.RightYesButton.SetActive(false);
		this.Refill.LeftNoButton.SetActive(false);
		this.Refill.CenterReturnButton.SetActive(true);
		this.Refill.ShopButton.SetActive(false);
		
		this.RegistNativeButton(this.RefillWindow, NativeButtonUtility.buttonType.Escape, OnEnergyNoButtonClicked);
	}
	
	public void OnEnergyNoButtonClicked()
	{
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_DEFAULT);
		this.RefillWindow.SetActive(false);
		this.avatarIcon.SetActive(true);
	}
	
	public void OnEnergyOKButtonClicked()
	{
		this.RefillWindow.SetActive(false);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_DEFAULT);
		this.avatarIcon.SetActive(true);
	}
	
	public void OnYesToShopButtonClicked()
	{
		this.RefillWindow.SetActive(false);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
		this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_DEFAULT);
		Singleton<PageSwitchManager>.Instance.SwitchPage("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ShopTopPagePretask(1), null);
	}

	[System.Serializable]
	public class SelectTowerContents
	{
		public UILabel TowerTitleLabel;
		public UITexture TowerImgTexture;
		public UITexture UnitImgTexture;
		public UIGrid SelectGrid;
		public GameObject Panel;
		public GameObject TowerBase;
		
		public GameObject LeftButton;
		public GameObject RightButton;
	}
	
	[System.Serializable]
	public class SelectPopupContents
	{
		public UILabel TitleLabel;
		public UILabel BodyLabel;
		public GameObject LeftNoButton;
		public GameObject RightYesButton;
	}
	
	[System.Serializable]
	public class RefillContents
	{
		public UILabel TitleLabel;
		public UILabel BodyLabel;
		public GameObject CenterReturnButton;
		public GameObject LeftNoButton;
		public GameObject RightYesButton;
		public GameObject ShopButton;
	}

	[System.Serializable]
	public class RewardContents
	{
		public UILabel TitleLabel;
		public GameObject ClosePopup;
		public GameObject rewardSubBase;
		public GameObject rewardSubBase2;
		public GameObject rewardSubBase3;
		public GameObject Panel;
		public UIGrid rewardGrid;
		public GameObject rewardBase;

		public GameObject LeftButton;
		public GameObject RightButton;
	}
	
	[System.Serializable]
	public class RankingContents
	{
		public UILabel title;
		public GameObject rankBase;
		public UIGrid rankGrid;
		public GameObject closeButton;
	}
	
	[System.Serializable]
	public class BattleContents
	{
		public UILabel stageTitle;
		public UILabel stageStamina;
		public UILabel stageDifficulty;
		public UISprite BossInfoAttributeIcon;
		public GameObject closeButton;
		public GameObject startButton;
		public GameObject ItemIcon;
		public GameObject ItemIconBase;
		public UILabel unitName;
	}
	
	[System.Serializable]
	public class ResetContents
	{
		public UILabel TitleLabel;
		public UILabel BodyLabel;
		public GameObject CenterReturnButton;
	}
}
