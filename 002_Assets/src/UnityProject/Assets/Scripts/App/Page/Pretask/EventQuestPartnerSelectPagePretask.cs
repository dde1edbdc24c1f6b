/*
 * Fetches the partner parties for the joint quest id held in BattleSelectedModel and stores the
 * returned array as a model. It then queues the unit icons of every party's first party list.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventQuestPartnerSelectPagePretask : ConnectionTask
{
	/// <summary>
	/// Initializes a new instance of the <see cref="EventQuestPartnerSelectPagePretask"/> class.
	/// </summary>
	public EventQuestPartnerSelectPagePretask()
	{
		
	}
	
	override public void OnStartConnection()
    {
		BattleSelectedModel model = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
		AddApiRequest(MsgPackDataAPI.CreateConnection<JointPartnerPartyRes>("/joint/search_parties?joint_quest_id=" + model.jointQuestId, OnSearchPartnerConnectFinished));
	}

	private void OnSearchPartnerConnectFinished(JointPartnerPartyRes res)
    {
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.SetModel<JointPartnerPartyDataModel[]>(res.jointPartyList);
			List<string> unitImgs = new List<string>();
			foreach (JointPartnerPartyDataModel p in res.jointPartyList)
			{
				// Only partyList[0] is read, so each party needs at least one entry, and icons are
				// not deduplicated.
				foreach(PartyUnitModel um in p.partyList[0].partyUnit)
				{
					unitImgs.Add(um.img + ".png");
				}
			}
			AddTextureList("unit/icon", unitImgs, false);

		}
		else
        {
            
		}
	}
}
