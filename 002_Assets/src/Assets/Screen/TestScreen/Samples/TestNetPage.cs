/*
 * Tests network pre-tasks. Each new SampleNetPreTask writes fixed quest and party ids into the
 * battle selection model and queues a battle-data request built from them, plus two banner
 * textures. On a successful response it stores the battle data and queues asset bundles for the
 * BGM, the stage and the units, grouped by category. TestNetPage draws buttons that pass a fresh
 * pre-task to the page switch manager for a page switch, a scene switch, or a standalone run
 * paired with a scene switch. After any of those three, it hides its own GUI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using MsgPack;
using MsgPack.Serialization;
using Daldatra;
using UnityEngine.SocialPlatforms;

public class SampleNetPreTask : ConnectionTask
{

	/// <summary>
	/// All setup runs in the constructor, so creating the task already sets the selection fields.
	/// The query reads those fields back, giving quest_id=10001, quest_step_id=1 and
	/// party_data_id=141.
	/// </summary>
	public SampleNetPreTask()
    {
		uiType = UIType.Overlay;
		retryType = RetryType.Default;
		BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
		battleSelectedModel.battleType = BattleType.Normal;
		battleSelectedModel.questId = 10001;
		battleSelectedModel.questStepId = 1;
		battleSelectedModel.partyDataId = 141;

		var req = MsgPackDataAPI.CreateConnection<BattleDataRes>(
			"/battle/get_battle_data" +
			"?quest_id=" + battleSelectedModel.questId +
			"&quest_step_id=" + battleSelectedModel.questStepId +
			"&party_data_id=" + battleSelectedModel.partyDataId, 
			( res ) => OnReceiveBattleData( res ) );
		AddApiRequest(req);

		List<string> textureList = new List<string>
		{
			"banner_main01.png",
			"banner_sub01.png",
		};
		AddTextureList("banner", textureList);
	}

	/// <summary>
	/// Request callback. Bundle collection happens only after a successful header, and it reads the
	/// model back from DataBase rather than from res.
	/// </summary>
	void OnReceiveBattleData( BattleDataRes res )
	{
		Debug.Log("OnReceiveBattleData!!!");
        if( res.header.IsSuccess() )
        {
            Singleton<DataBase>.Instance.SetModel<BattleDataModel>( res.battleData );
			//バトルに必要なAssetBundleを収集する
			collectBattleAssetBundle();
        }
        else
        {
            Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
        }
    }

	void collectBattleAssetBundle()
	{
		BattleDataModel battleDataModel = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();
		// When no model is stored, a localized error is logged and nothing is queued.
		if( battleDataModel == null )
		{
			Debug.LogError( Daldatra.Localization.getText("debug_13_22") ); 
			return;
		}

		//BGM
		List<String> singleAssetBundleNameList = new List<String>();
		Debug.Log("AssetBundle BGM: " + battleDataModel.bgmName);
		singleAssetBundleNameList.Add(battleDataModel.bgmName);
		// BGM and stage each get a one-name list under their own category, kept outside the unit
		// map.
		AddAssetbundleList(battleDataModel.bgmCategory, singleAssetBundleNameList);

		//背景
		List<String> stageAssetBundleNameList = new List<String>();
		Debug.Log("AssetBundle Stage: " + battleDataModel.stageName);
		stageAssetBundleNameList.Add(battleDataModel.stageName);
		AddAssetbundleList(battleDataModel.stageCategory, stageAssetBundleNameList);

		//ユニット系
		Dictionary<String, HashSet<String>> unitAssetbundleMap = new Dictionary<String, HashSet<String>>();

		//party
		if( battleDataModel.partyUnit != null )
		{
			foreach( var party in battleDataModel.partyUnit )
			{
				// Party entries with unitDataId 0 or below are skipped, and friend units below are
				// filtered the same way.
				if( party.unitDataId <= 0 )
				{
					continue;
				}
				// Gets or creates the category's set. The HashSet drops repeats, so two units
				// named A in category C queue A once.
				HashSet<String> list;
				if(unitAssetbundleMap.ContainsKey( party.category ))
				{
					list = unitAssetbundleMap[party.category];
				}
				else
				{
					list = new HashSet<String>();
					unitAssetbundleMap.Add(party.category, list);
				}
				Debug.Log("AssetBundle PartyUnit: " + party.name);
				list.Add(party.name);
			}
		}

		//wave
		if( battleDataModel.wave != null )
		{
			foreach( var wave in battleDataModel.wave )
			{
				// Regular enemies have no id check, so every listed enemy is added.
				foreach( var enemy in wave.enemy )
				{
					HashSet<String> list;
					if(unitAssetbundleMap.ContainsKey( enemy.category ))
					{
						list = unitAssetbundleMap[enemy.category];
					}
					else
					{
						list = new HashSet<String>();
						unitAssetbundleMap.Add(enemy.category, list);
					}
					Debug.Log("AssetBundle EnemyUnit: " + enemy.name);
					list.Add(enemy.name);
				}

				//選択式の敵
				OptionalEnemy optionalEnemy = wave.optionalEnemy;
				// The optional enemy is added only when its enemyMstId is above 0.
				if( optionalEnemy.enemyMstId > 0 )
				{
					HashSet<String> list;
					if(unitAssetbundleMap.ContainsKey( optionalEnemy.category ))
					{
						list = unitAssetbundleMap[optionalEnemy.category];
					}
					else
					{
						list = new HashSet<String>();
						unitAssetbundleMap.Add(optionalEnemy.category, list);
					}
					Debug.Log("AssetBundle OptionalEnemyUnit: " + optionalEnemy.name);
					list.Add(optionalEnemy.name);
				}				
			}
		}

		//friend
		if( battleDataModel.friendParty != null )
		{
			foreach( var party in battleDataModel.friendParty )
			{
				foreach( var friend in party.friendUnit )
				{
					if( friend.unitDataId <= 0 )
					{
						continue;
					}
					HashSet<String> list;
					if(unitAssetbundleMap.ContainsKey( friend.category ))
					{
						list = unitAssetbundleMap[friend.category];
					}
					else
					{
						list = new HashSet<String>();
						unitAssetbundleMap.Add(friend.category, list);
					}
					Debug.Log("AssetBundle FriendUnit: " + friend.name);
					list.Add(friend.name);
				}
			}
		}

		//具体を展開する
		foreach( var keyValue in unitAssetbundleMap )
		{
			string category = keyValue.Key;
			HashSet<String> list = keyValue.Value;
			// Makes one AddAssetbundleList call per category with its deduplicated names, in the
			// Dictionary's enumeration order.
			List<String> assetBundleNameList = list.ToList<String>();
			AddAssetbundleList(category, assetBundleNameList);
		}
	}
}

public class TestNetPage : PageRoot
{
	private string NetState;

	#region 標準メソッド
	void Start ()
	{
	}
	
	void Update ()
	{
	}

	/// <summary>
	/// Cleared by each switch or pre-task button. Once it is false, OnGUI returns at once, so no
	/// further buttons or label appear.
	/// </summary>
	private bool GUI_FLAG = true;
	void OnGUI () {
		if(!GUI_FLAG)
		{
			return;
		}


		if(GUI.Button(new Rect(0,0,300,50), "back to index"))
		{
			// シーン切り替え
			Singleton<PageLoader>.Instance.CleanLoad("index_page");
		}
		if(GUI.Button(new Rect(0,50,300,50), "to asset bundle test"))
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage("testAssetBundle_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new SampleNetPreTask());
			GUI_FLAG = false;
		}

		if(GUI.Button(new Rect(0,110,300,50), "to battle test"))
		{
			Singleton<PageSwitchManager>.Instance.SwitchScene("battle_scene", "battle_page", PageSwitchManager.Effect.Loading, new SampleNetPreTask());
			GUI_FLAG = false;
		}
				
		if(GUI.Button(new Rect(0,170,300,50), "to battle test(only pretask test)"))
		{
			// Runs the pre-task by itself with the PretaskNone effect. The lambda passed with it
			// switches scene with a null pre-task.
			Singleton<PageSwitchManager>.Instance.RunPreTask(new SampleNetPreTask(), () => {
				Debug.Log("only pretask test finish!!!!");
				Singleton<PageSwitchManager>.Instance.SwitchScene("battle_scene", "battle_page", PageSwitchManager.Effect.Loading, null);
			}, PageSwitchManager.Effect.PretaskNone);
			GUI_FLAG = false;
		}

		GUI.Label(new Rect(100,  100,300,  50),NetState);
		
	}

	static Action nh;
	#endregion

}
