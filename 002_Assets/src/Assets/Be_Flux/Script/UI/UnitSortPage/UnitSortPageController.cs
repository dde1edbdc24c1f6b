/*
 * Drives a sort-option popup. On enable it routes UI input to the popup layer, picks date-option
 * labels from a stored indicator model, and one frame later recenters two scrolling grids on
 * choices saved in PlayerPrefs. The back and search handlers each block input, play the closing
 * animation, pop the page history and switch back once the animation's length has elapsed. Search
 * also reads the centered grid items, saves them under the same keys the restore step reads, and
 * broadcasts them upward. Grid children carry their index in their name after the first six
 * characters.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ユニットソートページのコントローラー.
/// </summary>
public class UnitSortPageController : UIControllerBase
{
	/// <summary>
	/// The two keys hold grid indices: they are written by the search handler and read by the
	/// restore coroutine.
	/// </summary>
	private const string searchKeySortType  = "unit_sort_page.sortType";
	private const string searchKeyBattleType = "unit_sort_page.battleType";

	public GameObject Page;
	public Camera NGUICamera;
	
	public GameObject SortGroup;
	public GameObject BackButton;
	public GameObject SearchButton;
	
	public string animation_on_name;
	public string animation_off_name;
	
	public UIGrid UIGridBattleType;
	public UIGrid UIGridSortType;
	
	public UILabel newestDateLabel;
	public UILabel oldestDateLabel;
	
	private void Awake()
	{
		if (BackButton != null)
		{
			RegistUIButton(BackButton, "OnBackButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
		}
		
		if (SearchButton != null)
		{
			RegistUIButton(SearchButton, "OnSearchButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
		}
	}
	
	// Use this for initialization
	private void Start ()
	{
	
	}
	
	// 有効になった時.
	private void OnEnable()
	{
		SetAtlasTexture(false);
		SetLabelText(false);
		RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnBackButtonClicked);

		if(NGUICamera != null)
		{
			// Only objects on the popup layer receive NGUI events while the page is open. Both
			// handlers later switch the mask to the empty layer to block taps during the closing
			// animation.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		}
		
		/// 一般フッターメニュー.
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		
		/// 並び順が登録順であるか.
		UnitSortIndicatorModel unitSortIndicatorModel = Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel>();

		if (unitSortIndicatorModel != null)
		{
			// When true, the labels read newest/oldest at full scale. Otherwise login-based labels
			// are shrunk to 0.8 scale, and search sends the friend sort message instead. A null
			// model leaves the labels unchanged.
			if (unitSortIndicatorModel.unitSortIndicator == true)
			{
				this.newestDateLabel.text = Daldatra.Localization.getText("sort_from_new");
				this.oldestDateLabel.text = Daldatra.Localization.getText("sort_from_old");
				
				this.newestDateLabel.transform.parent.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
				this.oldestDateLabel.transform.parent.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			else
			{
				this.newestDateLabel.text = Daldatra.Localization.getText("sort_from_recent_login");
				this.oldestDateLabel.text = Daldatra.Localization.getText("sort_from_later_login");

				this.newestDateLabel.transform.parent.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
				this.oldestDateLabel.transform.parent.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			}
		}
		
		StartCoroutine(PositionFixForLatestSelectedItem());
	}
	
	/// 最後に表示していた並び順文字列を表示
	private IEnumerator PositionFixForLatestSelectedItem()
	{
		/// ソートテーブルの重なりだけは、1フレーム表示後に修正する.
		yield return null;
		
		if(PlayerPrefs.HasKey(searchKeySortType))
		{
			int regeditIdx = PlayerPrefs.GetInt(searchKeySortType);
			// A negative saved index skips recentering that grid.
			if(regeditIdx >= 0)
			{
				foreach(Transform t in this.UIGridSortType.transform)
				{
					// Substring(6) strips the name prefix, so a child named with that prefix
					// followed by "3" has index 3. A remainder that is not numeric makes int.Parse
					// throw, which ends the coroutine before the battle grid is restored.
					int goIdx = int.Parse(t.gameObject.name.Substring(6));
					if (regeditIdx == goIdx)
					{
						this.UIGridSortType.GetComponent<CustomUICenterOnChild>().Recenter(t);
					}
			    }
			}
		}

		if(PlayerPrefs.HasKey(searchKeyBattleType))
		{
			int regeditIdx = PlayerPrefs.GetInt(searchKeyBattleType);
			if(regeditIdx >= 0)
			{
				foreach(Transform t in this.UIGridBattleType.transform)
				{
					int goIdx = int.Parse(t.gameObject.name.Substring(6));
					if (regeditIdx == goIdx)
					{
						this.UIGridBattleType.GetComponent<CustomUICenterOnChild>().Recenter(t);
					}
			    }
			}
		}		
	}
	
	// 無効になった時.
	private void OnDisable()
	{
	
	}
	
	public void OnBackButtonClicked()
	{
		if(NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		
		// Only the state named animation_off_name is acted on. If no such state exists, nothing
		// plays, and the input mask stays at the empty layer.
		foreach(AnimationState anim in SortGroup.animation)
		{
			if(anim.name != animation_off_name) continue;

			SortGroup.animation.Play(animation_off_name);
			
			
			if(Singleton<CoroutineUtility>.Instance != null)
			{
				// An empty name skips the page switch. The second PopHistory call runs in the
				// switch's completion callback.
				string lastPageName = PageRoot.PopHistory(false);
				if(!string.IsNullOrEmpty(lastPageName))
				{
					// アニメーション終了後にページを切り替える.
					Singleton<CoroutineUtility>.Instance.WaitAndExecute(anim.length, () =>
					{
						// Runs anim.length seconds after the closing animation starts, so the page
						// changes once the animation has finished.
						Singleton<PageSwitchManager>.Instance.SwitchPage(lastPageName, PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal, null, () =>
						{
							PageRoot.PopHistory(false);
						});
						
						// Posted right after the switch is requested, not when the switch
						// completes.
						Singleton<EventNoticeCenter>.Instance.PostEvent("EventNoticeNativeEscapeCallbackFromUnitSortPage", this, null);
					});
				}
		 	}		
			
			break;
		}
	}
	
	public void OnSearchButtonClicked()
	{
		if(NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		
		foreach(AnimationState anim in SortGroup.animation)
		{
			if(anim.name != animation_off_name) continue;

			SortGroup.animation.Play(animation_off_name);
			
			
			if(Singleton<CoroutineUtility>.Instance != null)
			{
				string lastPageName = PageRoot.PopHistory(false);
				if(!string.IsNullOrEmpty(lastPageName))
				{
					// アニメーション終了後にページを切り替える.
					Singleton<CoroutineUtility>.Instance.WaitAndExecute(anim.length, () =>
					{
						Singleton<PageSwitchManager>.Instance.SwitchPage(lastPageName, PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal, null, () =>
						{
							PageRoot.PopHistory(false);
						});

						// Passing true reads the battle grid and false reads the sort grid, so
						// sortType comes from the sort grid.
						int battleType = getSelectedBattleType(true);
						int sortType =getSelectedBattleType(false);
							
						// PlayerPrefsに保存.
						PlayerPrefs.SetInt(searchKeySortType, sortType);
						PlayerPrefs.SetInt(searchKeyBattleType, battleType);
						PlayerPrefs.Save();
							
						// Receivers get battle type at index 0 and sort type at index 1.
						int[] value = {battleType, sortType};

						/// 並び順が登録順であるか.
						UnitSortIndicatorModel unitSortIndicatorModel = Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel>();
						
						if (unitSortIndicatorModel != null && unitSortIndicatorModel.unitSortIndicator == true)
						{
							// DontRequireReceiver avoids an error when nothing under the parent
							// handles the message.
							Page.transform.parent.BroadcastMessage("ExecuteSortMessage", value, SendMessageOptions.DontRequireReceiver);
						}
						else
						{
							Page.transform.parent.BroadcastMessage("ExecuteFriendSortMessage", value, SendMessageOptions.DontRequireReceiver);
						}
							
					});
				}
		 	}		
			
			break;
		}	
	}
	
	/// 指定してUIGridに、現在表示されているタイトル名を取得.
	private int getSelectedBattleType(bool battleType)
	{
		int registeredValue = int.MinValue;
		
		// Expects each grid's centerer to have a centered object, and reads its index from the
		// name after the six-character prefix.
		string objectName = (battleType == true) ? this.UIGridBattleType.GetComponent<CustomUICenterOnChild>().centeredObject.gameObject.name.Substring(6)
												 : this.UIGridSortType.GetComponent<CustomUICenterOnChild>().centeredObject.gameObject.name.Substring(6);
		bool success = int.TryParse(objectName, out registeredValue);
		
		// On failure TryParse sets registeredValue to 0, so the warning logs 0 and 0 is returned.
		// A name ending in "2" returns 2.
		if(success == false)
		{
			Debug.LogWarning("getSelectedBattleType : " + registeredValue + " unvalid game object name");
			registeredValue = 0;
		}
		
		return registeredValue;
	}
}
