/*
 * Footer navigation bar. Awake registers each assigned button with RegistUIButton, naming a click
 * handler of this class as a string. Each handler asks PageSwitchManager to switch to a named page
 * and passes it a page-specific pretask object. The menu-switch button is different: it plays an
 * open or close animation and rotates an arrow sprite, and it tracks which state is showing in
 * _menu_on. During Awake the gacha button's badge sprite is also shown or hidden from the user's
 * onEvent flag.
 */
using UnityEngine;
using Daldatra;

public class FooterMenuController : UIControllerBase
{
	public GameObject MenuSwitchButton;
	public GameObject EnhanceBtn;
	public GameObject FriendBtn;
	public GameObject GachaBtn;
	public GameObject MenuBtn;
	public GameObject ShopBtn;
	public GameObject UnitBtn;
	public GameObject HomeBtn;

	private void Awake()
	{
		// Every button field is optional, and an unassigned one is skipped, so a footer prefab can
		// carry any subset of these buttons.
		if (MenuSwitchButton != null)
		{
			// The handler name is passed as a string and must match one of the methods declared
			// below exactly.
			RegistUIButton (MenuSwitchButton, "OnMenuSwitchButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (EnhanceBtn != null)
		{
			RegistUIButton (EnhanceBtn, "OnEnhanceBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (FriendBtn != null)
		{
			RegistUIButton (FriendBtn, "OnFriendBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (GachaBtn != null)
		{
			RegistUIButton (GachaBtn, "OnGachaBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);

            // Transform.Find with a plain name searches only the direct children of the gacha
            // button.
            Transform child = GachaBtn.transform.Find("Sprite_badge");
            if (child != null && child.gameObject != null)
            {
                // onEvent is read only here in Awake, so the badge does not follow later changes
                // to the flag while this footer exists.
                bool onEvent = Singleton<DataBase>.Instance.GetModel<UserDataModel>().onEvent;
                child.gameObject.GetComponent<UISprite>().enabled = onEvent;
            }
		}
		if (MenuBtn != null)
		{
			RegistUIButton (MenuBtn, "OnMenuBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (ShopBtn != null)
		{
			RegistUIButton (ShopBtn, "OnShopBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (UnitBtn != null)
		{
			RegistUIButton (UnitBtn, "OnUnitBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (HomeBtn != null)
		{
			RegistUIButton (HomeBtn, "OnHomeBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
	}

	private void OnEnhanceBtnClicked ()
	{
		// Every handler uses LoadType.Clean, and all except the menu page use the Loading effect.
		PageSwitchManager.Instance.SwitchPage ("enhancement_base_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EnhancementPagePretask(), null);
	}

	/// <summary>
	/// This handler is public, unlike the other page handlers, so code outside this class can call
	/// it as well.
	/// </summary>
	public void OnHomeBtnClicked ()
	{
		PageSwitchManager.Instance.SwitchPage ("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new HomePagePretask(true), null);
	}
	
	private void OnFriendBtnClicked ()
	{
		PageSwitchManager.Instance.SwitchPage ("friend_list_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new FriendListPagePretask(), null);
	}
	private void OnGachaBtnClicked ()
	{
		PageSwitchManager.Instance.SwitchPage ("summon_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new SummonTopPagePretask(null, false), null);
	}
	private void OnMenuBtnClicked ()
	{
		// The menu page is the only target that switches with Effect.Fade.
		PageSwitchManager.Instance.SwitchPage ("menu_top_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new MenuPagePretask(), null);
	}
	private void OnShopBtnClicked ()
	{
		PageSwitchManager.Instance.SwitchPage ("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ShopTopPagePretask(1), null);
	}
	private void OnUnitBtnClicked ()
	{
		PageSwitchManager.Instance.SwitchPage ("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PartyEditPagePretask(1), null);
	}
	
	/// <summary>
	/// _menu_on starts false, so the first click plays "menu_on" and then sets the flag to true.
	/// </summary>
	private bool _menu_on = false;
	private void OnMenuSwitchButtonClicked ()
	{
		// While the first-evolution tutorial check is true, the click is ignored completely and
		// _menu_on stays the same.
		if (TutorialManager.IsFirstEvolution ()) {
			return;
		}
		
		if (_menu_on) {
			MenuSwitchButton.GetComponent<Animation> ().Play ("menu_off");
		} else {
			MenuSwitchButton.GetComponent<Animation> ().Play ("menu_on");
		}
		
		// GameObject.Find searches the whole scene by name. If no object called Sprite_arrow is
		// found, only the animation runs.
		GameObject arrow = GameObject.Find ("Sprite_arrow");
		if (arrow != null) {
			// The angle is chosen from the state before the toggle. When opening (_menu_on is
			// false), the arrow turns to z = 0. When closing, it turns to z = 180, over 0.5
			// seconds.
			iTween.RotateTo (arrow, new Vector3 (0.0f, 0.0f, (_menu_on ? 180 : 0)), 0.5f);
		}
		
		// The flip must come last, because both the animation choice and the arrow angle above
		// read the old value.
		_menu_on = !_menu_on;
	}
}
