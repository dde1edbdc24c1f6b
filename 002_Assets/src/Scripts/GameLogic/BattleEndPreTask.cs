/*
 * Builds the requests sent when a battle ends. It clears the stored battle effect and partner
 * models and queues a battle result request tagged with a string for the selected battle type.
 * Except in PvP, it also requests battle partner data. For a won main-story tutorial battle it may
 * queue a tutorial status update as well. When the result returns, it marks the unit list for
 * reloading and queues the icon and cut-in textures named in the response. An error response is
 * stored in the shared error model instead, with a special category for daily and competition
 * battles.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleEndPreTask : ConnectionTask {

	/// <summary>
	/// All requests are queued here in the constructor. The tutorial branch checks battleResult for
	/// null before it reads win.
	/// </summary>
	public BattleEndPreTask (BattleResultModel battleResult) {

		// DataBaseを初期化
		BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
		BattleResultReq battleResultReq = new BattleResultReq(battleResult);

		// Both models are removed before fresh ones are requested, so they only get filled from
		// this battle's responses.
		DataBase.Instance.DeleteModel<BattleEffectModel>();
		DataBase.Instance.DeleteModel<BattlePartnerModel>();

		// バトル終了の結果を送信
		BattleBattleResultRequest battleResultRequest = new BattleBattleResultRequest();
		
		// バトルタイプ別
		switch(battleSelectedModel.battleType) {
		// Every known type builds the request the same way, and only the type string differs; for
		// example, Daily sends "day_quest" and Normal sends "battle".
		case BattleType.Normal:
			// GetData queues the request with OnReceiveBattleEffect as the handler for the
			// returned BattleEffectModel. Failures are routed to onErrorReceiveBattleEffect.
			battleResultRequest = GetData<BattleBattleResultRequest, BattleEffectModel>(OnReceiveBattleEffect, true);
			battleResultRequest.SetData(battleResultReq);
			battleResultRequest.SetBattleType("battle");
			battleResultRequest.SetOnError(onErrorReceiveBattleEffect);
			break;
		case BattleType.Mass:
			battleResultRequest = GetData<BattleBattleResultRequest, BattleEffectModel>(OnReceiveBattleEffect, true);
			battleResultRequest.SetData(battleResultReq);
			battleResultRequest.SetBattleType("mass");
			battleResultRequest.SetOnError(onErrorReceiveBattleEffect);
			break;
		case BattleType.Competition:
			battleResultRequest = GetData<BattleBattleResultRequest, BattleEffectModel>(OnReceiveBattleEffect, true);
			battleResultRequest.SetData(battleResultReq);
			battleResultRequest.SetBattleType("competition");
			battleResultRequest.SetOnError(onErrorReceiveBattleEffect);
			break;

		case BattleType.Joint:
			battleResultRequest = GetData<BattleBattleResultRequest, BattleEffectModel>(OnReceiveBattleEffect, true);
			battleResultRequest.SetData(battleResultReq);
			battleResultRequest.SetBattleType("joint");
			battleResultRequest.SetOnError(onErrorReceiveBattleEffect);
			break;

		case BattleType.Daily:
			battleResultRequest = GetData<BattleBattleResultRequest, BattleEffectModel>(OnReceiveBattleEffect, true);
			battleResultRequest.SetData(battleResultReq);
			battleResultRequest.SetBattleType("day_quest");
			battleResultRequest.SetOnError(onErrorReceiveBattleEffect);
			break;

		case BattleType.Pvp:
			battleResultRequest = GetData<BattleBattleResultRequest, BattleEffectModel>(OnReceiveBattleEffect, true);
			battleResultRequest.SetData(battleResultReq);
			battleResultRequest.SetBattleType("pvp");
			battleResultRequest.SetOnError(onErrorReceiveBattleEffect);
			break;

		case BattleType.Tower:
			battleResultRequest = GetData<BattleBattleResultRequest, BattleEffectModel>(OnReceiveBattleEffect, true);
			battleResultRequest.SetData(battleResultReq);
			battleResultRequest.SetBattleType("tower");
			battleResultRequest.SetOnError(onErrorReceiveBattleEffect);
			break;

		// For an unlisted type only an error is logged, and no result request is queued through
		// GetData.
		default:
			Debug.LogError(Daldatra.Localization.getText("debug_13_7") + battleSelectedModel.battleType);
			break;
		}

		// PVP以外の場合、バトルデータを取得
		if (battleSelectedModel.battleType != BattleType.Pvp) {
			// PvP gets no partner data request, while every other type does, including an unlisted
			// one. No callback is passed, so nothing here handles the reply.
			GetData<BattleGetBattlePartnerDataRequest, BattlePartnerModel>(null, true);
		}

		// チュートリアルのフラグの状態によっては、ここでバトル終了のステータス設定をするときがある
		if(battleSelectedModel.battleType == BattleType.Normal) {			//バトル種類がnormalの時だけメインストーリークエストのバトルでチュートリアルステータスを切り替える
			if(CurrentQuestIsMainStoryQuest(battleSelectedModel)) {			//バトル種類がメインストーリークエストの場合
				// A questStepStatus other than 1 or 2 skips every tutorial update, even after a
				// win.
				if(battleSelectedModel.questStepStatus == 1 ||
				battleSelectedModel.questStepStatus == 2) {			//チュートリアルバトルのみ通る
					if(battleResult != null && battleResult.win) {			//バトルに勝利
						if(TutorialManager.IsSecondQuest()) {			//2回目のクエストの場合に2回目の終了チュートリアルステータスを送信
							TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.SecondQuestEnd, AddApiRequest);
						}else {
							// The step checks are tried in order and at most one status is sent.
							// Each check also requires the current step to be the quest's last
							// step, so winning an earlier step of the same quest sends nothing.
							if(TutorialManager.IsStep22_23BattleStart() && CurrentQuestIsFinalBattleQuest(battleSelectedModel)) {
								Debug.Log(battleSelectedModel.questStepId);
								TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step22_23BattleEnd, AddApiRequest);
							}else if(TutorialManager.IsStep24_26BattleStart() && CurrentQuestIsFinalBattleQuest(battleSelectedModel)) {
								Debug.Log(battleSelectedModel.questStepId);
								TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step24_26BattleEnd, AddApiRequest);
					        }else if(TutorialManager.IsStep27_29BattleStart() && CurrentQuestIsFinalBattleQuest(battleSelectedModel)) {
								TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step27_29BattleEnd, AddApiRequest);
					        }else if(TutorialManager.IsStep30_32BattleStart() && CurrentQuestIsFinalBattleQuest(battleSelectedModel)) {
					            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step30_32BattleEnd, AddApiRequest);
					        }else if(TutorialManager.IsStep33_34BattleStart() && CurrentQuestIsFinalBattleQuest(battleSelectedModel)) {
					            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step33_34BattleEnd, AddApiRequest);
					        }else if(TutorialManager.IsStep35_37BattleStart() && CurrentQuestIsFinalBattleQuest(battleSelectedModel)){
					            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step35_37BattleEnd, AddApiRequest);
					        }else if(TutorialManager.IsStep38_40BattleStart() && CurrentQuestIsFinalBattleQuest(battleSelectedModel)){
					            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step38_40BattleEnd, AddApiRequest);
					        }else if(TutorialManager.IsStep42_44BattleStart() && CurrentQuestIsFinalBattleQuest(battleSelectedModel)){
					            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step42_44BattleEnd, AddApiRequest);
					        }else if(TutorialManager.IsStep45_47BattleStart() && CurrentQuestIsFinalBattleQuest(battleSelectedModel)){
					            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step45_47BattleEnd, AddApiRequest);
					        }else if(TutorialManager.IsStep48_50BattleStart() && CurrentQuestIsFinalBattleQuest(battleSelectedModel)){
					            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step48_50BattleEnd, AddApiRequest);
					        }else if(TutorialManager.IsStep51_52BattleStart() && CurrentQuestIsFinalBattleQuest(battleSelectedModel)){
					            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step51_52BattleEnd, AddApiRequest);
					        }else if(TutorialManager.IsStep53_55BattleStart() && CurrentQuestIsFinalBattleQuest(battleSelectedModel)){
					            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step53_55BattleEnd, AddApiRequest);
					        }else if(TutorialManager.IsStep56_58BattleStart() && CurrentQuestIsFinalBattleQuest(battleSelectedModel)){
					            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step56_58BattleEnd, AddApiRequest);
					        }else if(TutorialManager.IsStep59_61BattleStart() && CurrentQuestIsFinalBattleQuest(battleSelectedModel)){
					            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step59_61BattleEnd, AddApiRequest);
					        }else if(TutorialManager.IsStep62_64BattleStart() && CurrentQuestIsFinalBattleQuest(battleSelectedModel)){
					            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step62_64BattleEnd, AddApiRequest);
					        }
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// 現在実行しているクエストが最終バトルクエストかどうか
	/// </summary>
	bool CurrentQuestIsFinalBattleQuest(BattleSelectedModel bsm) {
		// Finds the selected quest in the stored quest list and compares the step id with
		// totalStep. For example, questStepId 3 in a quest with totalStep 3 gives true. A missing
		// list or an unknown quest id gives false.
		QuestDataModel[] quests = DataBase.Instance.GetModel<QuestDataModel[]>();
		if(quests != null) {
			foreach(var quest in quests) {
				if(bsm.questId == quest.questId) {
					if(bsm.questStepId == quest.totalStep) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// 現在実行しているクエストがメインストーリークエストかどうか
	/// </summary>
	bool CurrentQuestIsMainStoryQuest(BattleSelectedModel bsm) {
		// This is true only when a stored quest has the same id and the MainStory type. It is
		// false when no quest list is stored.
		QuestDataModel[] quests = DataBase.Instance.GetModel<QuestDataModel[]>();
		if(quests != null) {
			foreach(var quest in quests) {
				if(bsm.questId == quest.questId && quest.eQuestType == EquestType.MainStory) {
					return true;
				}
			}
		}
		return false;
	}

	// 取得アイテムデータが返ってきたら読み込み
	void OnReceiveBattleEffect(BattleEffectModel battleEffect) {

		// Runs when the result response arrives. It first flags the stored unit list, if there is
		// one, so that list gets fetched through its API again.
		UnitListModel unitListModelTmp = DataBase.Instance.GetModel<UnitListModel>();
		if (unitListModelTmp != null) {
			unitListModelTmp.needGetApi = true;
		}

		// Texture names are gathered by item type: type 1 becomes a .png unit icon and type 8 a
		// .jpg material image. Each name is added once, so two drops with image "a" add a single
		// "a.png".
		if(battleEffect.obtainedItems != null) {

			var unitList = new List<string>();
			var itemList = new List<string>();
			
			foreach(var i in battleEffect.obtainedItems) {
				if(i.itemType == 1) {
					if(!unitList.Contains(i.unitImg + ".png")) {
						unitList.Add(i.unitImg + ".png");
					}
				}else if(i.itemType == 8) {
					if(!itemList.Contains(i.unitImg + ".jpg")) {
						itemList.Add(i.unitImg + ".jpg");
					}
				}
			}

			// Each list is queued only when it has at least one name.
			if(unitList.Count > 0) {
				AddTextureList("unit/icon", unitList, false);
			}
			if(itemList.Count > 0) {
				AddTextureList("item/material", itemList, false);
			}
		}

		//コンペモードランキング報酬用
		if(battleEffect.rankingData != null) {
			// Leader icons from the ranking are added without removing duplicates, and this list
			// is queued even when it is empty.
			var unitList = new List<string>();
			foreach(var i in battleEffect.rankingData) {
				unitList.Add(i.leaderUnit.img + ".png");
			}
			AddTextureList("unit/icon", unitList, false);
		}


		//ユニットストーリーのカットイン画像
		if(battleEffect.unitStoryMst != null) {
			// Cut-in images for unit stories go to their own folder and are queued only when there
			// is at least one.
			var cutinUnitList = new List<string>();
			foreach(var i in battleEffect.unitStoryMst) {
				cutinUnitList.Add(i.unitImg + ".png");
			}
			if(cutinUnitList.Count > 0) {
				AddTextureList("unit/cutin", cutinUnitList, false);
			}
		}
	}

	// エラーが返ってきた場合
	void onErrorReceiveBattleEffect(MsgPackDataHeader header) {

		// Dataにエラー情報を保存する
		BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
		// The stored error model is reused, or a new one is created when none exists, and its
		// header is replaced.
		OnErrorModel onErrorModel = DataBase.Instance.GetModel<OnErrorModel>();
		if(onErrorModel == null) {
			onErrorModel = UnityEngine.ScriptableObject.CreateInstance<OnErrorModel>();
		}
		onErrorModel.header = header;
		// Only daily and competition battles set a category. Other types keep whatever category
		// the reused model already had.
		if(battleSelectedModel.battleType == BattleType.Daily) {		// デイリーの場合だけエラーの表示場所を変える
			onErrorModel.category = OnErrorModel.ErrorCategory.EventQuest;
		}
		if(battleSelectedModel.battleType == BattleType.Competition) {		// コンペイトルのの場合だけエラーの表示場所を変える
			onErrorModel.category = OnErrorModel.ErrorCategory.CompetitionQuest;
		}
		DataBase.Instance.SetModel<OnErrorModel>(onErrorModel);
	}
}
