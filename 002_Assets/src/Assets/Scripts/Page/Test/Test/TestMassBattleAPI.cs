/*
 * Drives six mass battle and battle requests from inspector flags, each checked in Update and
 * reset before its connection starts. All query values are fixed in the path strings. Five
 * requests use CreateConnection with only a path, while setBattleResult uses CreatePostConnection
 * with a request body. Each response handler stores its payload in DataBase under its own model
 * type when the header reports success, and otherwise logs a warning.
 */
using UnityEngine;


public class TestMassBattleAPI : MonoBehaviour
{
	public bool getMassReward;
	public bool popupMassBattle;
	public bool getPartners;
	public bool getParties;
	public bool getBattleData;
	public bool setBattleResult;

	void Update()
	{
		// Clearing the flag before sending matters: Update runs every frame, so a flag left true
		// would start a new connection on each frame.
		if (getMassReward) {
			getMassReward = false;
			var msgMassReward = MsgPackDataAPI.CreateConnection<MassRewardRes>("/mass/get_mass_reward?mass_id=1", OnReceiveMassReward);
			Singleton<APIManager>.Instance.StartConnection(msgMassReward);
		}

		if (popupMassBattle) {
			popupMassBattle = false;
			var msgMassBattlePopup = MsgPackDataAPI.CreateConnection<MassBattlePopupRes>("/mass/popup_mass_battle?mass_id=1", OnReceiveMassBattlePopup);
			Singleton<APIManager>.Instance.StartConnection(msgMassBattlePopup);
		}

		if (getPartners) {
			getPartners = false;
			var msgPartnersInfo = MsgPackDataAPI.CreateConnection<BattlePartnersRes>("/mass/search_partners?mass_id=1", OnReceiveBattlePartnersInfo);
			Singleton<APIManager>.Instance.StartConnection(msgPartnersInfo);
		}

		if (getParties) {
			getParties = false;
			// partner_uid and partner_leader_unit_data_id are fixed in the path. The reply is
			// stored under PartyModel[], the same model type that TestPartyAPI's handler writes.
			var msgPartiesInfo = MsgPackDataAPI.CreateConnection<PartyRes>("/battle/get_parties?partner_uid=401&partner_leader_unit_data_id=1060", OnReceiveBattlePartiesInfo);
			Singleton<APIManager>.Instance.StartConnection(msgPartiesInfo);
		}

		if (getBattleData) {
			getBattleData = false;
			var msgBattleData = MsgPackDataAPI.CreateConnection<BattleDataRes>("/mass/get_battle_data?mass_id=1&party_data_id=216", OnReceiveBattleData);
			Singleton<APIManager>.Instance.StartConnection(msgBattleData);
		}

		if (setBattleResult) {
			setBattleResult = false;
			// The BattleResultModel is created with CreateInstance and none of its fields are set
			// here, so the posted request carries whatever the model holds by default.
			var battleResult = ScriptableObject.CreateInstance<BattleResultModel>();
			var battleResultReq = new BattleResultReq(battleResult);
			// Unlike the other five requests, this one posts battleResultReq as a body, and its
			// reply is read as a BattleEffectRes.
			var msgBattleResult = MsgPackDataAPI.CreatePostConnection<BattleResultReq, BattleEffectRes>("/mass/battle_result", battleResultReq, OnReceiveBattleEffect);
			Singleton<APIManager>.Instance.StartConnection(msgBattleResult);
		}
	}

	/// <summary>
	/// Every handler in this class follows one pattern. On success it passes one payload field to
	/// SetModel; otherwise it logs the status and message and stores nothing.
	/// </summary>
	private void OnReceiveMassReward(MassRewardRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<MassRewardModel>(res.massReward);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void OnReceiveMassBattlePopup(MassBattlePopupRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<MassBattlePopupModel>(res.massBattlePopup);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void OnReceiveBattlePartnersInfo(BattlePartnersRes res)
	{
		if (res.header.IsSuccess()) {
			// The partner list is stored as an array model, BattlePartnerModel[], not as a single
			// object.
			Singleton<DataBase>.Instance.SetModel<BattlePartnerModel[]>(res.partnerList);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void OnReceiveBattlePartiesInfo (PartyRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<PartyModel[]>(res.partyList);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void OnReceiveBattleData (BattleDataRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<BattleDataModel>(res.battleData);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void OnReceiveBattleEffect (BattleEffectRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<BattleEffectModel>(res.battleEffect);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
