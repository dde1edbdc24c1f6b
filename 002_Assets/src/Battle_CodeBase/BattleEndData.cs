/*
 * Collects what the player did during one battle and turns it into result models for the rest of
 * the game. The tracked data is drops, defeated optional enemies, per-enemy subjugation counts,
 * max combo and damage, fever count, distance and the finishing attack. GetResultModel merges this
 * with the CaptureManager auto-capture list, the BattleSelectedModel, the stored BattleDataModel
 * and per-unit parameters from the BattleContext. Fields tied to one battle type are filled only
 * for that type. getBattleResultShowModel reads lastAttackEnemyUnit, so that field must be set
 * before it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// バトル終了時のユーザーの行動データ
/// インスタンス生成必須。
/// </summary>
[Serializable]
public class BattleEndData
{
	/// <summary>
	/// Only the values reach the result, each becoming one GetItemModel in dictionary enumeration
	/// order; the keys are not sent.
	/// </summary>
	public Dictionary<int, ItemData>    getDropItems = new Dictionary<int, ItemData>(); // 取得ドロップ
	public List<OptionalEmenyStatus>    defeatOptionalEnemys = new List<OptionalEmenyStatus>();
	/// <summary>
	/// Each entry becomes one BattleEnemySubjugationModel, with the key as enemyId and the value as
	/// subjugationCount.
	/// </summary>
	public Dictionary<int, int>			battleEnemySubjugation = new Dictionary<int, int>(); // 敵HPが０になった個数

	/// <summary>
	/// Compared with AttackType.UltraSkill to set isFinishedByEsoteric in the result.
	/// </summary>
	public BattleUnitRuntimeParameter.AttackType lastAttackType; // トドメの攻撃タイプ
	public BattleUnitBase						 lastAttackEnemyUnit;
	public int	maxCombo;                               // コンボ数
	public int	maxDamage;                               // 最大ダメージ
	/// <summary>
	/// Sent as enemySubjugation, but only for Competition and Joint battles.
	/// </summary>
	public int  crushEnemyCnt;
	public int	totalFeverCnt;                             //　発生したフィーバータイム総数
	/// <summary>
	/// Sent as competitionDistance for Competition battles and as jointDistance for Joint battles.
	/// </summary>
	public int competitionDistance;               // バトル終了までの距離

	public BattleEndData()
	{ }

	public BattleResultModel GetResultModel(BattleContext context)
	{
		var battlemodel = ScriptableObject.CreateInstance<BattleResultModel>();
		// When the auto-capture list is empty, compAchievement is left unassigned rather than set
		// to an empty array.
		if(Singleton<CaptureManager>.Instance.AutoCaptureList.Count > 0)
		{
			var cpl = Singleton<CaptureManager>.Instance.AutoCaptureList;
			int idx = 0;
			battlemodel.compAchievement = new BattleAchievementSendModel[cpl.Count];
			foreach(var data in cpl)
			{
				BattleAchievementSendModel bAchievementSendModel = ScriptableObject.CreateInstance<BattleAchievementSendModel>();
				bAchievementSendModel.achievement_id = data.achievement_id;
				bAchievementSendModel.capture_time = data.capture_time;
				battlemodel.compAchievement[idx] = bAchievementSendModel;
				idx++;
			}
		}
		
		var selectedItem = BattleSelectedModel.Get();
		var uploadModel = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();
		// Without both models, ids, unit status and the Pvp/Tower fields are skipped, but combo,
		// damage, drops and the other fields below are still filled.
		if (selectedItem != null && uploadModel != null)
		{
			battlemodel.battleId		= uploadModel.battleId;
			battlemodel.questId			= uploadModel.questId;
			battlemodel.questStepId		= uploadModel.questStepId;
			battlemodel.massId			= uploadModel.massId;
			battlemodel.partyDataId		= uploadModel.partyDataId;
			battlemodel.unitGainExp		= uploadModel.unitGainExp;
			battlemodel.strengthenPoint = uploadModel.strengthenPoint;
			battlemodel.dayQuestId		= uploadModel.dayQuestId;
			battlemodel.dayQuestDifficulty = uploadModel.dayQuestDifficulty;

			// The array has one slot per party slot, and skipped slots stay null; for example,
			// four slots with the third having unitDataId 0 give length 4 with index 2 null.
			battlemodel.unitStatus = new PartyUnitStatusModel[uploadModel.partyUnit.Length];
			for (int i = 0; i < uploadModel.partyUnit.Length; i++)
			{
				PartyUnitDetailModel detail = uploadModel.partyUnit[i];
				if (detail.unitDataId <= 0)
					continue;

				PartyUnitStatusModel model = ScriptableObject.CreateInstance<PartyUnitStatusModel>();
				model.unitMstId		= detail.unitMstId;
				model.unitDataId	= detail.unitDataId;
				model.isLeaderUnit	= detail.isLeaderUnit;
				model.isPartnerUnit = detail.isPartnerUnit;
				model.unitLevel		= detail.unitLevel;

				BattleUnitRuntimeParameter unitParam;
				// GetClientUnitIndex gets 3 as its second argument for Joint, Pvp and Tower and 4
				// otherwise; its result indexes context.playerParameters.
				if (selectedItem.battleType == BattleType.Joint ||
					selectedItem.battleType == BattleType.Pvp ||
					selectedItem.battleType == BattleType.Tower)
				{
					unitParam = context.playerParameters[BattleDataModel.GetClientUnitIndex(i, 3)];
				}
				else
				{
					unitParam = context.playerParameters[BattleDataModel.GetClientUnitIndex(i, 4)];
				}

				// Any hp at or below zero counts as died.
				model.wasDied				= (unitParam.hp <= 0);
				model.superSkillCount		= unitParam.superSkillCount;
				model.esotericSkillCount	= unitParam.esotericSkillCount;

				battlemodel.unitStatus[i]	= model;
			}

			if (selectedItem.battleType == BattleType.Pvp)
			{
				battlemodel.enemyUid			= selectedItem.enemyUid;
				battlemodel.timeRemaining		= context.timeRemaining;
				battlemodel.currentHp			= context.GetPartyHp(UnitType.Player, false);
				battlemodel.totalHp				= context.GetPartyTotalHp(UnitType.Player);
				battlemodel.enemyCurrentHp		= context.GetPartyHp(UnitType.PvpEnemy, false);
				battlemodel.enemyTotalHp		= context.GetPartyTotalHp(UnitType.PvpEnemy);
			}
			else if (selectedItem.battleType == BattleType.Tower)
			{
				battlemodel.towerMstId			= selectedItem.towerMstId;
				battlemodel.towerDifficulty		= selectedItem.towerDifficulty;
				battlemodel.towerStageNum		= selectedItem.towerStageNum;
			}
		}

		battlemodel.isFinishedByEsoteric = (lastAttackType == BattleUnitRuntimeParameter.AttackType.UltraSkill);

		battlemodel.combo  = this.maxCombo;
		battlemodel.damage = this.maxDamage;

		// selectedItem is checked again because this code runs even when the block above was
		// skipped.
		if (selectedItem != null && selectedItem.battleType == BattleType.Competition)
		{
			battlemodel.competitionQuestId		= selectedItem.questId;
			battlemodel.competitionDistance		= this.competitionDistance;
			battlemodel.fever					= totalFeverCnt;
			battlemodel.enemySubjugation		= crushEnemyCnt;
		}

		if (selectedItem != null && selectedItem.battleType == BattleType.Joint)
		{
			battlemodel.jointQuestId			= selectedItem.jointQuestId;
			battlemodel.jointDistance			= this.competitionDistance;
			battlemodel.fever					= totalFeverCnt;
			battlemodel.enemySubjugation		= crushEnemyCnt;
		}

		if (this.defeatOptionalEnemys.Count > 0)
		{
			battlemodel.optionalEnemyStatus = this.defeatOptionalEnemys.ToArray();
		}

		if (this.getDropItems.Count > 0)
		{
			// The array size equals the dictionary count, and idx advances once per entry, so
			// every slot is filled.
			battlemodel.getItem = new GetItemModel[this.getDropItems.Count];

			int idx = 0;
			foreach (var pair in this.getDropItems)
			{
				var drop = pair.Value;
				GetItemModel model = ScriptableObject.CreateInstance<GetItemModel>();
				model.dropItemMstId = drop.dropItemMstId;
				model.itemType = (int)drop.type;
				model.itemId = drop.id;
				model.unitImg = drop.unitImg;

				battlemodel.getItem[idx++] = model;
			}
		}

		if (this.battleEnemySubjugation.Count > 0)
		{
			battlemodel.battleEnemySubjugation = new BattleEnemySubjugationModel[this.battleEnemySubjugation.Count];

			int idx = 0;
			foreach (var pair in this.battleEnemySubjugation)
			{
				var drop = pair;
				BattleEnemySubjugationModel model = ScriptableObject.CreateInstance<BattleEnemySubjugationModel>();
				model.enemyId = drop.Key;
				model.subjugationCount = drop.Value;
				battlemodel.battleEnemySubjugation[idx++] = model;
			}
		}

		return battlemodel;
	}

	public BattleResultShowModel getBattleResultShowModel()
	{
		var battlemodel = ScriptableObject.CreateInstance<BattleResultShowModel>();
		// This dereferences lastAttackEnemyUnit and its unitContext with no null check.
		BattleUnitParameter lastAttackEnemy = lastAttackEnemyUnit.unitContext.initialParameter;
		battlemodel.lastAttackEnemyName = lastAttackEnemy.name;
		battlemodel.lastAttackEnemyTip = lastAttackEnemy.tip;
		
		return( battlemodel );
	}
}
