/*
 * Runs a sell screen where the player picks up to ten items from a recycling scroll list, sees the
 * summed medal and gold, confirms in a popup and sends a sell request. reset rebuilds the list
 * from UserMateriaDataModel and clears the selection, and onInitializeScrollItem binds data to
 * each row. OnMateriaSelected toggles an item in SaleList, then updateSellInfo and refreshSaleList
 * recompute the totals and the order numbers. OnSaleButtonClicked opens the confirm popup and
 * narrows camera input to the popup layer, and the cancel and back handlers restore it. SaleList
 * is the shared state: its order sets each item's SaleIdx and its slot in the confirm grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class MateriaSalePageController : UIControllerBase
{
	/// <summary>
	/// Selection cap: OnMateriaSelected refuses additions once SaleList holds this many, and
	/// LabelSelectNum shows the count against it.
	/// </summary>
	private const int
		_max = 10;
	public GameObject
		MateriaBase;
	public UILabel
		LabelMateria,
		LabelMedal,
		PopupLabelMedal,
		LabelGold,
		PopupLabelGold,
		LabelPoint,
		LabelSelectNum,
		LabelCurrentMedal,
		LabelCurrentGold,
		LabelCurrentPoint;

	public UIGradientLabel SaleLabel;

	public GameObject
		ReturnButton,
		SaleButton,
		BackButton,
		PartyButton,
		ConfirmWindow,
		CommitWindow,
		AlertWindow,
		OKButton,
		CancelButton,
		AlertOKButton,
		AlertCancelButton,
		UIGrid,
		PopupGrid;
	public Camera
		NGUICamera;

	/// <summary>
	/// Tint for the sell button's sprite and label while the button is disabled.
	/// </summary>
	public Color disableColor = new Color(0.25f, 0.25f, 0.25f, 1.00f);
	/// <summary>
	/// Ordered selection: an item's position plus one becomes its SaleIdx, and the position picks
	/// its PopupGrid slot in the confirm window.
	/// </summary>
	private List<MateriaData> SaleList = new List<MateriaData>();
	private System.Int32 _now;
	
	/// <summary>
	/// Captured once in Awake and restored by reset, so each rebuild shows the scroll view at its
	/// starting offset and clip.
	/// </summary>
	private Vector3 panelPosition;
	private Vector4 panelClipRange;

	void Awake()
	{
		// NOTE: keep original values
		var panel = NGUITools.FindInParents<UIPanel>(UIGrid);
		panelPosition = panel.transform.localPosition;
		panelClipRange = panel.clipRange;
	}

	/// <summary>
	/// Index into MaterialBaseController.DisplayProperties for every bound row; nothing in this
	/// class changes it from 0.
	/// </summary>
	private int propertyIndex = 0;

	
	/// <summary>
	/// Wires each assigned button to its handler by method name; unassigned references are skipped.
	/// </summary>
	void registerButtons()
	{
		if (ReturnButton != null)
		{
			RegistUIButton(ReturnButton, "OnReturnButtonClicked");
		}

		if (SaleButton != null)
		{
			RegistUIButton(SaleButton, "OnSaleButtonClicked");
		}

		if (OKButton != null)
		{
			RegistUIButton(OKButton, "OnOKButtonClicked");
		}

		if (CancelButton != null)
		{
			RegistUIButton(CancelButton, "OnCancelButtonClicked");
		}
		
		if (AlertOKButton != null)
		{
			RegistUIButton(AlertOKButton, "OnAlertOKButtonClicked");
		}

		if (AlertCancelButton != null)
		{
			RegistUIButton(AlertCancelButton, "OnAlertCancelButtonClicked");
		}
		if (BackButton != null)
		{
			RegistUIButton(BackButton, "OnBackButtonClicked");
		}
	}

	/// <summary>
	/// Runs every frame: while any long press is active the sell button is forced off, otherwise
	/// CheckSaleButton derives its state from the selection.
	/// </summary>
	void Update()
	{
		if (LongPressTrigger.isAnElementPressed)
		{
			SaleButton.collider.enabled = false;
			SaleButton.GetComponentInChildren<UISprite>().color = disableColor;
			SaleLabel.GetComponent<UIGradientLabel>().color = disableColor;
		}
		else
		{
			CheckSaleButton();
		}
	}

	/// <summary>
	/// Escape is routed to OnReturnButtonClicked. Without the MateriaBase prefab no rows can be
	/// built, so reset is skipped.
	/// </summary>
	void OnEnable()
	{
		registerButtons();

		RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
		
		if (null == MateriaBase)
		{
			return;
		}

		reset();
		
		SetAtlasTexture(false);
	}

	public GameObject CreateScrollItem()
	{
		return NGUITools.AddChild(UIGrid, MateriaBase);
	}
	
	/// <summary>
	/// Toggles one item. With ten selected, tapping an unselected row does nothing, but a selected
	/// row is still removed. Removing B from A,B,C renumbers C from 3 to 2 through refreshSaleList.
	/// </summary>
	public void OnMateriaSelected(GameObject sender)
	{
		// The sell button is registered here if it has no UICustomButtonMessage component yet.
		if (!SaleButton.GetComponent<UICustomButtonMessage>())
		{
			RegistUIButton(SaleButton, "OnSaleButtonClicked");
		}
		var mb = sender.GetComponent<MaterialBaseController>();
		if (mb == null || mb.materiaData == null)
		{
			Debug.LogWarning("no controller or model set for "+sender);
			return;
		}
		var data = mb.materiaData;

		if (!SaleList.Contains(data) && _max <= SaleList.Count)
		{
			return;
		}
		
		if (SaleList.Contains(data))
		{
			SaleList.Remove(data);
			mb.isInSale = false;
		}
		else
		{
			SaleList.Add(data);
			mb.isInSale = true;
		}

		// Redraws the tapped row with its new isInSale flag.
		mb.Init();
		
		updateSellInfo();
		refreshSaleList();

		CheckSaleButton();
	}
	
	/// <summary>
	/// Sums medal and virtualMoney over the selected items. Every total is clamped to 0..99999999
	/// for display, so a negative sum shows as 0.
	/// </summary>
	private void updateSellInfo()
	{
		int medal = 0;
		int gold = 0;
		int point = 0;
		
		for( int i=0; i<SaleList.Count; i++)
		{
			medal += SaleList[i].sellInfo.medal;
			gold += SaleList[i].sellInfo.virtualMoney;
		}
		
		
		LabelMedal.text = Mathf.Clamp(medal, 0, 99999999).ToString();
		PopupLabelMedal.text = string.Format(Daldatra.Localization.getText("text_15_1721"),Mathf.Clamp(medal, 0, 99999999));
		
		LabelGold.text = Mathf.Clamp(gold, 0, 99999999).ToString();
		PopupLabelGold.text = string.Format(Daldatra.Localization.getText("text_15_1722"), Mathf.Clamp(gold, 0, 99999999));
		
		LabelPoint.text = Mathf.Clamp(point, 0, 99999999).ToString();
		
		// Shows the count as "n/10", with n wrapped in NGUI colour markup.
		LabelSelectNum.text = string.Format("[ffd11b]{0}[-]/{1}",SaleList.Count, _max);
	}

	/// <summary>
	/// Rewrites SaleIdx on every row; unselected rows get 0 because IndexOf returns -1.
	/// </summary>
	private void refreshSaleList()
	{
		foreach (Transform child in UIGrid.transform)
		{
			var mb = child.GetComponent<MaterialBaseController>();
			var data = mb.materiaData;
			mb.SaleIdx = SaleList.IndexOf(data) + 1;
			mb.Init();
		}
	}
	
	/// <summary>
	/// The button is usable only with at least one selected item and no long press. Turning off the
	/// collider makes taps ignored, and the grey tint shows it.
	/// </summary>
	public void CheckSaleButton()
	{
		if (SaleList.Count > 0 && !LongPressTrigger.isAnElementPressed)
		{
			SaleButton.collider.enabled = true;
			SaleButton.GetComponentInChildren<UISprite>().color = Color.white;
			SaleLabel.GetComponent<UIGradientLabel>().color = Color.white;
		}
		else
		{
			SaleButton.collider.enabled = false;
			SaleButton.GetComponentInChildren<UISprite>().color = disableColor;
			SaleLabel.GetComponent<UIGradientLabel>().color = disableColor;
		}
	}

	/// <summary>
	/// Pops history, then switches to material_page with a loading effect and a clean load, then
	/// pops history again.
	/// </summary>
	public void OnReturnButtonClicked()
	{
		PageRoot.PopHistory(false);
		Singleton<PageSwitchManager>.Instance.SwitchPage("material_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Clean,
			new MaterialPagePretask(),
			null);
		PageRoot.PopHistory(true);
	}
	
	/// <summary>
	/// Does nothing while the camera's event mask is set to no layer (see
	/// MateriaSortPageController.OnSearchButtonClicked). Otherwise it fills and opens the confirm
	/// popup, sends escape to cancel, limits input to the "2dPOPUP" layer and moves the footer to
	/// the default layer.
	/// </summary>
	public void OnSaleButtonClicked()
	{
		if (NGUICamera != null)
		{
			if (NGUICamera.GetComponent<UICamera>().eventReceiverMask.value == (1 << Config.LAYER_NONE))
			{
				return;
			}
		}

		
		if (null != ConfirmWindow)
		{
			refreshMateriaListInConfirmWindow();
			
			ConfirmWindow.SetActive(true);
			RegistNativeButton(ConfirmWindow, NativeButtonUtility.buttonType.Escape, OnCancelButtonClicked);
		}
		
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
		}
		
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}
	
	/// <summary>
	/// Undoes OnSaleButtonClicked: hides the popup, sends escape back to return, and puts the
	/// camera mask and footer layer back.
	/// </summary>
	public void OnCancelButtonClicked()
	{
		if (null != ConfirmWindow)
		{
			ConfirmWindow.SetActive(false);
			RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
		}
		
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));
		}
		
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	/// <summary>
	/// Same restore as OnCancelButtonClicked, but also hides AlertWindow.
	/// </summary>
	public void OnAlertCancelButtonClicked()
	{
		if (null != ConfirmWindow)
		{
			ConfirmWindow.SetActive(false);
			RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
		}
		if (null != AlertWindow)
		{
			AlertWindow.SetActive(false);
			RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
		}
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));
		}
		
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	/// <summary>
	/// Sends the selected ids, in SaleList order, as strings. The first request's callback closes
	/// the windows, credits the returned money and medals to the user model and clears the
	/// selection. The second request's callback opens the commit window and calls reset to rebuild
	/// the list and zero the totals.
	/// </summary>
	public void OnOKButtonClicked()
	{
		// The array length equals SaleList.Count; the clamp leaves it unchanged.
		String[] Ids = new String[Mathf.Clamp(SaleList.Count,0,SaleList.Count)];
		int i=0;
		foreach(MateriaData data in SaleList)
		{
			Ids[i] = data.materiaDataId.ToString();
			i++;
		}
		
		var groupTask = new GroupConnectionTask();
		groupTask.AddRequestToServer<MateriaSellMateriaRequest, MateriaSellResultModel>((model) =>
		{
			if (null != ConfirmWindow)
			{
				ConfirmWindow.SetActive(false);
			}

			if (null != AlertWindow)
			{
				AlertWindow.SetActive(false);
			}

			var userDataModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
			// Adds the server-reported amounts to the local user model, so the current-balance
			// labels show them when reset redraws.
			userDataModel.virtualMoney += model.sellResult.virtualMoney;
			userDataModel.medal += model.sellResult.medal;
			SaleList.Clear();

			CheckSaleButton();
		}, false).SetMateriaIds(Ids);
		groupTask.AddRequestToServer<MateriaGetUserMateriaDataRequest, UserMateriaDataModel>((model) =>
		{
			if (null != CommitWindow)
			{
				CommitWindow.SetActive(true);
				RegistNativeButton(CommitWindow, NativeButtonUtility.buttonType.Escape, OnBackButtonClicked);
			}
			reset();
		});
		groupTask.Enqueue(PageSwitchManager.Effect.Loading);
	}
	
	/// <summary>
	/// Reopens the confirm popup with freshly built contents and hides the alert.
	/// </summary>
	public void OnAlertOKButtonClicked()
	{
		if (null != ConfirmWindow)
		{
			refreshMateriaListInConfirmWindow();
			
			ConfirmWindow.SetActive(true);
			RegistNativeButton(ConfirmWindow, NativeButtonUtility.buttonType.Escape, OnCancelButtonClicked);
		}
		
		if (null != AlertWindow)
		{
			AlertWindow.SetActive(false);
			RegistNativeButton(AlertWindow, NativeButtonUtility.buttonType.Escape, OnAlertCancelButtonClicked);
		}
	}

	/// <summary>
	/// Closes the commit window shown after a sale and restores the camera mask, footer layer and
	/// escape handling that OnSaleButtonClicked changed.
	/// </summary>
	public void OnBackButtonClicked()
	{
		if (null != CommitWindow)
		{
			CommitWindow.SetActive(false);
		}
		
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));
		
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
	}
	
	/// <summary>
	/// Clears the selection and zeroes the total labels first, so they are reset even if a model is
	/// missing and the method returns early. Example: with maxVisibleCount 12 and 5 visible items,
	/// 5 rows are created and maxCount becomes 5.
	/// </summary>
	private void reset()
	{
		SaleList.Clear();
		
		LabelMedal.text = "0";
		PopupLabelMedal.text = string.Format(Daldatra.Localization.getText("text_15_1723"),0);
		LabelGold.text = "0";
		PopupLabelGold.text = string.Format(Daldatra.Localization.getText("text_15_1724"),0);
		LabelPoint.text = "0";
		LabelSelectNum.text = string.Format("[ffd11b]{0}[-]/{1}", _now, _max);
		
		var userDataMode = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		var materiaDataModel = Singleton<DataBase>.Instance.GetModel<UserMateriaDataModel>();
		
		if (userDataMode == null)
		{
			return;
		}
		if (materiaDataModel == null)
		{
			return;
		}
		if (userDataMode == null || materiaDataModel == null)
		{
			return;
		}
		
		LabelCurrentMedal.text = Mathf.Clamp(userDataMode.medal, 0, 99999999).ToString();
		LabelCurrentGold.text = Mathf.Clamp(userDataMode.virtualMoney, 0, 99999999).ToString();
		LabelCurrentPoint.text = Mathf.Clamp(userDataMode.unitGrowthPoint, 0, 99999999).ToString();
		LabelMateria.text = string.Format(Daldatra.Localization.getText("text_15_1725"),
			materiaDataModel.userMateriaData.Length, userDataMode.maxMateria);
		
		// Only active rows are destroyed. They are deactivated first because Destroy takes effect
		// at the end of the frame, and until then they would still show.
		foreach (Transform child in UIGrid.transform)
		{
			var go = child.gameObject;
			if (go.activeSelf)
			{
				go.SetActive(false);
				Destroy(go);
			}
		}
		
		// NOTE: reset panel position and clip information
		var panel = NGUITools.FindInParents<UIPanel>(UIGrid);
		panel.transform.localPosition = panelPosition;
		panel.clipRange = panelClipRange;
		
		var wrapContent = UIGrid.GetComponent<UIWrapContent>();
		var displayNum = wrapContent.maxVisibleCount;
		if (materiaDataModel.VisibleLength < displayNum)
		{
			displayNum = materiaDataModel.VisibleLength;
		}
		wrapContent.maxCount = materiaDataModel.VisibleLength;
		// UIWrapContent calls this whenever it recycles a row to a new index.
		wrapContent.onInitializeItem = onInitializeScrollItem;
		for (var i = 0; i < displayNum; i++)
		{
			var go = CreateScrollItem();
			if (go != null)
			{
				// Rows created here pass wrapIndex -1; onInitializeScrollItem reads only
				// realIndex.
				onInitializeScrollItem(go, -1, i);
				go.SetActive(true);
			}
		}
		
		// Waits one frame so the new rows are in the hierarchy before the grid repositions and the
		// wrap content restarts.
		Singleton<CoroutineUtility>.Instance.WaitOneFrame(() =>
		{
			var grid = UIGrid.GetComponent<UIGrid>();
			grid.repositionNow = true;
			wrapContent.Restart();
		});
		
		updateSellInfo();
		CheckSaleButton();
	}

	/// <summary>
	/// Removes the row's click handler, shows the grey overlay with the reason, and gives it the
	/// error sound.
	/// </summary>
	public void DisableMateria(GameObject MateriaBase, string message)
	{
		var controller = MateriaBase.GetComponent<MaterialBaseController>();
		UnregistUIButton(MateriaBase);
		controller.grayOutReason.text = message;
		controller.grayOut.SetActive(true);
		var uiPlaySound = controller.GetComponent<CustomUIPlaySound>();
		if (uiPlaySound != null)
		{
			uiPlaySound.audioClip = Singleton<SoundManager>.Instance.GetSE("error01");
		}
	}

	/// <summary>
	/// Re-registers the click that forwards to OnMateriaSelected, hides the overlay and sets the
	/// normal sound. Rows are recycled, so every bind sets one state or the other.
	/// </summary>
	public void EnableMateria(GameObject materia)
	{
		var materiaController = materia.GetComponent<MaterialBaseController>();
		RegistUIButton(materia, gameObject, "OnMateriaSelected", UIButtonMessage.Trigger.OnClick, 0.1f, null);
		materiaController.grayOutReason.text = string.Empty;
		materiaController.grayOut.SetActive(false);
		var uiPlaySound = materiaController.GetComponent<CustomUIPlaySound>();
		if (uiPlaySound != null)
		{
			uiPlaySound.audioClip = Singleton<SoundManager>.Instance.GetSE("push01");
		}
	}

	/// <summary>
	/// Binds the realIndex-th visible item. An out-of-range index logs a warning and leaves the row
	/// untouched. isInSale and SaleIdx are read from SaleList, so a selection survives recycling.
	/// Items with status STATUS_EQUIP are greyed out and cannot be selected.
	/// </summary>
	private void onInitializeScrollItem(GameObject go, Int32 wrapIndex, Int32 realIndex)
	{
		if (null == go)
		{
			return;
		}

		var materiaDataModel = Singleton<DataBase>.Instance.GetModel<UserMateriaDataModel>();
		if (null == materiaDataModel)
		{
			return;
		}

		if (realIndex < 0 || realIndex >= materiaDataModel.VisibleLength)
		{
			Debug.LogWarning("real index is out of range. " + realIndex);
			return;
		}

		var materiaController = go.GetComponent<MaterialBaseController>();
		if (materiaController != null)
		{
			var materiaData = materiaDataModel.GetVisibleItem(realIndex);
			materiaController.materiaData = materiaData;
			
			materiaController.isInSale = SaleList.Contains(materiaData);
			materiaController.SaleIdx = SaleList.IndexOf(materiaData) + 1;
			materiaController.showType = MaterialBaseController.DisplayProperties[propertyIndex];
			materiaController.Init();

			if (materiaData.status == MaterialPageController.STATUS_EQUIP)
			{
				DisableMateria(materiaController.gameObject, Daldatra.Localization.getText("text_15_1726"));
			}
			else
			{
				EnableMateria(materiaController.gameObject);
			}
		}
	}
	
	//空になる時は使わない
	private void refreshMateriaListInConfirmWindow()
	{
		// Empties every PopupGrid slot, then puts a copy of the i-th selected item into slot i.
		// PopupGrid needs at least SaleList.Count children, or GetChild throws.
		if (null == ConfirmWindow)
		{
			return;
		}
		
		foreach(Transform child in PopupGrid.transform)
		{
		    foreach(Transform grandChild in child)
			{
				Destroy(grandChild.gameObject);
			}
		}
		
        for (var i = 0; i < SaleList.Count; i++)
        {
			var child = PopupGrid.transform.GetChild(i);
			var materiaBase = NGUITools.AddChild(child.gameObject, MateriaBase);
			GameObjectUtility.Reset(materiaBase);
			// NOTE: due to unity bug, need disable first.
			materiaBase.collider.enabled = false;
			var materiaController = materiaBase.GetComponent<MaterialBaseController>();
			materiaController.materiaData = SaleList[i];
			materiaController.Init();
			materiaBase.SetActive(true);
			// Moves the copy onto the popup layer so it renders and takes input under the
			// popup-only camera mask.
			LayerManager.ChangeLayerRecursively(materiaBase.transform, Config.LAYER_2DPOPUP);
           	FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		}
	}
}
