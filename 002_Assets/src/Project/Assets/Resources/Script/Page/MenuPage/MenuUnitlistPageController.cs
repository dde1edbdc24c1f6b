/*
 * Shows the unit collection book. On enable, it reads the collection list model from the DataBase,
 * maps collected entries by their collection sort key, and fills a recycling UIWrapContent grid
 * with one slot per master sort entry. UIWrapContent calls onInitializeScrollItem whenever a slot
 * is bound to a new index. That method shows the unit and hooks up clicks only when that sort key
 * has a collected entry. A click stores the chosen model as a UnitSelectedModel and switches to
 * the unit detail page, first locking the camera's event mask so later clicks are ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuUnitlistPageController : UIControllerBase {
	public UICamera NGUICamera;
	public UILabel LabelUnit;
	public GameObject BookBase;
	public GameObject UnitBase;
	public GameObject UnitGrid;

	/// <summary>
	/// Set in OnEnable; load runs only when the DataBase returns a non-null model.
	/// </summary>
	private CollectionListModel collectionListModel;
	/// <summary>
	/// Master sort keys in display order; a scroll index is used as a position in this list.
	/// </summary>
	private List<int> collectionSort = new List<int>();
	/// <summary>
	/// Collected entries keyed by unitDetail.collectionSort; slots whose key is absent are shown as
	/// locked.
	/// </summary>
	private Dictionary<int, CollectionDetailModel> modelMap = new Dictionary<int, CollectionDetailModel>();

	void Awake()
	{

	}
	
	// Use this for initialization
	void OnEnable () {
		collectionListModel = Singleton<DataBase>.Instance.GetModel<CollectionListModel>();
		if (collectionListModel != null) {
			load();
		}
		SetAtlasTexture (false);
		SetLabelText (false);
	}

	public void OnUnitClicked(GameObject sender)
	{
        BlockUserClickAfterFirstClick();

		// The handler reads the model that onInitializeScrollItem stored on the clicked slot's
		// BookBaseController, so only collected slots carry one.
		UnitSelectedModel unitSelectedModel = ScriptableObject.CreateInstance<UnitSelectedModel>();
		unitSelectedModel.collectionModel = sender.GetComponent<BookBaseController>().model;		//public fields exist.
		Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(unitSelectedModel);
		
		Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask(0), null);
	}

	private void load()
	{
		// 回収済みユニットをハッシュに入れる
		foreach (CollectionDetailModel model in collectionListModel.collectionList) {
			// If two collected entries share a sort key, the later one overwrites the earlier.
			modelMap[model.unitDetail.collectionSort] = model;
		}
		
		// 図鑑ソート順を格納
		int cnt = 0;
		foreach (UnitMstSortModel model in collectionListModel.unitMstSortList) {
			collectionSort.Add(model.collectionSort);
			if (modelMap.ContainsKey(model.collectionSort)) {
				// Counts master entries that have a collected match, so with 5 master entries of
				// which 3 are collected the label reads 3/5, with the 3 wrapped in NGUI colour
				// markup.
				cnt++;
			}
		}

		// 回収数表示
		LabelUnit.text = string.Format("[ffd11b]{0}[-]/{1}", cnt, collectionListModel.unitMstSortList.Length);		

		// 図鑑初期化
		UIWrapContent wrapContent = UnitGrid.GetComponent<UIWrapContent>();
		// Only as many slot objects are created as can be visible, capped by the total; with
		// maxVisibleCount 10 and 4 master entries, 4 slots are made.
		int count = wrapContent.maxVisibleCount;
		if (collectionListModel.unitMstSortList.Length < count) {
			count = collectionListModel.unitMstSortList.Length;
		}
		// maxCount covers every master entry, so the wrap content can rebind the few slots to any
		// index while scrolling.
		wrapContent.maxCount = collectionListModel.unitMstSortList.Length;
		wrapContent.onInitializeItem = onInitializeScrollItem;
		for (int i = 0; i < count; i++) {
			GameObject item = NGUITools.AddChild(UnitGrid, BookBase);
			GameObject unit = NGUITools.AddChild(item, UnitBase);		//only `instantiate` .. but not implement update display.
			item.GetComponent<BookBaseController>().unit = unit;
			unit.SetActive(false);
			// Binds slot i to index i directly, because the callback is also assigned above for
			// later rebinding.
			onInitializeScrollItem(item, -1, i);
		}
        UnitGrid.GetComponent<UIGrid>().repositionNow = true;
		wrapContent.Restart();
	}

	private void onInitializeScrollItem (GameObject go, int wrapIndex, int realIndex)
	{
		if (go == null) return;
		// Indices outside the sort list leave the slot as it is.
		if (realIndex < 0 || realIndex >= collectionSort.Count) return;
		
		UnitBaseController unit = go.GetComponent<BookBaseController>().unit.GetComponent<UnitBaseController>();
		
		int sort = collectionSort[realIndex];
		CollectionDetailModel model;
		if (modelMap.TryGetValue(sort ,out model)) {
			go.GetComponent<UIButtonColorCurve>().enabled = true;
			go.GetComponent<BookBaseController>().model = model;
			go.GetComponent<BookBaseController>().unit.SetActive(true);
			unit.CollectionModel = model.unitDetail;
			unit.isBurst = (model.isEvolution == 1) ? true : false;
            // The unit's own collider is turned off, so the click reaches the book slot that
            // carries the OnUnitClicked registration.
            unit.GetComponent<Collider>().enabled = false;
			unit.Init();
			RegistUIButton(go, "OnUnitClicked");
		}
		else {
			// Uncollected slots lose their colour effect, model, unit display and click
			// registration, so a recycled slot drops what it showed for its previous index.
			go.GetComponent<UIButtonColorCurve>().enabled = false;
			go.GetComponent<BookBaseController>().model = null;
			go.GetComponent<BookBaseController>().unit.SetActive(false);
			UnregistUIButton(go);
		}
	}

    void BlockUserClickAfterFirstClick()
    {
        // When the mask is already LAYER_NONE, a click has already been handled and nothing
        // changes.
        if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
        if (NGUICamera != null) {
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
    }
}
