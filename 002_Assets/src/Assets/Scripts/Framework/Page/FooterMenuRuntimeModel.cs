/*
 * A shared ScriptableObject holding the footer menu's state for the current page and one on/off
 * switch per footer and sub-menu button. Get returns the instance stored in DataBase, and creates
 * and stores one the first time, so every caller reads and writes the same object. The page and
 * display flags start false. Every button switch starts true except UnitSubMenuUnionButton.
 * FooterLayer starts at Config.LAYER_FOOTERMENU.
 */
using UnityEngine;

// The footer menu's state for the current page (set by FooterMenuUtility) and which of its buttons work.
public class FooterMenuRuntimeModel : ScriptableObject
{
	public string PageName;
	public bool IsFooterMenu;
	public bool IsFooterOpenButton;
	public bool IsFooterSubMenu;
	public bool DispFooterMenu;
	public bool DispFooterSubMenu;
	public bool DispHomePageButton;
	public bool IsFooterDisable;
	public FooterMenuUtility.FooterType DefaultType;
	public FooterMenuUtility.FooterType CurrentType;
	public int FooterLayer = Config.LAYER_FOOTERMENU;

	/// <summary>
	/// The button switches all default to on, so a fresh model enables every button until something
	/// turns one off.
	/// </summary>
	public bool HomeButton = true;
	public bool QuestButton = true;
	public bool UnitButton = true;
	public bool SummonButton = true;
	public bool ShopButton = true;
	public bool OtherButton = true;
	public bool FooterOpenButton = true;
	public bool FooterCloseButton = true;
	public bool QuestSubMenuAreaButton = true;
	public bool QuestSubMenuDailyButton = true;
	public bool QuestSubMenuPvpButton = true;
	public bool QuestSubMenuStoryButton = true;
	public bool QuestSubMenuTowerButton = true;
	public bool UnitSubMenuCompositionButton = true;
	public bool UnitSubMenuEnhancementButton = true;
	public bool UnitSubMenuEvolutionButton = true;
	public bool UnitSubMenuSaleButton = true;
	/// <summary>
	/// It has no initializer, so it is the only button switch that starts false.
	/// </summary>
	public bool UnitSubMenuUnionButton;
	public bool UnitSubMenuUnitListButton = true;
	public bool OtherSubMenuAgreementButton = true;
	public bool OtherSubMenuCreditButton = true;
	public bool OtherSubMenuDataTransferButton = true;
	public bool OtherSubMenuFriendButton = true;
	public bool OtherSubMenuGuideButton = true;
	public bool OtherSubMenuHelpButton = true;
	public bool OtherSubMenuInviteButton = true;
	public bool OtherSubMenuItemButton = true;
	public bool OtherSubMenuMissionButton = true;
	public bool OtherSubMenuPictorialButton = true;
	public bool OtherSubMenuSerialButton = true;
	public bool OtherSubMenuSoundButton = true;
	public bool OtherSubMenuStoryButton = true;
	public bool OtherSubMenuUserInfoButton = true;

	public static FooterMenuRuntimeModel Get()
	{
		FooterMenuRuntimeModel model = DataBase.Instance.GetModel<FooterMenuRuntimeModel>();
		// Nothing is stored yet, so a new instance is made and registered with SetModel, and a
		// later Get finds that one instead of making another.
		if (model == null)
		{
			model = CreateInstance<FooterMenuRuntimeModel>();
			DataBase.Instance.SetModel(model);
		}
		return model;
	}
}
