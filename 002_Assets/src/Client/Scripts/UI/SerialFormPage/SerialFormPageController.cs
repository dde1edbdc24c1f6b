/*
 * Shows a popup list of serial events, and on Back or Search plays a closing animation and returns
 * to the previous page. OnEnable limits input to the popup layer and, on the first enable only,
 * builds one grid cell per SerialEventDataModel by cloning a template child. Both buttons block
 * input and pop the page history, then wait for the clip's length before switching pages and
 * popping once more. Search then broadcasts the index of the centered cell, which getSelectedIndex
 * parses back from the cell's name.
 */
using UnityEngine;

public class SerialFormPageController : UIControllerBase {

	public GameObject Page;
	public Camera NGUICamera;

	public GameObject SortGroup;
	public GameObject BackButton;
	public GameObject SearchButton;

	public string animation_on_name;
	public string animation_off_name;

	public UIGrid UIGridSerialEvent;

	void Awake()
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

	void Start () {
	
	}

	void OnEnable()
	{
		SetAtlasTexture(false);
		SetLabelText(false);

		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_2DPOPUP);
		}

		SerialEventDataModel[] ser_evets = Singleton<DataBase>.Instance.GetModel<SerialEventDataModel[]>();

		GameObject Cell_prefaps = UIGridSerialEvent.transform.FindChild("DragPanelContentsBase").gameObject;

		// A child count of 1 means only the template exists, so cells are built once; later
		// enables reuse the clones and only recenter.
		if (UIGridSerialEvent.transform.childCount == 1)
		{
			for (int i = 0, cnt = ser_evets.Length; i < cnt; ++i)
			{
				GameObject Item = Instantiate(Cell_prefaps) as GameObject;
				if (Item != null)
				{
					Item.SetActive(false);

					// The prefix changes from a to b at 10, so plain string order of the names
					// matches index order: a9 sorts before b10, whereas 9 would sort after 10.
					if (i < 10)
					{
						Item.name = "a"+i.ToString();
					}
					else
					{
						Item.name = "b"+i.ToString();
					}
						
					Item.transform.parent = UIGridSerialEvent.transform;
					GameObjectUtility.Reset(Item);

					Item.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = string.Format("{0}", ser_evets[i].eventName);

					Item.SetActive(true);
				}
			}
			Cell_prefaps.SetActive(false);
		}

		UIGridSerialEvent.GetComponent<UICenterOnChild>().Recenter();
	}

	void OnDisable()
	{

	}

	public void OnBackButtonClicked()
	{
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
		}

		// If SortGroup's Animation has no state named animation_off_name, nothing happens beyond
		// the input block.
		foreach (AnimationState animState in SortGroup.animation)
		{
			if(animState.name == animation_off_name)
			{
				SortGroup.animation.Play(animation_off_name);
				if(Singleton<CoroutineUtility>.Instance != null)
				{
					// The pop returns the previous page name. The switch is delayed by the clip's
					// length so the close animation can finish first.
					string pre_page = PageRoot.PopHistory(false);

					if (string.IsNullOrEmpty(pre_page) == false)
					{
						Singleton<CoroutineUtility>.Instance.WaitAndExecute(animState.length,
                            delegate {
								Singleton<PageSwitchManager>.Instance.SwitchPage(pre_page,
                                    PageSwitchManager.Effect.Loading,
                                    PageSwitchManager.LoadType.Normal,
                                    null,
                                    null);
								
                                // 뒤로가기   뒤로간 페이지의 히스토리에 SortMessage를 넣지 않기 위해 한번 더 POP
								PageRoot.PopHistory(false);
                                Page.transform.parent.BroadcastMessage("ExecuteBackMessage", null, SendMessageOptions.DontRequireReceiver);
							}
						);
					}
				}

				break;
			}
		}
	}

	public void OnSearchButtonClicked()
	{
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_NONE);
		}

		foreach (AnimationState animState in SortGroup.animation)
		{
			if(animState.name == animation_off_name)
			{
				SortGroup.animation.Play(animation_off_name);
				if(Singleton<CoroutineUtility>.Instance != null)
				{
					string pre_page = PageRoot.PopHistory(false);

					if (string.IsNullOrEmpty(pre_page) == false)
					{
						Singleton<CoroutineUtility>.Instance.WaitAndExecute(animState.length,
                            delegate {
                                Debug.Log("OnSearchButtonClicke : " + pre_page);

								Singleton<PageSwitchManager>.Instance.SwitchPage(pre_page,
                                    PageSwitchManager.Effect.Loading,
                                    PageSwitchManager.LoadType.Normal,
                                    null,
                                    null);
								
                                // 뒤로가기   뒤로간 페이지의 히스토리에 SortMessage를 넣지 않기 위해 한번 더 POP
                                PageRoot.PopHistory(false);

		    // The index is read when the delayed callback runs, after the page switch, from
		    // whichever cell is centered at that moment.
		    int selectedConutIndentityIndex = getSelectedIndex();

                                // 검색하기
								int[] _a = new int[]{selectedConutIndentityIndex};
								Page.transform.parent.BroadcastMessage("ExecuteSortMessage", _a, SendMessageOptions.DontRequireReceiver);
							}
						);
					}
				}

				break;
			}
		}
	}

	/// <summary>
	/// Drops the one-letter prefix of the centered cell's name and parses the rest, so b12 gives
	/// 12. A name that doesn't parse logs a warning and yields 0.
	/// </summary>
	int getSelectedIndex()
	{
		int result;

		string gameObjName = UIGridSerialEvent.GetComponent<UICenterOnChild>().centeredObject.gameObject.name.Substring(1);

		bool temp = int.TryParse(gameObjName, out result);

		if( !temp )
		{
			Debug.LogWarning("getSelectedBattleType : " + result + " unvalid game object name");
			result = 0;
		}

		return result;
	}
}
