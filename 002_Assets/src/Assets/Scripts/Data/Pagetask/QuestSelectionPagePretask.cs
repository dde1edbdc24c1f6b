/*
 * Loads the quest list for areaId and, unless noUserAPI is set, fresh user data. It also queues
 * the BGM of the selected field. When the quest list arrives, reward icons and quest backgrounds
 * are gathered into sets and queued as textures. BattleSelectedModel.selectedIndex is set to 0 at
 * start and -1 on receipt. If questId is positive, it is then set to that quest's position within
 * quests of the same type and difficulty.
 */
using System.Collections.Generic;

public class QuestSelectionPagePretask : ConnectionTask
{
	/// <summary>
	/// Sets, so an image shared by several quests or steps is queued only once.
	/// </summary>
	private HashSet<string> unitIconImages = new HashSet<string>();
	private HashSet<string> materiaIconImages = new HashSet<string>();
	private HashSet<string> unitQuestImages = new HashSet<string>();
	private HashSet<string> bgQuestImages = new HashSet<string>();
	private int areaId;
	private bool noUserAPI;
	private int questId;

	public QuestSelectionPagePretask(int areaId, bool noUserAPI = false, int questId = 0)
	{
		this.areaId = areaId;
		this.noUserAPI = noUserAPI;
		this.questId = questId;
	}

	public override void OnStartConnection()
	{
		Singleton<DataBase>.Instance.DeleteModel<QuestDataModel[]>();
		base.GetData<QuestQuestRequest, QuestDataModel[]>(onReceiveQuestList, false).SetAreaId(areaId);
		// Passing noUserAPI as true keeps the stored user data and skips its request.
		if (!noUserAPI) {
			Singleton<DataBase>.Instance.DeleteModel<UserDataModel>();
			base.GetData<UserRequest, UserDataModel>(null, false);
		}
		BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
		battleSelectedModel.selectedIndex = 0;

		//BGM
		if(Singleton<DataBase>.Instance.GetModel<FieldSummaryModel[]>() != null)
		{
			List<string> soundList = new List<string>();
			// fieldId is 1-based here, so fieldId 3 reads the array element at index 2.
			soundList.Add(Singleton<DataBase>.Instance.GetModel<FieldSummaryModel[]>()[battleSelectedModel.fieldId - 1].bgm);

			base.AddAssetbundleList("bgm", soundList, false, false);
		}

		// 最初のマップ終了後はカットイン用アトラスを削除しない
		if (TutorialManager.IsReleaseFirstMapEnd()) {
			base.SetUnloadAssetBundleAll(false);
			base.SetUnloadTextureAll(false, false);
		}
	}

	private void onReceiveQuestList(QuestDataModel[] model)
	{
		foreach (QuestDataModel m in model) {
			// クエストクリア報酬
			if (m.clearCompReward.itemType == (int)ItemInfo.ItemType.UNIT) {
				unitIconImages.Add(m.clearCompReward.unitImg + ".png");
			} else if (m.clearCompReward.itemType == (int)ItemInfo.ItemType.EVOLUTION_MATERIAL ||
			           m.clearCompReward.itemType == (int)ItemInfo.ItemType.EVOLUTION_MATERIAL_NG) {
				materiaIconImages.Add(m.clearCompReward.unitImg + ".jpg");
			}

			// クエスト背景
			if (m.eQuestType == EquestType.UnitQuest) {
				unitQuestImages.Add(m.unitImg + ".png");
			}

			foreach (QuestStepDataModel s in m.steps) {
				// ステップ報酬
				foreach (RewardDataModel r in s.obtainableItem) {
					if (r.itemType == (int)ItemInfo.ItemType.UNIT) {
						unitIconImages.Add(r.unitImg + ".png");
					} else if (r.itemType == (int)ItemInfo.ItemType.EVOLUTION_MATERIAL ||
					           r.itemType == (int)ItemInfo.ItemType.EVOLUTION_MATERIAL_NG) {
						materiaIconImages.Add(r.unitImg + ".jpg");
					}
				}
			}
			
			// クエスト背景
			if (m.bgName != null) {
				bgQuestImages.Add(m.bgName + ".jpg");
			}
		}
		base.AddTextureList("unit/icon", new List<string>(unitIconImages), false);
		base.AddTextureList("item/material", new List<string>(materiaIconImages), false);
		base.AddTextureList("unit/quest", new List<string>(unitQuestImages), false);
		base.AddTextureList("bg/quest", new List<string>(bgQuestImages), false);

		// ステートの制御をここで行っています
		BattleSelectedModel battleSelectedModel = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
		// -1 means no quest is preselected. It only changes when a positive questId was passed in.
		battleSelectedModel.selectedIndex = -1;
		if (questId > 0) {
			// The array is read back from the DataBase rather than taken from the callback
			// argument.
			QuestDataModel[] qdm = Singleton<DataBase>.Instance.GetModel<QuestDataModel[]>();
			battleSelectedModel.selectedIndex = getQuestSelectedIndex(qdm, questId);
			// If several entries share questId, the last match supplies areaName and questId.
			foreach (QuestDataModel m in qdm) {
				if (m.questId == questId) {
					battleSelectedModel.areaName = m.areaName;
					battleSelectedModel.questId = m.questId;
				}
			}
		}
		Singleton<DataBase>.Instance.SetModel<BattleSelectedModel>(battleSelectedModel);
	}

	/// <summary>
	/// Returns the target's position counted only among quests of the same type (free event quests
	/// count as free quests) and the same difficulty. Example: [A free normal, B free-event normal,
	/// C free hard, D free normal = target] gives A→0, B→1, C skipped, D returns 2.
	/// </summary>
	private int getQuestSelectedIndex( QuestDataModel[] qdm, int selectedQuestId ){
		QuestDataModel data = null;
		foreach(QuestDataModel m in qdm){
			if(m.questId == questId){
				data = m;
				break;
			}
		}

		// An unknown quest ID yields index 0.
		if(data == null){
			// ここに来ることはないと思う。。。
			return 0;
		}

		EquestType targetQuestType = transQuestType(data.eQuestType);
		int i = 0;
		foreach(QuestDataModel m in qdm){
			EquestType questType = transQuestType(m.eQuestType);
			if(targetQuestType != questType || data.eQuestDifficultyLevel != m.eQuestDifficultyLevel){
				continue;
			}

			if(m.questId == questId){
				return i;
			}

			i++;
		}
		// いない
		return 0;
	}

	// フリーイベントクエストの場合にノーマルフリクエに変換する
	private EquestType transQuestType(EquestType questType)
	{
		if (questType == EquestType.FreeEventQuest) {
			return EquestType.FreeQuest;
		}
		return questType;
	}
}
