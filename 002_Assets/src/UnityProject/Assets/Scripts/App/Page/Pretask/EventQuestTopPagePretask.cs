/*
 * Gathers what the event quest top page needs: four API requests for user data and for the daily,
 * competition and joint quest lists, plus a banner taken from models already in the DataBase. Each
 * callback stores its result as a model. The daily quest callback also queues reward images, and
 * on failure it writes the error header into an OnErrorModel.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventQuestTopPagePretask : ConnectionTask
{
	/// <summary>
	/// Initializes a new instance of the <see cref="EventQuestTopPagePretask"/> class.
	/// </summary>
	public EventQuestTopPagePretask()
	{
		
	}
	
	override public void OnStartConnection()
    {
		AddApiRequest(MsgPackDataAPI.CreateConnection<UserDataRes>("/user", OnUserDataConnectionFinished));

		// デイリークエスト情報
		AddApiRequest(MsgPackDataAPI.CreateConnection<DayQuestListRes>("/day_quest/get_day_quest", OnDailyQuestConnectionFinished));
	
		AddApiRequest(MsgPackDataAPI.CreateConnection<CompetitionQuestListRes>("/competition/get_competition_quest", OnCompetitionQuestConnectionFinished));
		AddApiRequest(MsgPackDataAPI.CreateConnection<JointQuestListRes>("/joint/get_joint_quest", OnJointQuestConnectionFinished));
		
		// バナーデータ
		//取得したバナーが多岐にわたりうるので、modelからとってくるようにする。
		BannerInfoModel bannerInfoModel = Singleton<DataBase>.Instance.FindModel<BannerInfoModel>((BannerInfoModel model) => (model.hasValidImage() && model.type == 8));
		if (bannerInfoModel != null)
		{
		    // An external image comes first: when both domain and name are set, the domain is
		    // mapped to the image for the external loader. Otherwise a non-empty local img is
		    // loaded from the banner folder.
		    if (!string.IsNullOrEmpty(bannerInfoModel.externalImgDomain) && !string.IsNullOrEmpty(bannerInfoModel.externalImg))
		    {
		        //external image
		        Dictionary<string, string> bannerJson = new Dictionary<string, string>();
		        bannerJson[bannerInfoModel.externalImgDomain] = bannerInfoModel.externalImg;
		        AddExternalTextureList("banner/external", bannerJson, false);
		    }
		    else if (!string.IsNullOrEmpty(bannerInfoModel.img))
		    {
		        //local img
		        List<string> bannerImgList = new List<string>();
		        bannerImgList.Add(bannerInfoModel.img);
		        AddTextureList("banner", bannerImgList, false);
		    }
		}
	}

	private void OnUserDataConnectionFinished(UserDataRes res)
    {
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.SetModel<UserDataModel>(res.user);
        }
		else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }

    }

	private void OnDailyQuestConnectionFinished(DayQuestListRes res)
    {
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.SetModel<DayQuestDataModel[]>(res.dayQuestList);
            List<string> unitImgs = new List<string>();
            List<string> itemImgs = new List<string>();
			foreach (var q in res.dayQuestList)
            {
                // Each quest's clear reward is sorted by itemType: 1 becomes a .png unit icon, 8
                // or 88 becomes a .jpg material image, and duplicates are skipped.
                var r = q.clearCompReward;
                if (r.itemType == 1)
                {
                    if (!unitImgs.Contains(r.unitImg + ".png")) unitImgs.Add(r.unitImg + ".png");
                }
				else if (r.itemType == 8 || r.itemType == 88)
                {
                    if (!itemImgs.Contains(r.unitImg + ".jpg")) itemImgs.Add(r.unitImg + ".jpg");
                }
            }

			// Lists are queued only when they have entries, so an empty day quest list queues no
			// textures.
			if (unitImgs.Count > 0) 
			{
				AddTextureList("unit/icon", unitImgs, false);
			}	
			if (itemImgs.Count > 0) 
			{
				AddTextureList("item/material", itemImgs, false);
			}	
        }
        else
        {
			// sessionエラー等を受け取る
			OnErrorModel onError = Singleton<DataBase>.Instance.GetModel<OnErrorModel>();
			if(onError == null)
				onError = ScriptableObject.CreateInstance<OnErrorModel>();
			onError.header = res.header;
			onError.category = OnErrorModel.ErrorCategory.EventQuest;
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }

	private void OnCompetitionQuestConnectionFinished(CompetitionQuestListRes res)
    {
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.SetModel<CompetitionQuestDataModel[]>(res.competitionQuestList);
        }
    }

	private void OnJointQuestConnectionFinished(JointQuestListRes res)
    {
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.SetModel<JointQuestDataModel[]>(res.jointQuestList);
        }
    }
}
