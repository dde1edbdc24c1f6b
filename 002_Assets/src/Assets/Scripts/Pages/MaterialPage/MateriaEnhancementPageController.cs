/*
 * Shows one selected materia's level, value, enhancement cost and the player's gold, and sends an
 * enhancement request to the server. OnEnable calls Init, which reads UserDataModel and
 * MaterialSelectedModel from the DataBase singleton and fills the labels; the isEnhancing flag and
 * the addVal field change what Init shows. OnEnhanceButtonClicked blocks input and starts the
 * connection, and OnReceiveMateriaPowerUpInfo then updates gold, plays the gauge animation, shows
 * a success or fail effect after 3.7 seconds, and after 4.7 seconds writes the new level data
 * back, re-enables the button and runs Init again. The return and materia buttons switch pages
 * through PageSwitchManager and adjust PageRoot history.
 */
using UnityEngine;
using System;
using Daldatra;

public class MateriaEnhancementPageController : UIControllerBase
{
	public GameObject MateriaBase;
	/// <summary>
	/// Tint put on the enhance button's child sprite whenever the button is disabled; the response
	/// handler sets it back to white.
	/// </summary>
	public Color DisableColor;
	
	public GameObject MateriaButton;
	public GameObject EnhanceButton;
	public GameObject ReturnButton;
	public Transform MateriaTrans;

	// Materia Infomation //
	public UITexture MateriaImgTexture;
	public UILabel LabelMateria;	
	public UILabel LabelGold;
	public UILabel LabelNextPoint;
	public UILabel LabelExplain;
	public UILabel PointLabel;

	public UILabel GoldLabel;
	public UISprite GoldSprite;
	// Effect
	public GameObject SuccessEffect;
	/// <summary>
	/// The plain SuccessEffect and FailEffect are used for every language code other than "de" and
	/// "fr".
	/// </summary>
	public GameObject SuccessEffectDE;
	public GameObject SuccessEffectFR;
	public GameObject FailEffect;
	public GameObject FailEffectDE;
	public GameObject FailEffectFR;

	public GameObject PtBar;
	public GameObject Arrow;
	public GameObject NGUICamera;

	private UISlider slider;

	private int _level;
	
	/// <summary>
	/// Increment reported by the last power-up, set only in the 4.7 second callback; it stays 0
	/// before that, so Init shows no next-point text on a first visit.
	/// </summary>
	private double addVal;
	/// <summary>
	/// True from a successful server response until the 4.7 second callback; while set, Init shows
	/// in-progress text instead of cost and value.
	/// </summary>
	private bool isEnhancing;

	/**
	 * awake.
	 * Attaches event handlers.
	 */
	private void Awake()
	{
		if (MateriaButton != null)
		{
			RegistUIButton(MateriaButton, "OnMateriaButtonClicked");
		}

		if (EnhanceButton != null)
		{
			RegistUIButton(EnhanceButton, "OnEnhanceButtonClicked");
		}

		if (ReturnButton != null)
		{
			// The same return handler is also bound to the escape native button on this object.
			RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		
			RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
		}

		if (PtBar != null)
		{
			slider = PtBar.GetComponent<UISlider>();
		}
	}



	/**
	 * OnEnable.
	 * Initializes data and UI.
	 */
	private void OnEnable()
	{
		SetAtlasTexture(false);

		// Runs every time the page becomes active, so the labels follow the current models.
		Init();
	}

	/**
	 * Initializes UI
	 */
	private void Init()
	{
		// Enhacement text
		if (isEnhancing) // success
		{
			Arrow.SetActive(true);
			LabelExplain.enabled = false;
			LabelNextPoint.text = string.Empty;

		}
		else
		{
			Arrow.SetActive(false);

			// For example, addVal 5 gives text_15_1709 + "5" + text_15_1710.
			if(addVal > 0)//デフォルトのままは許さねぇ
			{
				LabelNextPoint.enabled = true;
				LabelNextPoint.text = Localization.getText("text_15_1709") + addVal + Localization.getText("text_15_1710");

			}
			else
			{
				LabelNextPoint.text = string.Empty;
			}
		}

		// Gage
		PtBar.GetComponent<Animation>().Stop();

		UserDataModel userDataModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		MaterialSelectedModel materialSelectedModel = Singleton<DataBase>.Instance.GetModel<MaterialSelectedModel>();

		// With a model missing, Init returns here after the arrow and next-point text were already
		// set, and the rest of the UI keeps its previous state.
		if (userDataModel == null || materialSelectedModel == null) { return; }

		MateriaData mstMaterial = materialSelectedModel.selectedMaterialData;

		// image
		if (mstMaterial.img != null && mstMaterial.img != string.Empty) {
			Texture2D texture = null;
			TextureModel textureModel;
			
			textureModel = TextureListModel.GetTextureModel ("item/material", mstMaterial.img + ".jpg", true);
			if (textureModel != null) {
				texture = textureModel.Texture;
				MateriaImgTexture.mainTexture = texture;
				MateriaImgTexture.gameObject.SetActive(true);
			}
		} 
		else {
			MateriaImgTexture.gameObject.SetActive(false);
		}
		
		// title
		if(mstMaterial.level < MaterialPageController.MAX_LEVEL){
			string material_format = "[ff3333]" + Localization.getText("text_title_lv") + "{0} " + "[-]";
			LabelMateria.text = string.Format(material_format, mstMaterial.level);
		}
		else
		{
			LabelMateria.text = string.Format("[ff3333]" + Localization.getText("text_level_max") + " [-]");
		}		

		LabelMateria.text += mstMaterial.name;

		// Grade 2, for example, appends " ( +2 )".
		if (mstMaterial.grade > 0) {
			// プラス段階がある時	
			LabelMateria.text += " ( +" + mstMaterial.grade + " )";
		}

		// 強化確定文言の差し替え
		if (isEnhancing)
		{
			PointLabel.text = string.Empty;
			GoldSprite.enabled = false;
			GoldLabel.text = Localization.getText("text_15_1711");
		}
		else
		{
			string percentString = string.Empty;
			
			// For ids of 4000 and above the value gets a percent sign, so val 10 shows as "10%".
			if(mstMaterial.materiaMstId >= 4000)
			{
				percentString = "%";
			}

			PointLabel.text = mstMaterial.description  + "[ffd11b]" + mstMaterial.val + percentString + "[-]";
			GoldSprite.enabled = true;
			
			
			
			// Nothing in Init turns the button back on; only the response handler re-enables it,
			// and its 4.7 second callback does so before calling Init, so this branch can disable
			// it again.
			if(mstMaterial.level >= mstMaterial.maxLevel)
			{
				LabelExplain.enabled = false;
				GoldSprite.spriteName = string.Empty;
				GoldLabel.text = Localization.getText("text_15_1712");
				
				UnregistUIButton(EnhanceButton);
				EnhanceButton.collider.enabled = false;
				EnhanceButton.GetComponentInChildren<UISprite>().color = DisableColor;
				
			}
			else if (mstMaterial.costGold > userDataModel.virtualMoney)
			{
				GoldSprite.spriteName = "icon_negative";
				GoldLabel.text = Localization.getText("text_15_1713") +  mstMaterial.costGold + Localization.getText("text_15_1714");
				//強化ボタンを無効化する
				UnregistUIButton(EnhanceButton);
				EnhanceButton.collider.enabled = false;
				EnhanceButton.GetComponentInChildren<UISprite>().color = DisableColor;
			}
			else
			{
				GoldSprite.spriteName = "icon_positive";
				GoldLabel.text = "[00ff00] " +  mstMaterial.costGold + Localization.getText("text_15_1715");
			}
		}
		
		// Gold
		LabelGold.text = userDataModel.virtualMoney.ToString() + " [FEB00A]" + Localization.getText("text_15_1794"); ;
	}

	/**
	 * Update.
	 * Calls once per frame.
	 */
	private void Update()
	{

	}

	public void OnMateriaButtonClicked()
	{
		// The current history entry is removed before the switch, and the call with true
		// afterwards restores it.
		string lastPage = PageRoot.PopHistory();
		PageSwitchManager.Instance.SwitchPage("material_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MaterialPagePretask());
		PageRoot.PopHistory(true); // push again;
	}

	public void OnEnhanceButtonClicked()
	{
		UserDataModel userDataModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		MaterialSelectedModel materialSelectedModel = Singleton<DataBase>.Instance.GetModel<MaterialSelectedModel>();

		if (userDataModel == null || materialSelectedModel == null) { return; }

		MateriaData mstMaterial = materialSelectedModel.selectedMaterialData;


		// connect to server
		EnhanceButton.collider.enabled = false;
		EnhanceButton.GetComponentInChildren<UISprite>().color = DisableColor;

		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (0x1 << Config.LAYER_NONE);			// 送らせない
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
		
		// The materia's data id travels as a query parameter, and the response is read as
		// MateriaPowerUpRes and handed to OnReceiveMateriaPowerUpInfo.
		string path = string.Format("/materia/power_up?materia_data_id={0}", mstMaterial.materiaDataId);
		
		MsgPackDataAPI materiaPowerUpRes = MsgPackDataAPI.CreateConnection<MateriaPowerUpRes>(path, OnReceiveMateriaPowerUpInfo);
		
		Singleton<BasicConnectionUtility>.Instance.StartConnection(materiaPowerUpRes, OnPowerUpFinish, PageSwitchManager.Effect.None);

	}

	public void OnReturnButtonClicked()
	{
		// The target page is peeked without removing it, falls back to materia_top_page when
		// history is empty, and is overridden when the recorded fromPage is the detail page.
		string lastPage = PageRoot.PeekHistory();
		
		if(lastPage == null)
		{
			lastPage = "materia_top_page";
		}
		
		PageHistoryRuntimeModel pageHistoryRuntimeModel = Singleton<DataBase>.Instance.GetModel<PageHistoryRuntimeModel>();
		
		if(pageHistoryRuntimeModel != null && pageHistoryRuntimeModel.fromPage == "materia_detail_page")
		{
			lastPage = "materia_detail_page";
		}


		// Any history entry whose name contains "material_page" returns to the material page and
		// pops that entry.
		if (lastPage != null && lastPage.Contains("material_page"))
		{
			lastPage = PageRoot.PopHistory();
			PageSwitchManager.Instance.SwitchPage("material_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MaterialPagePretask());
		}
		else
		{
			ConnectionTask connectionTask = null;

			// Only the unit detail target pops one more entry and uses UnitDetailPretask; every
			// other target loads with MaterialPagePretask.
			if(lastPage == "unit_detail_page")
			{
				PageRoot.PopHistory();

				UnitDetailPretask unitDetailPretask = new UnitDetailPretask();
				connectionTask = unitDetailPretask;
			}
			else
			{
				connectionTask = new MaterialPagePretask();
			}
			
			connectionTask.SetUnloadAssetBundleAll(false);
			PageSwitchManager.Instance.SwitchPage(lastPage, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, connectionTask);
		}
		
		PageRoot.PopHistory(true); // push again;
	}

	private void OnReceiveMateriaPowerUpInfo(MateriaPowerUpRes res)
	{
		// On a header failure the handler logs, restores input and the button, and leaves
		// isEnhancing and the labels unchanged.
		if (res.header.IsSuccess())
		{
			isEnhancing = true;

			UserDataModel userDataModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
			UserDataModel userDataModelRes = res.powerUp.user;
			if (userDataModel != null && userDataModelRes != null)
			{
				// Only gold is taken from the server user here; level data waits for the 4.7
				// second callback, so the Init below shows the old level with in-progress text.
				userDataModel.virtualMoney = userDataModelRes.virtualMoney;
				Singleton<DataBase>.Instance.SetModel<UserDataModel>(userDataModel);
			}
			
			Init();

			// The header reports that the request worked; powerUp.isSuccess separately picks the
			// success or fail gauge animation.
			if(res.powerUp.isSuccess){
				PtBar.GetComponent<Animation>().Play("Materia_Enhancement_Gage");
			}else{
				PtBar.GetComponent<Animation>().Play("Materia_Enhancement_Gage_fail");
			}

			Singleton<CoroutineUtility>.Instance.WaitAndExecute(3.7f, () => {
				if(res.powerUp.isSuccess)
				{
					switch (Localization.getLanguageCode())
					{
					default: //and en
						SuccessEffect.SetActive(true);
						break;
					case "de":
						SuccessEffectDE.SetActive(true);
						break;
					case "fr":
						SuccessEffectFR.SetActive(true);
						break;
					}
				}
				else
				{
					switch (Localization.getLanguageCode())
					{
					default: //and en
						FailEffect.SetActive(true);
						break;
					case "de":
						FailEffectDE.SetActive(true);
						break;
					case "fr":
						FailEffectFR.SetActive(true);
						break;
					}
				}
				
				// Input returns at 3.7 seconds, but the enhance button stays disabled until the
				// 4.7 second callback.
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = (0x1 << Config.LAYER_DEFAULT);			// default layer を受け付ける
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);			// footer menu layer を受け付ける
			});

			Singleton<CoroutineUtility>.Instance.WaitAndExecute(4.7f, () => {
				MaterialSelectedModel materialSelectedModel = Singleton<DataBase>.Instance.GetModel<MaterialSelectedModel>();
				MateriaPowerUpDetailModel _powerUp = res.powerUp;
				if (materialSelectedModel != null && _powerUp != null)
				{
					MateriaData materiaData = materialSelectedModel.selectedMaterialData;
					
					// Server values replace level, value, cost and probability on the selected
					// MateriaData, so the next Init shows the new level and cost.
					materiaData.level = _powerUp.level;
					materiaData.val = _powerUp.val;
					addVal = _powerUp.addVal;
					materiaData.costGold = _powerUp.costGold;
					materiaData.probability = _powerUp.probability;

					Singleton<DataBase>.Instance.SetModel<MaterialSelectedModel>(materialSelectedModel);
					materialSelectedModel.selectedMaterialData = materiaData;
				}

				switch (Localization.getLanguageCode())
				{
				default: //and en
					SuccessEffect.SetActive(false);	
					FailEffect.SetActive(false);
					break;
				case "de":
					SuccessEffectDE.SetActive(false);	
					FailEffectDE.SetActive(false);	
					break;
				case "fr":
					SuccessEffectFR.SetActive(false);	
					FailEffectFR.SetActive(false);	
					break;
				}
				
				// The button is re-enabled before Init, letting Init disable it again when the new
				// level reaches maxLevel or gold no longer covers the new cost.
				EnhanceButton.collider.enabled = true;
				EnhanceButton.GetComponentInChildren<UISprite>().color = Color.white;
					isEnhancing = false;
					
					Init();
				
				return;
			});		
		}
		else
		{
			
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);

			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (0x1 << Config.LAYER_DEFAULT);			// default layer を受け付ける
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);			// footer menu layer を受け付ける
			EnhanceButton.collider.enabled = true;
			EnhanceButton.GetComponentInChildren<UISprite>().color = Color.white;
		}

	}

	private void OnPowerUpFinish()
	{

	}
}
