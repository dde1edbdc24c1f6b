/*
 * Runs the screen shown after an enhancement. Awake binds each assigned button to a click handler
 * by method name. Every handler leaves the page through PageSwitchManager with a loading effect
 * and a clean load. The Home button goes to the home page; the other two buttons go to the
 * enhancement top page.
 */
using UnityEngine;

public class EnhancementResultPageController : UIControllerBase
{
	public GameObject HomeButton;
	public GameObject EnhanceTopButton;
	public GameObject SameUnitButton;
	
	// Use this for initialization
	void Awake()
	{
		if( HomeButton != null ) 
		{
			RegistUIButton( HomeButton , "OnHomeButtonClicked" , UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (EnhanceTopButton != null)
		{
			RegistUIButton(EnhanceTopButton, "OnEnhanceTopButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (SameUnitButton != null)
		{
			RegistUIButton(SameUnitButton, "OnSameUnitButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
	}
	
	
	void OnEnable()
	{
		SetAtlasTexture(false);
		SetLabelText(false);
	}
	
	public void OnEnhanceTopButtonClicked()
	{
		PageSwitchManager.Instance.SwitchPage("enhancement_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean);
	}
	
	public void OnHomeButtonClicked()
	{
		// Only the home route passes a pretask, a HomePagePretask built with true, to the page
		// switch.
		PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new HomePagePretask (true));
	}
	
	public void OnSameUnitButtonClicked()
	{
		PageSwitchManager.Instance.SwitchPage("enhancement_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean);
	}

}
