/*
 * Prepares a battle page by clearing the previous battle's stored models, requesting battle data
 * from the endpoint for the selected battle type, and storing the reply. It then gathers the asset
 * bundle names the battle needs (BGM, stage, and units by category) and hands them to the base
 * task. BattleSelectedModel supplies the request parameters, and the DataBase singleton is shared
 * state for both input and output. For event-type battles a failed request leaves an OnErrorModel
 * in the DataBase for the battle page to act on.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトルページのプリタスク: BattleSelectedModel のバトルデータを取得し、
/// バトルに必要なアセットバンドル(BGM、背景、ユニット)を集める
/// </summary>
public class BattlePagePretask : ConnectionTask
{
	public BattlePagePretask()
	{
		uiType = UIType.Overlay;
		retryType = RetryType.Default;
	}

	public override void OnStartConnection()
	{
		// These three models are cleared before every request, so a reply or error from an earlier
		// battle cannot be read as belonging to this one; an OnErrorModel found afterwards always
		// comes from this request.
		Singleton<DataBase>.Instance.DeleteModel<BattleDataModel>();
		Singleton<DataBase>.Instance.DeleteModel<BattleRuntimeModel>();
		Singleton<DataBase>.Instance.DeleteModel<OnErrorModel>();

		// BattleSelectedModel.Get creates and stores an empty selection if none exists, so the URL
		// is still built, with zero ids, when nothing was chosen.
		var req = MsgPackDataAPI.CreateConnection<BattleDataRes>(GetBattleDataUrl(BattleSelectedModel.Get()), OnReceiveBattleData);
		req.SetOnError(OnErrorBattleData);
		AddApiRequest(req);
	}

	/// <summary>バトルの種類ごとのバトルデータ取得API</summary>
	public static string GetBattleDataUrl(BattleSelectedModel bsm)
	{
		// Each case appends the selection's ids as query parameters, e.g. Pvp with partyDataId 3
		// and enemyUid 77 gives "/pvp/get_battle_data?party_data_id=3&enemy_uid=77"; Normal and
		// any unlisted type fall through to the default quest endpoint.
		switch (bsm.battleType)
		{
		case BattleType.Mass:
			return "/mass/get_battle_data?mass_id=" + bsm.massId + "&party_data_id=" + bsm.partyDataId;
		case BattleType.Daily:
			return "/day_quest/get_battle_data?day_quest_id=" + bsm.questId + "&day_quest_difficulty=" + bsm.questStepId + "&party_data_id=" + bsm.partyDataId;
		case BattleType.Competition:
			return "/competition/get_battle_data?competition_quest_id=" + bsm.questId + "&party_data_id=" + bsm.partyDataId;
		case BattleType.Joint:
			return "/joint/get_battle_data?joint_quest_id=" + bsm.jointQuestId + "&party_data_id=" + bsm.partyDataId
				+ "&partner_uid1=" + PartnerUid(bsm.jointPartnerParty1) + "&partner_uid2=" + PartnerUid(bsm.jointPartnerParty2);
		case BattleType.Pvp:
			return "/pvp/get_battle_data?party_data_id=" + bsm.partyDataId + "&enemy_uid=" + bsm.enemyUid;
		case BattleType.Tower:
			return "/tower/get_battle_data?party_data_id=" + bsm.partyDataId + "&tower_mst_id=" + bsm.towerMstId
				+ "&tower_difficulty=" + bsm.towerDifficulty + "&tower_stage_num=" + bsm.towerStageNum;
		default:
			return "/battle/get_battle_data?quest_id=" + bsm.questId + "&quest_step_id=" + bsm.questStepId + "&party_data_id=" + bsm.partyDataId;
		}
	}

	/// <summary>
	/// A missing partner, or a partner without user data, is sent as uid 0 rather than failing, so
	/// a joint battle with fewer than two partners still builds a full URL.
	/// </summary>
	private static int PartnerUid(JointPartnerPartyDataModel partner)
	{
		return (partner != null && partner.userData != null) ? partner.userData.uid : 0;
	}

	private void OnReceiveBattleData(BattleDataRes res)
	{
		// The model is stored before the asset lists are built, so it is in the DataBase even if
		// collecting throws on malformed data.
		Singleton<DataBase>.Instance.SetModel<BattleDataModel>(res.battleData);
		CollectBattleAssetBundle(res.battleData);
	}

	/// <summary>期間限定モードのエラーはバトルページがそれぞれのページへ戻す</summary>
	private void OnErrorBattleData(MsgPackDataHeader header)
	{
		// Any other battle type returns with no OnErrorModel stored, leaving error handling to the
		// defaults.
		BattleType type = BattleSelectedModel.Get().battleType;
		if (type != BattleType.Daily && type != BattleType.Competition && type != BattleType.Joint)
		{
			return;
		}
		OnErrorModel error = ScriptableObject.CreateInstance<OnErrorModel>();
		error.header = header;
		// Daily maps to EventQuest, Joint to JointQuest, and only Competition is left for
		// CompetitionQuest.
		error.category = type == BattleType.Daily ? OnErrorModel.ErrorCategory.EventQuest
			: type == BattleType.Joint ? OnErrorModel.ErrorCategory.JointQuest : OnErrorModel.ErrorCategory.CompetitionQuest;
		Singleton<DataBase>.Instance.SetModel<OnErrorModel>(error);
	}

	private void CollectBattleAssetBundle(BattleDataModel model)
	{
		// The result-page BGM is requested with the battle BGMs so it is already loaded when a win
		// moves to the result page; AddName drops it if it duplicates either name.
		List<string> bgm = new List<string>();
		AddName(bgm, model.bgmName);
		AddName(bgm, model.bossBgmName);
		AddName(bgm, "bgm_quest_result");	// 勝利後のリザルトページの BGM
		AddAssetbundleList(model.bgmCategory, bgm);

		List<string> stage = new List<string>();
		AddName(stage, model.stageName);
		AddAssetbundleList(model.stageCategory, stage);

		// ユニット系はカテゴリごとにまとめる
		Dictionary<string, List<string>> units = new Dictionary<string, List<string>>();
		AddUnits(units, model.partyUnit);
		AddUnits(units, model.enemyPartyUnit);
		// Waves and friend parties are optional; a null array is skipped instead of throwing. An
		// optional enemy counts only when its master id is positive.
		if (model.wave != null)
		{
			foreach (BattleWaveModel wave in model.wave)
			{
				AddUnits(units, wave.enemy);
				OptionalEnemy optionalEnemy = wave.optionalEnemy;
				if (optionalEnemy != null && optionalEnemy.enemyMstId > 0)
				{
					AddUnit(units, optionalEnemy.category, optionalEnemy.name);
				}
			}
		}
		if (model.friendParty != null)
		{
			foreach (BattleFriendPartyModel party in model.friendParty)
			{
				AddUnits(units, party.friendUnit);
			}
		}
		// Each category becomes one AddAssetbundleList call, e.g. two units of category "a" and
		// one of "b" give two calls.
		foreach (KeyValuePair<string, List<string>> pair in units)
		{
			AddAssetbundleList(pair.Key, pair.Value);
		}
	}

	private static void AddUnits(Dictionary<string, List<string>> units, PartyUnitDetailModel[] list)
	{
		if (list == null)
		{
			return;
		}
		foreach (PartyUnitDetailModel unit in list)
		{
			// 味方の空き枠(unitDataId 0)は読まない、敵はユニットデータを持たない
			if (unit == null || (unit.unitDataId <= 0 && unit.unitMstId <= 0))
			{
				continue;
			}
			AddUnit(units, unit.category, unit.name);
		}
	}

	private static void AddUnit(Dictionary<string, List<string>> units, string category, string name)
	{
		List<string> list;
		// A null category is stored under the empty-string key, so units without a category still
		// share one list.
		if (!units.TryGetValue(category ?? "", out list))
		{
			list = new List<string>();
			units.Add(category ?? "", list);
		}
		AddName(list, name);
	}

	private static void AddName(List<string> list, string name)
	{
		// Null or empty names and repeats are dropped while first-seen order is kept; Contains is
		// a linear scan, which is fine for these short lists.
		if (!string.IsNullOrEmpty(name) && !list.Contains(name))
		{
			list.Add(name);
		}
	}
}
