using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PvP の侵攻・守備パーティ編集ページ。編集中のパーティは DataBase の PvpAttackDefenseModel に持つ
/// </summary>
public class PvpPartyEditPageController : UIControllerBase
{
	/// <summary>遷移元(PvpPartyEditPagePretask の from)</summary>
	public enum BeginType
	{
		FromAttack = 1,
		FromDetails,
		FromPartyFileEdit,
		FromPallet,
		FromAttackDefense,
		FromPvp,
		PartyFileEditFromPvp,
		AttackDefenseFromPvp,
	}

	public enum DefenceSettingFlag
	{
		No,
		Yes,
	}

	public static int IsSetDefense = (int)DefenceSettingFlag.No;
	public static bool needSaveParty = false;
	public static int returnPage = 1;
	/// <summary>入れ替え中のユニットの枠</summary>
	public static GameObject InChangeUnit = null;

	public Camera MainCamera;
	/// <summary>侵攻・守備を切り替える SelectorPanel</summary>
	public GameObject Panel;
	/// <summary>侵攻と守備のパーティ(それぞれ Party_Grid/Unit_n/Unit_Sprite_BG の枠を持つ)</summary>
	public GameObject[] Parties;

	/// <summary>DataBase の侵攻・守備パーティを枠に並べる</summary>
	private void OnEnable()
	{
		PvpPartyModel[] parties = Singleton<DataBase>.Instance.GetModel<PvpPartyModel[]>();
		for (int p = 0; parties != null && p < Parties.Length && p < parties.Length; p++)
		{
			for (int j = 0; j < parties[p].partyUnit.Length; j++)
			{
				Transform slot = Parties[p].transform.Find("Party_Grid/Unit_" + (j + 1) + "/Unit_Sprite_BG");
				if (slot == null) continue;
				PvpPartySelectBaseController unit = slot.GetComponent<PvpPartySelectBaseController>();
				unit.isEditPage = true;
				unit.model = parties[p].partyUnit[j];
				unit._init = false;
			}
		}
	}

	/// <summary>侵攻と守備のパーティを保存する(それぞれの結果を渡す)</summary>
	public void SaveParty(Action<PvpAttackPartyRes> onAttackSaved, Action<PvpDefensePartyRes> onDefenseSaved)
	{
		PvpAttackDefenseModel model = Singleton<DataBase>.Instance.GetModel<PvpAttackDefenseModel>();
		if (model == null)
		{
			return;
		}
		if (model.attackParty != null)
		{
			Singleton<APIManager>.Instance.StartConnection(MsgPackDataAPI.CreateConnection<PvpAttackPartyRes>("/pvp/save_attack_party" + query(model.attackParty), onAttackSaved));
		}
		if (model.defenseParty != null)
		{
			Singleton<APIManager>.Instance.StartConnection(MsgPackDataAPI.CreateConnection<PvpDefensePartyRes>("/pvp/save_defense_party" + query(model.defenseParty), onDefenseSaved));
		}
	}

	private static string query(PvpPartyModel party)
	{
		List<string> ids = new List<string>();
		foreach (PartyUnitModel unit in party.partyUnit ?? new PartyUnitModel[0])
		{
			ids.Add(unit != null ? unit.unitDataId.ToString() : "0");
		}
		return "?party_data_id=" + party.partyDataId + "&unit_data_ids=" + string.Join(",", ids.ToArray());
	}
}
