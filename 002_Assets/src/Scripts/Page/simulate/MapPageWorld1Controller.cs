/*
 * Registers the assigned area objects as buttons sharing one click handler. A click stores the
 * clicked world with field 1 in the shared battle selection model, then opens the area page.
 */
using UnityEngine;

public class MapPageWorld1Controller : UIControllerBase
{
	public GameObject	Area1							= null;
	public GameObject	Area2							= null;
	public GameObject	Area3							= null;
	public GameObject	Area4							= null;
	public GameObject	Area5							= null;
	public GameObject	Area6							= null;

	/// <summary>
	/// Unassigned areas are skipped, so fewer than six buttons may exist.
	/// </summary>
	void Awake()
	{
		if(Area1!=null)
		{
			RegistUIButton(Area1, "OnAreaClicked");
		}

		if(Area2!=null)
		{
			RegistUIButton(Area2, "OnAreaClicked");
		}

		if(Area3!=null)
		{
			RegistUIButton(Area3, "OnAreaClicked");
		}

		if(Area4!=null)
		{
			RegistUIButton(Area4, "OnAreaClicked");
		}

		if(Area5!=null)
		{
			RegistUIButton(Area5, "OnAreaClicked");
		}

		if(Area6!=null)
		{
			RegistUIButton(Area6, "OnAreaClicked");
		}
	}
	
	void OnEnable()
	{
		// 画像差し替え
		SetAtlasTexture(false);
		
		// テキスト張替え
		SetLabelText(false);
	}

	public void OnAreaClicked(GameObject sender)
	{
		// 名前からワールドID取得
		int worldId = int.Parse(sender.name);
		
		// エリア1
		int fieldId = 1;
		
		BattleSelectedModel model = BattleSelectedModel.Get();
		
		model.fieldId = fieldId;
		model.worldId = worldId;
		
		// 遷移
		string url = "area_page";
		Singleton<PageSwitchManager>.Instance.SwitchPage(url, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(fieldId,worldId,false));
	
	}


}
