/*
 * Turns the server's battle model into data ready to spawn. SetFromOnlineData reads the type,
 * assets and parties, then fills one enemy layout chosen by type. Normal battles get waves and
 * boss battles get one giant boss. Competition and joint battles get enemies grouped by appear
 * distance, plus a flat list of them all. Each unit becomes a prefab plus parameters through
 * ToParameter, which patches the server's parameter object with the list values. The array fields
 * start empty, so the unused layouts read as zero-length, while giantBoss stays null outside boss
 * battles.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトル開始データ。サーバーのバトルデータ(BattleDataModel)から、
/// ダウンロード済みのアセットバンドルのプレハブとユニットのパラメータを組み立てる
/// </summary>
public class BattleStartData
{
	public class WaveData
	{
		public BattleUnitData[] enemies;
		public ItemData[] dropItems;
		public BattleUnitData optionalEnemy;
		public float optionalEnemyAppearProbability;
	}

	public BattleType battleType;
	public bool canAutoBattle;
	public BattleSettingData setting = new BattleSettingData();
	public GameObject stage;
	public AudioClip bgm;
	public AudioClip bossBgm;
	public UnitSkillCommand[] playerSkills;

	public BattleUnitData[] players = new BattleUnitData[0];
	public BattleUnitData[] friendParty1 = new BattleUnitData[0];
	public BattleUnitData[] friendParty2 = new BattleUnitData[0];
	public BattleUnitData[] pvpEnemies = new BattleUnitData[0];
	public WaveData[] waves = new WaveData[0];
	public BattleBossData giantBoss;

	// 期間限定モード: 出現距離ごとの敵(強制出現とそれ以外)
	public SortedDictionary<int, List<BattleUnitData_SpEnemy>> appearEnemyList = new SortedDictionary<int, List<BattleUnitData_SpEnemy>>();
	public SortedDictionary<int, List<BattleUnitData_SpEnemy>> forceAppearEnemyList = new SortedDictionary<int, List<BattleUnitData_SpEnemy>>();
	public BattleUnitData_SpEnemy[] enemyLoop = new BattleUnitData_SpEnemy[0];
	public FriendDistanceModel[] friendDistance = new FriendDistanceModel[0];
	public CompetitionQuestTargetDistanceModel[] distanceReward = new CompetitionQuestTargetDistanceModel[0];

	public int waveCount
	{
		get { return waves.Length; }
	}

	public void SetFromOnlineData(BattleDataModel model, bool isTutorial = false)
	{
		battleType = (BattleType)model.battleType;
		// Tutorials never allow auto battle, whatever the server sends.
		canAutoBattle = model.canAutoBattle && !isTutorial;
		if (model.setting != null)
		{
			// A missing setting keeps the default BattleSettingData.
			setting = model.setting;
		}
		playerSkills = model.skill;

		stage = AssetbundleListModel.getAssetBundle<GameObject>(model.stageCategory, model.stageName);
		bgm = AssetbundleListModel.getAssetBundle<AudioClip>(model.bgmCategory, model.bgmName);
		// Without a boss music name, bossBgm stays null.
		if (!string.IsNullOrEmpty(model.bossBgmName))
		{
			bossBgm = AssetbundleListModel.getAssetBundle<AudioClip>(model.bgmCategory, model.bossBgmName);
		}

		// サーバーはリーダーから順に並べるので、クライアントの配置(後ろから)に並べ替える
		int partyUnitCount = (battleType == BattleType.Joint || battleType == BattleType.Pvp || battleType == BattleType.Tower) ? 3 : 4;
		players = ToClientOrder(model.partyUnit, partyUnitCount, FriendType.None);
		pvpEnemies = ToClientOrder(model.enemyPartyUnit, partyUnitCount, FriendType.None);
		// Only the first two friend parties are read, tagged FromParty1 and FromParty2.
		if (model.friendParty != null)
		{
			if (model.friendParty.Length > 0)
			{
				friendParty1 = ToUnitDatas(model.friendParty[0].friendUnit, FriendType.FromParty1);
			}
			if (model.friendParty.Length > 1)
			{
				friendParty2 = ToUnitDatas(model.friendParty[1].friendUnit, FriendType.FromParty2);
			}
		}
		if (model.friendDistance != null)
		{
			friendDistance = model.friendDistance;
		}
		if (model.distanceReward != null)
		{
			distanceReward = model.distanceReward;
		}

		// Competition and Joint share the distance-based layout, Boss gets the giant boss, and
		// every other type gets plain waves.
		switch (battleType)
		{
		case BattleType.Competition:
		case BattleType.Joint:
			SetSpModeEnemies(model.wave);
			break;
		case BattleType.Boss:
			SetGiantBoss(model.wave);
			break;
		default:
			SetWaves(model.wave, isTutorial);
			break;
		}
	}

	private void SetWaves(BattleWaveModel[] waveModels, bool isTutorial)
	{
		if (waveModels == null)
		{
			return;
		}
		waves = new WaveData[waveModels.Length];
		for (int i = 0; i < waveModels.Length; i++)
		{
			BattleWaveModel w = waveModels[i];
			WaveData wave = new WaveData();
			wave.enemies = ToUnitDatas(w.enemy, FriendType.None);
			wave.dropItems = w.dropItems;
			OptionalEnemy optional = w.optionalEnemy;
			// Optional enemies are skipped in tutorials and when the master ID is zero or less.
			// This overload takes the parameter as given, so the master ID is set on it here.
			if (!isTutorial && optional != null && optional.enemyMstId > 0)
			{
				wave.optionalEnemy = ToUnitData(optional.category, optional.name, optional.parameter, FriendType.None);
				wave.optionalEnemy.parameter.masterId = optional.enemyMstId;
				wave.optionalEnemyAppearProbability = optional.appearProbability;
			}
			waves[i] = wave;
		}
	}

	private void SetGiantBoss(BattleWaveModel[] waveModels)
	{
		// At least one wave with one enemy is needed, or giantBoss stays null; only the first
		// enemy of the first wave becomes the boss.
		if (waveModels == null || waveModels.Length == 0 || ArrayUtility.IsNullOrEmpty(waveModels[0].enemy))
		{
			return;
		}
		PartyUnitDetailModel boss = waveModels[0].enemy[0];
		giantBoss = new BattleBossData();
		giantBoss.prefab = AssetbundleListModel.getAssetBundle<GameObject>(boss.category, boss.name);
		giantBoss.parameter = ToParameter(boss, FriendType.None);
		// ボス戦はウェーブを数えない(waveCount 0 で討伐が勝利)。ウェーブのドロップはボスが持つ
		if (ArrayUtility.IsNullOrEmpty(giantBoss.parameter.dropItems))
		{
			// Drops set on the boss itself win over the wave's drops.
			giantBoss.parameter.dropItems = waveModels[0].dropItems;
		}
	}

	private void SetSpModeEnemies(BattleWaveModel[] waveModels)
	{
		if (waveModels == null)
		{
			return;
		}
		List<BattleUnitData_SpEnemy> all = new List<BattleUnitData_SpEnemy>();
		foreach (BattleWaveModel w in waveModels)
		{
			// Each wave joins the forced or the normal table under its appear distance, and waves
			// with the same distance share one group. For example, two non-forced waves at 100
			// both fill appearEnemyList[100]. Both tables keep their distances in ascending order.
			var list = w.forceAppear ? forceAppearEnemyList : appearEnemyList;
			List<BattleUnitData_SpEnemy> group;
			if (!list.TryGetValue(w.appearDistance, out group))
			{
				group = new List<BattleUnitData_SpEnemy>();
				list[w.appearDistance] = group;
			}
			// A wave with no enemy array still creates its empty group.
			foreach (PartyUnitDetailModel e in w.enemy ?? new PartyUnitDetailModel[0])
			{
				BattleUnitData_SpEnemy data = new BattleUnitData_SpEnemy();
				data.prefab = AssetbundleListModel.getAssetBundle<GameObject>(e.category, e.name);
				data.parameter = ToParameter(e, FriendType.None);
				data.level = e.unitLevel;
				// Each of these enemies starts with a growing parameter of 1.0 and the level from
				// the server.
				data.growingParameter = 1.0;
				data.appearDistance = w.appearDistance;
				data.forceAppear = w.forceAppear;
				group.Add(data);
				all.Add(data);
			}
		}
		// enemyLoop holds every enemy of both tables in wave order.
		enemyLoop = all.ToArray();
	}

	private static BattleUnitData[] ToClientOrder(PartyUnitDetailModel[] units, int partyUnitCount, FriendType friendType)
	{
		if (units == null)
		{
			return new BattleUnitData[0];
		}
		// The result has at least partyUnitCount slots, and each unit goes to the slot
		// GetClientUnitIndex gives for its server index. Null entries or ones with unitDataId ≤ 0
		// leave null slots, so two units in a four-slot party give four entries, two of them null.
		BattleUnitData[] result = new BattleUnitData[Mathf.Max(units.Length, partyUnitCount)];
		for (int i = 0; i < units.Length; i++)
		{
			if (units[i] == null || units[i].unitDataId <= 0)
			{
				continue;
			}
			// 助っ人のユニット
			FriendType type = units[i].isPartnerUnit ? FriendType.Helper : friendType;
			result[BattleDataModel.GetClientUnitIndex(i, partyUnitCount)] = ToUnitData(units[i], type);
		}
		return result;
	}

	private static BattleUnitData[] ToUnitDatas(PartyUnitDetailModel[] units, FriendType friendType)
	{
		if (units == null)
		{
			return new BattleUnitData[0];
		}
		// Unlike ToClientOrder, the server's order and length are kept, and null entries stay
		// null.
		BattleUnitData[] result = new BattleUnitData[units.Length];
		for (int i = 0; i < units.Length; i++)
		{
			result[i] = units[i] == null ? null : ToUnitData(units[i], friendType);
		}
		return result;
	}

	private static BattleUnitData ToUnitData(PartyUnitDetailModel unit, FriendType friendType)
	{
		return ToUnitData(unit.category, unit.name, ToParameter(unit, friendType), friendType);
	}

	private static BattleUnitData ToUnitData(string category, string name, BattleUnitParameter parameter, FriendType friendType)
	{
		BattleUnitData data = new BattleUnitData();
		data.prefab = AssetbundleListModel.getAssetBundle<GameObject>(category, name);
		// A null parameter is replaced by a default one, and friendType is written over whatever
		// the parameter held.
		data.parameter = parameter ?? new BattleUnitParameter();
		data.parameter.friendType = friendType;
		return data;
	}

	/// <summary>サーバーが送るユニットのバトルパラメータに、一覧の値(ID、HP、属性、リーダー)を合わせる</summary>
	private static BattleUnitParameter ToParameter(PartyUnitDetailModel unit, FriendType friendType)
	{
		// When the server sends a parameter, that same object is changed. hp and attribute are
		// replaced only by positive list values, so a list hp of 0 keeps the parameter's hp, and
		// name is filled only when the parameter has none.
		BattleUnitParameter p = unit.parameter ?? new BattleUnitParameter();
		p.masterId = unit.unitMstId;
		p.unitDataId = unit.unitDataId;
		p.isLeader = unit.isLeaderUnit;
		p.friendType = friendType;
		if (unit.hp > 0)
		{
			p.hp = unit.hp;
		}
		if (unit.attribute > 0)
		{
			p.attribute = (UnitBattleAttribute)unit.attribute;
		}
		if (string.IsNullOrEmpty(p.name))
		{
			p.name = unit.name;
		}
		return p;
	}
}
