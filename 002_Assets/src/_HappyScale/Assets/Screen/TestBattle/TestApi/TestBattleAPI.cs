/*
 * Test harness for battle, continue, submit and friend server calls. Each public bool is a
 * one-shot trigger that Update checks every frame, clears, and turns into a single request with
 * hard-coded parameters. Most requests carry their parameters in a query string. The battle result
 * instead builds a BattleResultReq from a fully populated BattleResultModel and sends it through
 * CreatePostConnection. The response handlers share one shape: on a successful header they store
 * the payload in DataBase under its model type, and otherwise they log the status and error
 * message.
 */
using UnityEngine;
using Daldatra;

public class TestBattleAPI : MonoBehaviour 
{
	/// <summary>
	/// Each block clears its flag before starting the request, so one set yields one request.
	/// Blocks run top to bottom, so several flags set in the same frame fire in this order.
	/// </summary>
	void Update()
	{

		// バトル協力者情報取得
		if( getPartners )
		{
			getPartners = false;
			// Uses fixed quest_id=1 and quest_step_id=1. The reply's partnerList is stored as a
			// BattlePartnerModel array.
			string query = "/battle/search_partners?quest_id=1&quest_step_id=1";
			var req = MsgPackDataAPI.CreateConnection<BattlePartnersRes>(
				query,
				( res ) => OnReceiveBattlePartnersInfo( res ) );
			Singleton<APIManager>.Instance.StartConnection(req);
		}

		// パーティ情報取得
		if( getParties )
		{
			getParties = false;
			// Uses a fixed partner uid and leader unit data id. Success stores partyList as a
			// PartyModel array.
			string query = "/battle/get_parties?partner_uid=55&partner_leader_unit_data_id=6";
			var req = MsgPackDataAPI.CreateConnection<PartyRes>(
				query,
				( res ) => OnReceiveBattlePartiesInfo( res ) );
			Singleton<APIManager>.Instance.StartConnection(req);
		}

		// バトルデータ情報取得
		if( getBattleData )
		{
			getBattleData = false;
			// Same battle-data query shape as SampleNetPreTask's, but with party_data_id 136.
			string query = "/battle/get_battle_data?quest_id=10001&quest_step_id=1&party_data_id=136";
			var req = MsgPackDataAPI.CreateConnection<BattleDataRes>(
				query,
				( res ) => OnReceiveBattleData( res ) );
			Singleton<APIManager>.Instance.StartConnection(req);
		}

		// バトル結果報告
		if( setBattleResult )
		{
			setBattleResult = false;

			// The report and its nested entries are ScriptableObjects, which Unity creates through
			// CreateInstance rather than new.
			BattleResultModel reportModel = ScriptableObject.CreateInstance<BattleResultModel>();
			// This is long.MaxValue, the largest signed 64-bit value.
			reportModel.battleId			            	= 9223372036854775807;
			reportModel.questId				                = 1;
			reportModel.questStepId							= 1;
			reportModel.partyDataId                         = 1;
			reportModel.unitGainExp							= 200;
			reportModel.strengthenPoint						= 150;
			reportModel.win 								= true;
			reportModel.isFinishedByEsoteric				= true;
			reportModel.combo 								= 124;
			reportModel.damage 				                = 123400;
			// Array lengths match the entries filled below: two items, five unit statuses and one
			// optional enemy. A slot left unfilled would stay null.
			reportModel.getItem								= new GetItemModel[2];
			
			reportModel.getItem[0]							= ScriptableObject.CreateInstance<GetItemModel>();
			reportModel.getItem[0].dropItemMstId = 1;
			reportModel.getItem[0].itemType = 3;
			reportModel.getItem[0].itemId = 1;

			reportModel.getItem[1]							= ScriptableObject.CreateInstance<GetItemModel>();
			reportModel.getItem[1].dropItemMstId = 3;	
			reportModel.getItem[1].itemType = 5;
			reportModel.getItem[1].itemId = 500;

			reportModel.unitStatus						= new PartyUnitStatusModel[5];

			// Slot 0 has isLeaderUnit true and slot 4 has isPartnerUnit true; slots 1 to 3 have
			// both flags false.
			reportModel.unitStatus[0]					= ScriptableObject.CreateInstance<PartyUnitStatusModel>();
			reportModel.unitStatus[0].unitMstId			= 1003;
			reportModel.unitStatus[0].unitDataId		= 3;
			reportModel.unitStatus[0].isLeaderUnit		= true;
			reportModel.unitStatus[0].isPartnerUnit			= false;
			reportModel.unitStatus[0].unitLevel			= 1;
			reportModel.unitStatus[0].wasDied			= false;
			reportModel.unitStatus[0].superSkillCount = 15;
			reportModel.unitStatus[0].esotericSkillCount = 21;
						
			reportModel.unitStatus[1]					= ScriptableObject.CreateInstance<PartyUnitStatusModel>();
			reportModel.unitStatus[1].unitMstId			= 1002;
			reportModel.unitStatus[1].unitDataId		= 2;
			reportModel.unitStatus[1].isLeaderUnit		= false;
			reportModel.unitStatus[1].isPartnerUnit			= false;
			reportModel.unitStatus[1].unitLevel			= 1;
			reportModel.unitStatus[1].wasDied			= false;
			reportModel.unitStatus[1].superSkillCount = 34;
			reportModel.unitStatus[1].esotericSkillCount = 12;

			reportModel.unitStatus[2]					= ScriptableObject.CreateInstance<PartyUnitStatusModel>();
			reportModel.unitStatus[2].unitMstId			= 1004;
			reportModel.unitStatus[2].unitDataId		= 4;
			reportModel.unitStatus[2].isLeaderUnit		= false;
			reportModel.unitStatus[2].isPartnerUnit			= false;
			reportModel.unitStatus[2].unitLevel			= 7;
			reportModel.unitStatus[2].wasDied			= false;
			reportModel.unitStatus[2].superSkillCount = 45;
			reportModel.unitStatus[2].esotericSkillCount = 65;
			
			reportModel.unitStatus[3]					= ScriptableObject.CreateInstance<PartyUnitStatusModel>();
			reportModel.unitStatus[3].unitMstId			= 1001;
			reportModel.unitStatus[3].unitDataId		= 1;
			reportModel.unitStatus[3].isLeaderUnit		= false;
			reportModel.unitStatus[3].isPartnerUnit			= false;
			reportModel.unitStatus[3].unitLevel			= 1;
			reportModel.unitStatus[3].wasDied			= false;
			reportModel.unitStatus[3].superSkillCount = 124;
			reportModel.unitStatus[3].esotericSkillCount = 19;

			reportModel.unitStatus[4]					= ScriptableObject.CreateInstance<PartyUnitStatusModel>();
			// unitMstId 1003 repeats from slot 0, with unitDataId 6 instead of 3.
			reportModel.unitStatus[4].unitMstId			= 1003;
			reportModel.unitStatus[4].unitDataId		= 6;
			reportModel.unitStatus[4].isLeaderUnit		= false;
			reportModel.unitStatus[4].isPartnerUnit			= true;
			reportModel.unitStatus[4].unitLevel			= 1;
			reportModel.unitStatus[4].wasDied			= false;
			reportModel.unitStatus[4].superSkillCount = 124;
			reportModel.unitStatus[4].esotericSkillCount = 19;
			
			reportModel.optionalEnemyStatus				= new OptionalEmenyStatus[1];
			reportModel.optionalEnemyStatus[0] = ScriptableObject.CreateInstance<OptionalEmenyStatus>();
			reportModel.optionalEnemyStatus[0].enemyMstId = 10004;
			reportModel.optionalEnemyStatus[0].exp = 12500;
			reportModel.optionalEnemyStatus[0].defeatOptionalEnemy = true;

			// Wraps the filled model. The post call pairs this request type with a BattleEffectRes
			// reply, whose battleEffect is stored on success.
			BattleResultReq requestData = new BattleResultReq( reportModel );
			var req = MsgPackDataAPI.CreatePostConnection<BattleResultReq, BattleEffectRes>(
				"/battle/battle_result",
				requestData,
				( res ) => OnReceiveBattleEffect( res ) );
			Singleton<APIManager>.Instance.StartConnection(req);
		}

		// バトルコンティニュー用データを通知するAPI
		if( getBattleContinueData )
		{
			getBattleContinueData = false;
			string query = "/battle/get_battle_continue_data";
			// Continue data and both continue actions all answer with BattleContinueRes and store
			// a BattleContinueModel on success.
			var req = MsgPackDataAPI.CreateConnection<BattleContinueRes>(
				query,
				( res ) => OnReceiveBattleContinueData( res ) );
			Singleton<APIManager>.Instance.StartConnection(req);
		}

		// コンティニュー：召喚石利用
		if( continueBySummonStone )
		{
			continueBySummonStone = false;
			// Both continue actions use the same fixed battle_id and the same callback.
			string query = "/battle/continue_by_summon_stone?battle_id=1728731";
			var req = MsgPackDataAPI.CreateConnection<BattleContinueRes>(
				query,
				( res ) => OnReceiveContinueBattle( res ) );
			Singleton<APIManager>.Instance.StartConnection(req);
		}
		// コンティニュー：購入フェイスブック
		if( continueByFacebook )
		{
			continueByFacebook = false;
			string query = "/battle/continue_by_facebook?battle_id=1728731";
			var req = MsgPackDataAPI.CreateConnection<BattleContinueRes>(
				query,
				( res ) => OnReceiveContinueBattle( res ) );
			Singleton<APIManager>.Instance.StartConnection(req);
		}

		// 通常SS記録取得
		if( canSubmitNormalSs )
		{
			canSubmitNormalSs = false;
			string query = "/battle/can_submit_normal_ss";
			// canSubmitNormalSs sends no parameters, and completedNormalSs adds sns_type=1. Both
			// share OnReceiveBattleNormalSubmit, which stores a BattleNormalSubmitModel array.
			var req = MsgPackDataAPI.CreateConnection<BattleNormalSubmitRes>(
				query,
				( res ) => OnReceiveBattleNormalSubmit( res ) );
			Singleton<APIManager>.Instance.StartConnection(req);
		}

		// 通常SS記録記録
		if( completedNormalSs )
		{
			completedNormalSs = false;
			string query = "/battle/completed_normal_ss?sns_type=1";
			var req = MsgPackDataAPI.CreateConnection<BattleNormalSubmitRes>(
				query,
				( res ) => OnReceiveBattleNormalSubmit( res ) );
			Singleton<APIManager>.Instance.StartConnection(req);
		}

		// 達成SS記録記録
		if( completedAchievementSs )
		{
			completedAchievementSs = false;
			// The string literals join into one query with two parameters.
			string query = "/battle/completed_achievement_ss"+
							"?battle_achievement_mst_id=1"+
							"&sns_type=1";
			// Typed as BaseMsgPackDataRes, and its handler stores nothing, so a success leaves no
			// trace.
			var req = MsgPackDataAPI.CreateConnection<BaseMsgPackDataRes>(
				query,
				( res ) => OnReceiveBattleAchievementSubmit( res ) );
			Singleton<APIManager>.Instance.StartConnection(req);
		}

		// フレンド申請
		if( applyFriend )
		{
			applyFriend = false;
			string query = "/friend/apply_friend?friend_uid=529";
			// Same as above: base response type, with nothing stored on success.
			var req = MsgPackDataAPI.CreateConnection<BaseMsgPackDataRes>(
				query,
				( res ) => OnReceiveApplyFriend( res ) );
			Singleton<APIManager>.Instance.StartConnection(req);
		}
	}
	
	/// <summary>
	/// On success stores partnerList in DataBase as a BattlePartnerModel array; on failure logs the
	/// status and error message.
	/// </summary>
	void OnReceiveBattlePartnersInfo( BattlePartnersRes res )
	{
		if( res.header.IsSuccess() )
		{
			Singleton<DataBase>.Instance.SetModel<BattlePartnerModel[]>( res.partnerList );
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
	}
	
	void OnReceiveBattlePartiesInfo( PartyRes res )
	{
		if( res.header.IsSuccess() )
		{
			Singleton<DataBase>.Instance.SetModel<PartyModel[]>( res.partyList );
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
	}

	/// <summary>
	/// Stores the battle data only. Unlike SampleNetPreTask's handler, it queues no asset bundles.
	/// </summary>
	void OnReceiveBattleData( BattleDataRes res )
	{
		if( res.header.IsSuccess() )
		{
			Singleton<DataBase>.Instance.SetModel<BattleDataModel>( res.battleData );
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
	}

	void OnReceiveBattleEffect( BattleEffectRes res )
	{
		if( res.header.IsSuccess() )
		{
			Singleton<DataBase>.Instance.SetModel<BattleEffectModel>( res.battleEffect );
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
	}

	void OnReceiveBattleContinueData( BattleContinueRes res )
	{
		if( res.header.IsSuccess() )
		{
			Singleton<DataBase>.Instance.SetModel<BattleContinueModel>( res.battleContinue );
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
	}

	/// <summary>
	/// Same body as OnReceiveBattleContinueData; it serves as the callback for the two continue
	/// actions.
	/// </summary>
	void OnReceiveContinueBattle( BattleContinueRes res )
	{
		if( res.header.IsSuccess() )
		{
			Singleton<DataBase>.Instance.SetModel<BattleContinueModel>( res.battleContinue );
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
	}
	
	void OnReceiveBattleNormalSubmit( BattleNormalSubmitRes res )
	{
		if( res.header.IsSuccess() )
		{
			Singleton<DataBase>.Instance.SetModel<BattleNormalSubmitModel[]>( res.battleNormalSubmit );
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
	}

	/// <summary>
	/// The success branch is empty, so only failures produce output.
	/// </summary>
	void OnReceiveBattleAchievementSubmit( BaseMsgPackDataRes res )
	{
		if( res.header.IsSuccess() )
		{
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
	}
	
	void OnReceiveApplyFriend( BaseMsgPackDataRes res )
	{
		if( res.header.IsSuccess() )
		{
		}
		else
		{
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
	}
	

	/// <summary>
	/// One-shot triggers, each read and cleared by Update. Set one to send its request on the next
	/// frame.
	/// </summary>
	public bool getPartners;
	public bool getParties;
	public bool getBattleData;
	public bool setBattleResult;
	public bool getBattleContinueData;
	public bool continueBySummonStone;
	public bool continueByFacebook;
	public bool canSubmitNormalSs;
	public bool completedNormalSs;
	public bool completedAchievementSs;
	public bool applyFriend;
}
