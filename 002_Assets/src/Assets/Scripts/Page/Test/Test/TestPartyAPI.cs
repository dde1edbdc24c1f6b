/*
 * Tests party fetch and save requests from inspector flags polled in Update, each cleared before
 * use so one tick sends one request. getParties and getJointParties fetch lists, while saveParty
 * builds a fixed party payload in code and posts it. All three requests share
 * OnReceivePartiesInfo, which stores the returned PartyModel[] in DataBase when the header reports
 * success.
 */
using UnityEngine;

public class TestPartyAPI : MonoBehaviour
{
	public bool getParties;
	public bool getJointParties;
	public bool saveParty;
	public bool saveJointParties;
	public int uid;

	void Update()
	{
		if (getParties) {
			getParties = false;
			var msgParties = MsgPackDataAPI.CreateConnection<PartyRes>("/party/get_parties", OnReceivePartiesInfo);
			Singleton<APIManager>.Instance.StartConnection(msgParties);
		}

		if (saveParty) {
			saveParty = false;
			// Only parties[0] and parties[1] are assigned below, so the other three entries keep
			// the array default of null in the posted request.
			var parties = new PartyModel[5];
			// Main
			parties[0] = new PartyModel ();
			// Party 0 holds five units with partyDetailDataId 1 to 5, and the leader and partner
			// flags are 0/1 ints. Here the leader is slot 1 (unitDataId 3), and slots 0 and 4 are
			// marked as partner units.
			parties[0].partyDataId = 1;
			parties[0].partyName = "PartyI";
			parties[0].partyUnit = new PartyUnitModel[5];
			
			parties [0].partyUnit [0] = new PartyUnitModel ();
			parties [0].partyUnit [0].partyDetailDataId = 1;
			parties [0].partyUnit [0].unitOrder = 0;
			parties [0].partyUnit [0].isLeaderUnit = 0;
			parties [0].partyUnit [0].isPartnerUnit = 1;
			parties [0].partyUnit [0].unitDataId = 1;
			
			parties [0].partyUnit [1] = new PartyUnitModel ();
			parties [0].partyUnit [1].partyDetailDataId =2;
			parties [0].partyUnit [1].unitOrder = 1;
			parties [0].partyUnit [1].isLeaderUnit = 1;
			parties [0].partyUnit [1].isPartnerUnit = 0;
			parties [0].partyUnit [1].unitDataId = 3;
			
			parties [0].partyUnit [2] = new PartyUnitModel ();
			parties [0].partyUnit [2].partyDetailDataId = 3;
			parties [0].partyUnit [2].unitOrder = 2;
			parties [0].partyUnit [2].isLeaderUnit = 0;
			parties [0].partyUnit [2].isPartnerUnit = 0;
			parties [0].partyUnit [2].unitDataId = 2;
			
			parties [0].partyUnit [3] = new PartyUnitModel ();
			parties [0].partyUnit [3].partyDetailDataId = 4;
			parties [0].partyUnit [3].unitOrder = 3;
			parties [0].partyUnit [3].isLeaderUnit = 0;
			parties [0].partyUnit [3].isPartnerUnit = 0;
			parties [0].partyUnit [3].unitDataId = 4;
			
			parties [0].partyUnit [4] = new PartyUnitModel ();
			parties [0].partyUnit [4].partyDetailDataId = 5;
			parties [0].partyUnit [4].unitOrder = 4;
			parties [0].partyUnit [4].isLeaderUnit = 0;
			parties [0].partyUnit [4].isPartnerUnit = 1;
			// This partner slot carries unitDataId 0, as does the partner slot at the start of
			// party 1.
			parties [0].partyUnit [4].unitDataId = 0;
			
			// Sub1
			parties[1] = new PartyModel ();
			// Party 1 continues the detail ids at 6 to 10. Its leader is the last slot (unitDataId
			// 4), and only slot 0 is a partner unit.
			parties[1].partyDataId = 2;
			parties[1].partyName = "PartyII";
			parties[1].partyUnit = new PartyUnitModel[5];
			
			parties [1].partyUnit [0] = new PartyUnitModel ();
			parties [1].partyUnit [0].partyDetailDataId = 6;
			parties [1].partyUnit [0].unitOrder = 0;
			parties [1].partyUnit [0].isLeaderUnit = 0;
			parties [1].partyUnit [0].isPartnerUnit = 1;
			parties [1].partyUnit [0].unitDataId = 0;
			
			parties [1].partyUnit [1] = new PartyUnitModel ();
			parties [1].partyUnit [1].partyDetailDataId =7;
			parties [1].partyUnit [1].unitOrder = 1;
			parties [1].partyUnit [1].isLeaderUnit = 0;
			parties [1].partyUnit [1].isPartnerUnit = 0;
			parties [1].partyUnit [1].unitDataId = 1;
			
			parties [1].partyUnit [2] = new PartyUnitModel ();
			parties [1].partyUnit [2].partyDetailDataId = 8;
			// Here unitOrder does not follow the array index: slot 2 has order 3 and slot 3 has
			// order 2, so these two units are listed swapped against their order values.
			parties [1].partyUnit [2].unitOrder = 3;
			parties [1].partyUnit [2].isLeaderUnit = 0;
			parties [1].partyUnit [2].isPartnerUnit = 0;
			parties [1].partyUnit [2].unitDataId = 2;
			
			parties [1].partyUnit [3] = new PartyUnitModel ();
			parties [1].partyUnit [3].partyDetailDataId = 9;
			parties [1].partyUnit [3].unitOrder = 2;
			parties [1].partyUnit [3].isLeaderUnit = 0;
			parties [1].partyUnit [3].isPartnerUnit = 0;
			// Slots 2 and 3 of party 1 both use unitDataId 2.
			parties [1].partyUnit [3].unitDataId = 2;
			
			parties [1].partyUnit [4] = new PartyUnitModel ();
			parties [1].partyUnit [4].partyDetailDataId = 10;
			parties [1].partyUnit [4].unitOrder = 4;
			parties [1].partyUnit [4].isLeaderUnit = 1;
			parties [1].partyUnit [4].isPartnerUnit = 0;
			parties [1].partyUnit [4].unitDataId = 4;

			// SavePartiesReq wraps the array and is posted as the body. The reply goes to the same
			// handler as the fetches, so a successful save stores the returned party list.
			var parties_ = new SavePartiesReq(parties);
			var msgSaveParty = MsgPackDataAPI.CreatePostConnection<SavePartiesReq, PartyRes>("/party/saveParties", parties_, OnReceivePartiesInfo);
			Singleton<APIManager>.Instance.StartConnection(msgSaveParty);
		}

		if (getJointParties) {
			getJointParties = false;
			// Joint parties also arrive as a PartyRes and are stored under the same PartyModel[]
			// type as ordinary parties.
			var msgParties = MsgPackDataAPI.CreateConnection<PartyRes>("/party/get_joint_parties", OnReceivePartiesInfo);
			Singleton<APIManager>.Instance.StartConnection(msgParties);
		}

		if (saveJointParties) {
			saveJointParties = false;
		}
	}

	/// <summary>
	/// This handler is shared by the fetch, save and joint-fetch requests, and each writes to one
	/// model type. A failed header is only logged.
	/// </summary>
	private void OnReceivePartiesInfo (PartyRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<PartyModel[]>(res.partyList);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
