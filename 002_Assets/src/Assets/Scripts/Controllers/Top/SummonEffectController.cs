/*
 * Plays the summon reveal sequence and then leaves for the next page. OnEnable reads the
 * selected-summon and result models and chooses the point or the jewel root animation by summon
 * type. That animation adds one item every 6 frames, one per result unit. The public OnFinish
 * methods move the sequence on: an optional premium (Kakuhen) animation, then one unit reveal per
 * result with star effects by rarity, and finally StopSummonEffect, which picks the destination
 * page. The skip button sets IsEffectStop and jumps straight to StopSummonEffect. Both counters
 * start at the result count and count down, so the next index is always the result count minus the
 * counter.
 */
using UnityEngine;
using System.Collections.Generic;

public class SummonEffectController : UIControllerBase 
{
		public GameObject SummonEffectObject;
	public GameObject JewelRootAnimation;
	public GameObject PointRootAnimation;
	public GameObject KakuhenAnimation;
	public GameObject FlashLastAnimation;
	public GameObject ReraSterUnitAnimationBase;

	/// <summary>
	/// Unit reveals still to show. For example, with 10 results and a counter of 10 the next reveal
	/// uses index 0, and with a counter of 4 it uses index 6.
	/// </summary>
	private int UnitItemCount;
	/// <summary>
	/// The latest unit reveal instance; it is destroyed before the next reveal and again in Init.
	/// </summary>
	private GameObject UnitnimationTemp;

	public GameObject JewelAnimationBase;
	public GameObject PointAnimationBase;
	/// <summary>
	/// Indexed by result position, so each list needs at least as many entries as there are result
	/// units.
	/// </summary>
	public List<Vector3> JewelPositionList;
	public List<Vector3> PointPositionList;
	private List<GameObject> SummonItemObjectList;
	/// <summary>
	/// Root-animation items still to add; AddJewelAnimation and AddPointAnimation count it down.
	/// </summary>
	private int SummonItemCount;
	/// <summary>
	/// Set by the skip button so that a later OnFinishUnitAnimation does nothing. Init and each
	/// unit reveal reset it to false.
	/// </summary>
	private bool IsEffectStop;
	private SummonSelectedModel SummonSelected;
        /// <summary>
	/// Results召喚讲得到的数据
	/// </summary>
	private SummonResultModel SummonResult;
	public GameObject Button;


		void Awake ()
		{
				// When an error message is pending, the component returns at once to the summon
				// top page, so no button is registered and the item list is not created here.
				OnErrorModel OnErrorModelTmp = Singleton<DataBase>.Instance.GetModel<OnErrorModel>();
				if (OnErrorModelTmp != null && OnErrorModelTmp.willShowMessage == true)
				{
						Singleton<PageSwitchManager>.Instance.SwitchPage
								("summon_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new SummonTopPagePretask());
						return;
				}
				if (Button != null) 
				{
					RegistUIButton(Button, "OnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
				}
				SummonItemObjectList = new List<GameObject> ();
		}


		void OnEnable ()
		{
				// Init runs first, so items and the reveal instance from an earlier run are
				// removed before new models are read.
				Init ();
						SummonSelected = Singleton<DataBase>.Instance.GetModel<SummonSelectedModel> ();
						SummonResult = Singleton<DataBase>.Instance.GetModel<SummonResultModel> ();
						Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
						// Without a result model nothing plays, and only the reset done by Init
						// remains.
						if (SummonResult == null) {
								return;
						}
						// On the first normal summon in the tutorial, the skip button is hidden.
						if(TutorialManager.IsFirstNormalSummon()){
							Button.SetActive(false);
						}
						SummonItemCount = SummonResult.summonResultUnitList.Length;
						UnitItemCount = SummonResult.summonResultUnitList.Length;
						// Normal summons use the point animation and rare summons use the jewel
						// animation; any other type plays no root animation.
						switch (SummonSelected.type) {
						case SummonTopPageController.SummonType.Normal:
						case SummonTopPageController.SummonType.NormalX10:
								ShowPointRootAnimation ();
								break;
						case SummonTopPageController.SummonType.Rare:
						case SummonTopPageController.SummonType.RareX10:
								ShowJewelRootAnimation ();
								break;	
						}
				
				SetAtlasTexture (false);
				SetLabelText (false);
		}

		public void Init ()
		{
				IsEffectStop = false;
				JewelRootAnimation.SetActive (false);
				PointRootAnimation.SetActive (false);
				KakuhenAnimation.SetActive (false);
				FlashLastAnimation.SetActive (false);
				ClearSummonItemObject ();
				Destroy (UnitnimationTemp);
		}


		public void ShowJewelRootAnimation ()
		{
				JewelRootAnimation.SetActive (true);
				AddJewelAnimation ();
		}

		public void AddJewelAnimation ()
		{
				// Items are named by two-digit index, for example Jewel_03; the point variant uses
				// the same prefix.
				GameObject SummonItemObject = GameObjectUtility.AddChild ("Jewel_" + SummonItemObjectList.Count.ToString ("00"), JewelRootAnimation, JewelAnimationBase);
				// With 10 results and 10 still to add, the position is 0; after three items, 7
				// remain and the position is 3.
				int Position = SummonResult.summonResultUnitList.Length - SummonItemCount;
				SummonItemObject.transform.position = JewelPositionList [Position];
				SummonItemObject.SetActive (true);
				SummonItemObjectList.Add (SummonItemObject);
				SummonItemCount = SummonItemCount - 1;
				// Schedules itself again until the counter reaches zero. With 10 results, the
				// tenth item appears 54 frames after the first, since there are 9 gaps of 6
				// frames.
				if (SummonItemCount > 0)
						Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute (6, AddJewelAnimation);

		}

		public void ShowPointRootAnimation ()
		{
				PointRootAnimation.SetActive (true);
				AddPointAnimation ();
		}

		public void AddPointAnimation ()
		{
				GameObject SummonItemObject = GameObjectUtility.AddChild ("Jewel_" + SummonItemObjectList.Count.ToString ("00"), PointRootAnimation, PointAnimationBase);
				int Position = SummonResult.summonResultUnitList.Length - SummonItemCount;
				SummonItemObject.transform.position = PointPositionList [Position];
				SummonItemObject.SetActive (true);
				SummonItemObjectList.Add (SummonItemObject);
				SummonItemCount = SummonItemCount - 1;
				if (SummonItemCount > 0)
						Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute (6, AddPointAnimation);

		}


		public void ClearSummonItemObject ()
		{
				if (this.SummonItemObjectList != null) {
						foreach (GameObject summonItemObject in this.SummonItemObjectList) {
								Destroy (summonItemObject);
						}
				}
				// Replaces the list after destroying its contents, so later indexing and counting
				// start from an empty list.
				this.SummonItemObjectList = new List<GameObject> ();
		}


		public void ShowReraSterUnitAnimation ()
		{
				IsEffectStop = false;
				// Each reveal clones a fresh copy of the template under SummonEffectObject.
				GameObject UnitAnimation = GameObjectUtility.AddChild ("UnitAnimation", SummonEffectObject, ReraSterUnitAnimationBase);
				// The cloned template must contain the child at smn_unit_point/UnitBox, which
				// holds the character model.
				GameObject UnitBox = UnitAnimation.transform.FindChild ("smn_unit_point/UnitBox").gameObject;
				int nPosition = SummonResult.summonResultUnitList.Length - UnitItemCount;
				// Loads the character model for this result from the lightcharacter bundle list,
				// using the unit's assetName.
				AssetbundleModel model = AssetbundleListModel.GetAssetbundleModel ("lightcharacter", SummonResult.summonResultUnitList [nPosition].assetName);
				GameObject CharacterObject = Instantiate (model.Assetbundle.mainAsset) as GameObject;
				CharacterObject.transform.parent = UnitBox.transform;
				GameObjectUtility.Reset (CharacterObject);
				UIControllerUtility.SimplifyUnitObject(CharacterObject);
			
				GameObject ef_rarestar_1 = UnitAnimation.transform.FindChild ("ef_rarestar_1").gameObject;
				GameObject ef_rarestar_2 = UnitAnimation.transform.FindChild ("ef_rarestar_2").gameObject;
				GameObject ef_rarestar_3 = UnitAnimation.transform.FindChild ("ef_rarestar_3").gameObject;
				GameObject ef_rarestar_4 = UnitAnimation.transform.FindChild ("ef_rarestar_4").gameObject;
				GameObject ef_rarestar_5 = UnitAnimation.transform.FindChild ("ef_rarestar_5").gameObject;
				
				// A rarity from 1 to 5 turns on that many star effects, counting from the first;
				// any other value turns none on.
				switch (SummonResult.summonResultUnitList [nPosition].rarity) {
				case 1:
						ef_rarestar_1.SetActive (true);
						break;
				case 2:
						ef_rarestar_1.SetActive (true);
						ef_rarestar_2.SetActive (true);
						break;
				case 3:
						ef_rarestar_1.SetActive (true);
						ef_rarestar_2.SetActive (true);
						ef_rarestar_3.SetActive (true);
						break;
				case 4:
						ef_rarestar_1.SetActive (true);
						ef_rarestar_2.SetActive (true);
						ef_rarestar_3.SetActive (true);
						ef_rarestar_4.SetActive (true);
						break;
				case 5:
						ef_rarestar_1.SetActive (true);
						ef_rarestar_2.SetActive (true);
						ef_rarestar_3.SetActive (true);
						ef_rarestar_4.SetActive (true);
						ef_rarestar_5.SetActive (true);
						break;
				}
				UnitAnimation.SetActive (true);
				// Kept so that the next reveal or Init can destroy it.
				UnitnimationTemp = UnitAnimation;
				// Counted down only after the reveal is set up, so nPosition above refers to the
				// unit now being shown.
				UnitItemCount = UnitItemCount - 1;
		}


		public void ShowKakuhenAnimation ()
		{
				KakuhenAnimation.SetActive (true);
		}

		public void ShowFlashLastAnimation ()
		{
				FlashLastAnimation.SetActive (true);
		}

		public void OnFinishRootAnimation ()
		{
				// With premiumEffect the Kakuhen animation plays first, and its finish handler
				// starts the first unit reveal.
				if (SummonResult.premiumEffect) {
						ShowKakuhenAnimation ();
				} else {
						ShowReraSterUnitAnimation ();
				}
		}

		public void OnFinishKakuhenAnimation ()
		{
				ShowReraSterUnitAnimation ();
				// The Kakuhen object is hidden one frame later, after the first reveal has been
				// created.
				Singleton<CoroutineUtility>.Instance.WaitOneFrame (() => {
						KakuhenAnimation.SetActive (false);
				});

		}

		public void OnFinishUnitAnimation ()
		{

				// After a skip, late finish callbacks from the reveal are ignored.
				if (IsEffectStop == true) {
						return;
				}

				// With 10 results, reveals run while the counter drops from 10 to 0. After the
				// tenth reveal finishes, the counter is 0 and StopSummonEffect runs one frame
				// later.
				if (UnitItemCount > 0) {
						if (UnitnimationTemp != null) {
								Destroy (UnitnimationTemp);
						}
						ShowReraSterUnitAnimation ();
				} else {
						Singleton<CoroutineUtility>.Instance.WaitOneFrame (() => {
								
								StopSummonEffect ();
						});

				}

		}

		/// <summary>
		/// Both the hide and the stop are deferred by one frame.
		/// </summary>
		public void OnFinishFlashLastAnimation ()
		{
				Singleton<CoroutineUtility>.Instance.WaitOneFrame (() => {
						FlashLastAnimation.SetActive (false);
				});
				Singleton<CoroutineUtility>.Instance.WaitOneFrame (() => {
				StopSummonEffect ();});
		}

		public void OnButtonClicked ()
		{
				// The flag is set before stopping, so a unit-finish callback arriving afterwards
				// returns early.
				IsEffectStop = true;
				Button.SetActive (false);
				StopSummonEffect ();
		}

		public void StopSummonEffect ()
		{
				// For a single-unit result, a UnitSelectedModel is built from that one unit and
				// stored, so the pages below can read it.
				if (SummonResult.summonResultUnitList.Length == 1) {
						UnitSelectedModel data = ScriptableObject.CreateInstance<UnitSelectedModel> ();
						data.unitMstModel = SummonResult.summonResultUnitList [0];

						UnitSimpleModel model = ScriptableObject.CreateInstance<UnitSimpleModel>();//フィールドにはありませんAPI取得を必要としません
						model.unitMst = SummonResult.summonResultUnitList [0];
						//APIを取得するときは、要らない
						data.unitModel = model;
						Singleton<DataBase>.Instance.SetModel<UnitSelectedModel> (data);
				} 
				// This local re-reads the selected-summon model from DataBase and hides the field
				// of the same name.
				SummonSelectedModel SummonSelected = Singleton<DataBase>.Instance.GetModel<SummonSelectedModel>();
		UnitSelectedModel UnitSelected = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
		UnitDetailPageParamModel unitDetailPageParamModel = Singleton<DataBase>.Instance.GetModel<UnitDetailPageParamModel>();
		// The implicit bool test on a Unity object treats a missing or destroyed model as absent,
		// and a new one is created.
		if (!unitDetailPageParamModel)
		{
			unitDetailPageParamModel = ScriptableObject.CreateInstance<UnitDetailPageParamModel>();
		}
		// Tells the unit detail page to return to the summon top page.
		unitDetailPageParamModel.returnTo = PageName.SummonTopPage;
		Singleton<DataBase>.Instance.SetModel<UnitDetailPageParamModel>(unitDetailPageParamModel);

		
		switch (SummonSelected.type)
		{
		case SummonTopPageController.SummonType.Rare:
		case SummonTopPageController.SummonType.Normal:
			// Single summons go back to the summon top page when the unit's isPresent is true;
			// otherwise, including when there is no selection, they open the unit detail page.
			if(UnitSelected!=null && UnitSelected.unitMstModel.isPresent == true)
			{
				Singleton<PageSwitchManager>.Instance.SwitchPage(
				"summon_top_page",
				PageSwitchManager.Effect.Loading,
				PageSwitchManager.LoadType.Clean,
						new SummonTopPagePretask());
			}
			else
			{
				Singleton<PageSwitchManager>.Instance.SwitchPage(
				"unit_detail_page",
				PageSwitchManager.Effect.Loading,
				PageSwitchManager.LoadType.Clean,
						new UnitDetailPretask(true));
			}
			return;
		// Ten-unit summons always open the unit top page.
		case SummonTopPageController.SummonType.RareX10:
		case SummonTopPageController.SummonType.NormalX10:
			Singleton<PageSwitchManager>.Instance.SwitchPage(
				"unit_top_page",
				PageSwitchManager.Effect.Loading,
				PageSwitchManager.LoadType.Clean,
						new UnitTopPretask(true));
			return;

		// Any other type makes the same isPresent choice, but without the null check on
		// UnitSelected.
		default:
			if (UnitSelected.unitMstModel.isPresent == true)
			{
				
				Singleton<PageSwitchManager>.Instance.SwitchPage(
				"summon_top_page",
				PageSwitchManager.Effect.Loading,
				PageSwitchManager.LoadType.Clean,
						new SummonTopPagePretask());
			}
			else
			{
				Singleton<PageSwitchManager>.Instance.SwitchPage(
				"unit_detail_page",
				PageSwitchManager.Effect.Loading,
				PageSwitchManager.LoadType.Clean,
						new UnitDetailPretask(true));//数据已经读取到，不需要再刷新。
			}

			return;
		}
		}

}
