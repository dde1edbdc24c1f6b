/*
 * Prepares the home page by requesting user, home, field summary, ranking reward and banner data,
 * and queuing the textures those responses name. With forceLoad, the default, OnStartConnection
 * first deletes the cached copies so that every model is fetched fresh. Three responses feed
 * callbacks that turn image names into texture lists: the home speaker image goes to "unit/full",
 * active field images go to "field", and banners go to "banner" or "banner/external". The
 * constructor and deleteModelData also clear the page history and the unit list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ホームページのプリタスク
/// </summary>
public class HomePagePretask : ConnectionTask
{
	private bool forceLoad;

	public HomePagePretask(bool forceLoad = true)
	{
		this.forceLoad = forceLoad;
		// Runs at construction, before any connection starts, so the page history is cleared even
		// if OnStartConnection is never called.
		Singleton<DataBase>.Instance.DeleteModel<PageHistoryRuntimeModel>();
	}

	public override void OnStartConnection()
	{
		if (forceLoad)
		{
			Singleton<DataBase>.Instance.DeleteModel<UserDataModel>();
			Singleton<DataBase>.Instance.DeleteModel<HomeDataModel>();
			Singleton<DataBase>.Instance.DeleteModel<FieldSummaryModel[]>();
			Singleton<DataBase>.Instance.DeleteModel<EventQuestGetRankingRewardModel[]>();
			Singleton<DataBase>.Instance.DeleteModel<BannerInfoModel[]>();
			Singleton<DataBase>.Instance.DeleteModel<CompetitionHomeRankingModel>();
		}
		// A null callback fetches the user data without queuing any textures.
		GetData<UserRequest, UserDataModel>(null, false);
		GetData<HomeRequest, HomeDataModel>(onReceiveHomeData, false);
		GetData<HomeGetFieldSummaryListRequest, FieldSummaryModel[]>(onReceiveFieldSummary, false);
		GetData<HomeGetRankingRewardRequest, EventQuestGetRankingRewardModel[]>(null, false);
		GetData<InfoGetHomeBannersRequest, BannerInfoModel[]>(onReceiveHomeBanners, false);
		deleteModelData();
	}

	/// <summary>
	/// バナー画像のテクスチャ読み込み
	/// </summary>
	private void onReceiveHomeBanners(BannerInfoModel[] model)
	{
		List<string> textureNameList = new List<string>();
		Dictionary<string, string> dic = new Dictionary<string, string>();

		for (int i = 0; i < model.Length; i++)
		{
			// Banners with both external fields set go into the external batches. Others fall back
			// to the bundled img, and banners with neither are skipped.
			if (!string.IsNullOrEmpty(model[i].externalImgDomain) && !string.IsNullOrEmpty(model[i].externalImg))
			{
				// Each external batch holds one image per domain. A repeated domain flushes the
				// current batch and starts a new one, so banners on domains A, B, A give the
				// batches {A, B} and then {A}.
				if (dic.ContainsKey(model[i].externalImgDomain))
				{
					AddExternalTextureList("banner/external", dic);
					dic = new Dictionary<string, string>();
				}
				dic[model[i].externalImgDomain] = model[i].externalImg;
			}
			else if (!string.IsNullOrEmpty(model[i].img))
			{
				textureNameList.Add(model[i].img);
			}
		}

		// Flushes the last batch; this call is made even when the batch is empty.
		AddExternalTextureList("banner/external", dic);
		AddTextureList("banner", textureNameList);
	}
	private void onReceiveHomeData(HomeDataModel model)
	{
		List<string> textureNameList = new List<string>();

		textureNameList.Add(model.homeSerifCharaImg + ".png");

		AddTextureList("unit/full", textureNameList);
	}

	/// <summary>通信で受け取った時のイベント</summary>
	private void onReceiveFieldSummary(FieldSummaryModel[] model)
	{
		List<string> textureNameList = new List<string>();
		foreach (FieldSummaryModel fm in model)
		{
			// Inactive fields and fields without an image add no texture.
			if (fm.active && !string.IsNullOrEmpty(fm.img))
			{
				textureNameList.Add(fm.img + ".png");
			}
		}
		AddTextureList("field", textureNameList);
	}

	/// <summary>競技場で受け取った時のイベント</summary>
	private void onReceiveCompetitionInfo(CompetitionHomeRankingModel model)
	{
		List<string> textureNameList = new List<string>();

		if (model.rankingData.ranking != null)
		{
			foreach (CompetitionRankModel unitModel in model.rankingData.ranking)
			{
				if (unitModel.leaderUnit)
				{
					textureNameList.Add(unitModel.leaderUnit.img + ".png");
				}
			}
		}
		if (model.rankingData.eventRanking != null)
		{
			foreach (CompetitionRankModel unitModel in model.rankingData.eventRanking)
			{
				if (unitModel.leaderUnit)
				{
					textureNameList.Add(unitModel.leaderUnit.img + ".png");
				}
			}
		}
		// Icons are queued only when at least one ranking entry had a leader unit that tested
		// true.
		if (textureNameList.Count > 0)
		{
			AddTextureList("unit/icon", textureNameList);
		}
	}

	private void deleteModelData()
	{
		Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
	}
}
