/*
 * Shows the PvP attack and defense parties from the database in slot objects under each party
 * root, and lets the player swap a slot's unit. A change tap records the party, slot index and
 * leader and last-unit flags in a new runtime model stored in the database. It saves both parties
 * first when needSaveParty is set, blocks UI input and opens the unit list in select mode. On the
 * next OnEnable the picked unit is written into the recorded slot before the slots are rebuilt;
 * the static InChangeUnit carries the swap across the page switch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PvP の侵攻・守備パーティ編集ページ。編集中のパーティは DataBase の PvpPartyModel[](侵攻、守備)に持つ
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
	/// <summary>
	/// When true, a change tap saves both parties before leaving the page; SaveParty's default
	/// callbacks clear it on a successful response.
	/// </summary>
	public static bool needSaveParty = false;
	public static int returnPage = 1;
	/// <summary>入れ替え中のユニットの枠</summary>
	public static GameObject InChangeUnit = null;

	public Camera MainCamera;
	/// <summary>侵攻・守備を切り替える SelectorPanel</summary>
	public GameObject Panel;
	/// <summary>侵攻と守備のパーティ(それぞれ Party_Grid/Unit_n/Unit_Sprite_BG の枠を持つ)</summary>
	public GameObject[] Parties;

	/// <summary>DataBase の侵攻・守備パーティを枠に並べる(ユニット一覧で選んだユニットは入れ替え中の枠に入れる)</summary>
	private void OnEnable()
	{
		PartyEditRuntimeModel runtime = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
		// Writes back only when this page started a swap and a unit came back from the unit list;
		// otherwise entering the page leaves the parties as they are.
		if (InChangeUnit != null && runtime != null && runtime.UnitModel != null && runtime.CurrentPvpPartyModel != null)
		{
			runtime.CurrentPvpPartyModel.partyUnit[runtime.SelectUnitIndex].updateData(runtime, false);
		}
		// Cleared so that a later enable without a new swap does not write the runtime unit into
		// the party again.
		InChangeUnit = null;
		PvpPartyModel[] parties = Singleton<DataBase>.Instance.GetModel<PvpPartyModel[]>();
		// Party roots and models pair by index, 0 attack and 1 defense as SaveParty assumes, up to
		// the shorter array; a null model array leaves the slots untouched.
		for (int p = 0; parties != null && p < Parties.Length && p < parties.Length; p++)
		{
			for (int j = 0; j < parties[p].partyUnit.Length; j++)
			{
				// Slot names are 1-based: model index 0 is Unit_1; a missing slot is skipped.
				Transform slot = Parties[p].transform.Find("Party_Grid/Unit_" + (j + 1) + "/Unit_Sprite_BG");
				if (slot == null) continue;
				PvpPartySelectBaseController unit = slot.GetComponent<PvpPartySelectBaseController>();
				unit.isEditPage = true;
				unit.model = parties[p].partyUnit[j];
				unit._init = false;
				RegistUIButton(unit.ChangeUnit.transform.GetChild(0).gameObject, "OnChangeUnitButtonClicked");
			}
		}
	}

	/// <summary>枠のユニットを入れ替える: 編集中のパーティと枠を覚えてユニット一覧を開く(侵攻は editMode 4、守備は 5)</summary>
	public void OnChangeUnitButtonClicked(GameObject sender)
	{
		// The sender is the ChangeButton under Unit_Sprite_BG/Change, so two parents up is the
		// slot that holds the controller.
		InChangeUnit = sender.transform.parent.parent.gameObject;
		Transform slot = InChangeUnit.transform.parent;
		int p = Array.IndexOf(Parties, slot.parent.parent.gameObject);
		PvpPartyModel[] parties = Singleton<DataBase>.Instance.GetModel<PvpPartyModel[]>();
		PartyEditRuntimeModel runtime = ScriptableObject.CreateInstance<PartyEditRuntimeModel>();
		runtime.CurrentPvpPartyModel = parties[p];
		runtime.CurrentUnitModel = InChangeUnit.GetComponent<PvpPartySelectBaseController>().model;
		// Reads the one character after "Unit_", so "Unit_2" gives index 1, the entry OnEnable
		// later updates.
		runtime.SelectUnitIndex = int.Parse(slot.name.Substring(5, 1)) - 1;
		runtime.IsLeader = runtime.CurrentUnitModel.isLeaderUnit == 1;
		runtime.IsLastAtkUnit = isLastUnit(parties[0]);
		runtime.IsLastDefUnit = isLastUnit(parties[1]);
		runtime.editMode = p == 0 ? 4 : 5;
		Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel>(runtime);
		if (needSaveParty)
		{
			SaveParty(null, null);
		}
		MainCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		UnitTopPretask pretask = new UnitTopPretask();
		pretask.SetUnloadAssetBundleAll(false);
		pretask.SetUnloadTextureAll(false, false);
		pretask.ListMode = UnitTopPretask.Mode.Select;
		Singleton<PageSwitchManager>.Instance.SwitchPage("unit_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, pretask, null);
	}

	/// <summary>パーティのユニット(助っ人を除く)が一体だけか</summary>
	private static bool isLastUnit(PvpPartyModel party)
	{
		// Counts filled non-partner slots; 0 or 1 such units give true, 2 give false.
		int count = 0;
		foreach (PartyUnitModel unit in party.partyUnit)
		{
			if (unit.unitMstId > 0 && unit.isPartnerUnit == 0)
			{
				count++;
			}
		}
		return count <= 1;
	}

	/// <summary>侵攻と守備のパーティを保存する(それぞれの結果を渡す。渡さなければ、保存できたら保存済みにする)</summary>
	public void SaveParty(Action<PvpAttackPartyRes> onAttackSaved, Action<PvpDefensePartyRes> onDefenseSaved)
	{
		PvpPartyModel[] parties = Singleton<DataBase>.Instance.GetModel<PvpPartyModel[]>();
		if (parties == null)
		{
			return;
		}
		// Each default clears the flag on its own success, so either request succeeding alone
		// clears it.
		if (onAttackSaved == null)
		{
			onAttackSaved = res => { if (res.header.IsSuccess()) needSaveParty = false; };
		}
		if (onDefenseSaved == null)
		{
			onDefenseSaved = res => { if (res.header.IsSuccess()) needSaveParty = false; };
		}
		Singleton<APIManager>.Instance.StartConnection(MsgPackDataAPI.CreateConnection<PvpAttackPartyRes>("/pvp/save_attack_party" + query(parties[0]), onAttackSaved));
		Singleton<APIManager>.Instance.StartConnection(MsgPackDataAPI.CreateConnection<PvpDefensePartyRes>("/pvp/save_defense_party" + query(parties[1]), onDefenseSaved));
	}

	private static string query(PvpPartyModel party)
	{
		List<string> ids = new List<string>();
		// A null array sends an empty id list; a null unit sends 0, so later ids keep their
		// positions.
		foreach (PartyUnitModel unit in party.partyUnit ?? new PartyUnitModel[0])
		{
			ids.Add(unit != null ? unit.unitDataId.ToString() : "0");
		}
		// E.g. party 101 with unit ids 10001,10004,10003,10005 gives
		// ?party_data_id=101&unit_data_ids=10001,10004,10003,10005.
		return "?party_data_id=" + party.partyDataId + "&unit_data_ids=" + string.Join(",", ids.ToArray());
	}
}
