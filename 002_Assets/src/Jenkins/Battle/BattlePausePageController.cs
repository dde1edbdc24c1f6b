/*
 * Runs the battle pause popup. Opening it mutes input to the battle UI camera by setting its event
 * mask to the empty layer, and binds the native Escape key to the back action. Back restores the
 * 2D GUI layer, resumes time, hides the pause page, switches to the battle page and hands Escape
 * back to BattleUI. Retire, when the tutorial allows it, hides the pause page and loads the retire
 * page.
 */
using UnityEngine;

public class BattlePausePageController : UIControllerBase 
{
    public Camera NGUICamera;
	/// <summary>
	/// Pose・戻るボタン.
	/// </summary>
	public GameObject BackButton; 
	/// <summary>
	/// Pose・．．リタイアボタン.
	/// </summary>
	public GameObject RetireButton;
	void Awake()
	{

		if(BackButton != null)
			RegistUIButtonWithoutDelay(BackButton, "OnBackButtonClicked", UIButtonMessage.Trigger.OnClick);
		if(RetireButton != null)
		{
			RegistUIButtonWithoutDelay(RetireButton, "OnRetireButtonClicked", UIButtonMessage.Trigger.OnClick);
			
			
			// The sprite is only greyed out and the click handler stays registered, so
			// OnRetireButtonClicked repeats this check before acting.
			if(TutorialManager.CanRetireBattle() == false)
			{
				RetireButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
		}


	}


	void OnEnable()
	{
		Debug.Log("Set Back Button Game");
		RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape,OnBackButtonClicked);
		SetAtlasTexture(false);
		SetLabelText(false);

		//Set Back Button Game
		GameObject.FindGameObjectWithTag("BattleUICamera").GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape,OnBackButtonClicked);
	}
	
	void OnDisable()
	{

	}
	
	public void ShowPopUpPanel()
	{
		OnEnable();
	}
	
	public void UnShowPopUpPanel()
	{
		OnDisable();
	}

	public void OnBackButtonClicked()
	{
		Debug.Log("Back Button Game");
		GameObject.FindGameObjectWithTag("BattleUICamera").GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DGUI;
		Singleton<TimeManager>.Instance.Resume();
		Singleton<PageLoader>.Instance.SetPageActive("battle_scene_pages/battle_pause_page", false);
		Singleton<PageSwitchManager>.Instance.SwitchPage("battle_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal);
		var battleUI = Object.FindObjectOfType<BattleUI>();
		if(battleUI)
		{
			battleUI.RegisterNativeBack();
		}
	}

	public void OnRetireButtonClicked()
	{
		Debug.Log("Retire Button Game");

		if(TutorialManager.CanRetireBattle() == false)
		{
			return;
		}
		Singleton<PageLoader>.Instance.SetPageActive("battle_scene_pages/battle_pause_page", false);
		Singleton<PageSwitchManager>.Instance.SwitchPage("battle_scene_pages/battle_retire_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
	}
}
