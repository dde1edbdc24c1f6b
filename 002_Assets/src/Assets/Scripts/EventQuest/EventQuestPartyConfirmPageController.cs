/*
 * Builds two unit grids, one for the first party of each joint partner stored in the shared
 * BattleSelectedModel, every time the page is enabled. From this page the player can go on to
 * battle or return to partner selection. Awake wires the two buttons once. OnEnable clears the old
 * entries before adding new ones. Each entry is a copy of PartyUnitBase, and its controller
 * receives a PartyUnitModel before Init runs and the copy is made active.
 */
using UnityEngine;

public class EventQuestPartyConfirmPageController : UIControllerBase {

	public GameObject GoBtn;
	public GameObject BackBtn;

	public GameObject Party1UnitContainer;
	public GameObject Party2UnitContainer;
	public GameObject PartyUnitBase;


	void Awake()
	{
		if (this.GoBtn != null) {
			RegistUIButton(this.GoBtn, "OnGoBtnClicked");
		}
		if (this.BackBtn != null) {
			RegistUIButton(this.BackBtn, "OnBackBtnClicked");
		}
	}


	private void OnEnable()
	{

		// Entries from an earlier enable are cleared first; without this, each return to the page
		// would append another full set of units.
		DestroyUnitList(this.Party1UnitContainer);
		DestroyUnitList(this.Party2UnitContainer);

		BattleSelectedModel BattleSelectedData = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();

		foreach (PartyUnitModel party in BattleSelectedData.jointPartnerParty1.partyList[0].partyUnit) {

			GameObject obj = NGUITools.AddChild(this.Party1UnitContainer, PartyUnitBase);

			JointQuestPartnerPartyUnitBaseController controller = obj.GetComponent<JointQuestPartnerPartyUnitBaseController>();
			controller.model = party;
			controller.Init();
			obj.SetActive(true);
		}
		// Asks the grid to rearrange the newly added children instead of leaving them stacked at
		// the origin.
		this.Party1UnitContainer.GetComponent<UIGrid>().repositionNow = true;


		foreach (PartyUnitModel party in BattleSelectedData.jointPartnerParty2.partyList[0].partyUnit) {

			GameObject obj = NGUITools.AddChild(this.Party2UnitContainer, PartyUnitBase);

			JointQuestPartnerPartyUnitBaseController controller = obj.GetComponent<JointQuestPartnerPartyUnitBaseController>();
			controller.model = party;
			controller.Init();
			obj.SetActive(true);
		}
		this.Party2UnitContainer.GetComponent<UIGrid>().repositionNow = true;


		// CmnHeader Æå¥ë¤ÎÀÐ¤êÌá¤·
		base.SetAtlasTexture(false);
		base.SetLabelText(false);
	}


	private void DestroyUnitList(GameObject container)
	{
		foreach (Transform t in container.transform) {
			// Unity defers Object.Destroy to the end of the frame, so destroying children while
			// walking the transform does not disturb the loop.
			Object.Destroy(t.gameObject);
		}
	}

	/// <summary>
	/// GoÇ¤¤ÀÐ¤ÜÅÐ½ê
	/// </summary>
	private void OnGoBtnClicked()
	{
		PageSwitchUtility.GotoBattleScene();
	}

	/// <summary>
	/// Back¤¤ÀÐ¤ÜÅÐ
	/// </summary>
	private void OnBackBtnClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_partner_select_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean);
	}

}
