/*
 * Lists the units of the first party in model, one row per unit. Each row is a copy of unitBase
 * whose attack, defense, HP and name labels are found by child path and filled in.
 */
using UnityEngine;

public class EventQuestPartySelectBaseController : UIControllerBase {

	public JointPartnerPartyDataModel model { get; set; }

	public GameObject unitListContainer;
	public GameObject unitBase;


	/// <summary>
	/// model must be set before Init; rows are appended without clearing the container, so a second
	/// call lists every unit again.
	/// </summary>
	public void Init()
	{

		// ÇÐ¡¼¥Æ¥£¾ðÊó
		foreach (PartyUnitModel unit in this.model.partyList[0].partyUnit) {

			GameObject obj = NGUITools.AddChild(this.unitListContainer, this.unitBase);

			UILabel label_unitAtk = obj.transform.FindChild("Attack/Num").GetComponent<UILabel>();
			UILabel label_unitDef = obj.transform.FindChild("Defense/Num").GetComponent<UILabel>();
			UILabel label_unitHp = obj.transform.FindChild("Hp/Num").GetComponent<UILabel>();
			UILabel label_unitName = obj.transform.FindChild("UnitName").GetComponent<UILabel>();

			label_unitAtk.text = unit.attack.ToString();
			label_unitDef.text = unit.defense.ToString();
			label_unitHp.text = unit.hp.ToString();
			label_unitName.text = unit.name;
			obj.SetActive(true);
		}
	}


	public GameObject selectedIcon;

	public bool isSelected;


	private void OnEnable()
	{
		// CmnHeader Æå¥ë¤ÎÀÐ¤êÌá¤·
		base.SetAtlasTexture(false);
		base.SetLabelText(false);
	}

}
