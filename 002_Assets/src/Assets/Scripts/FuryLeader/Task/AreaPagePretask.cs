/*
 * Gathers what the area map page needs before it opens. On start it writes the chosen field and
 * world into the shared BattleSelectedModel, queues the field's page bundle, requests that field's
 * area map list and asks for the home banners. When the map list arrives, its areas and latest
 * position go into the DataBase and each distinct city icon bundle is queued. When the banners
 * arrive, their textures are queued.
 */
using System.Collections.Generic;

/// <summary>
/// エリアマップページのプリタスク: フィールドの地図、エリア一覧、現在位置、イベントバナー
/// </summary>
public class AreaPagePretask : ConnectionTask
{
	private int fieldId;
	private int worldId;

	/// <summary>選択中のフィールド(なければ最初のフィールド)</summary>
	public AreaPagePretask()
	{
		// A fieldId or worldId of 0 or below in the model falls back to 1.
		BattleSelectedModel model = BattleSelectedModel.Get();
		fieldId = model.fieldId > 0 ? model.fieldId : 1;
		worldId = model.worldId > 0 ? model.worldId : 1;
	}

	public AreaPagePretask(int fieldId, int worldId, bool unload = true)
	{
		this.fieldId = fieldId;
		this.worldId = worldId;
		useUnload = unload;
	}

	public override void OnStartConnection()
	{
		BattleSelectedModel model = BattleSelectedModel.Get();
		// Written back so the model always holds the ids being loaded, whichever constructor was
		// used.
		model.fieldId = fieldId;
		model.worldId = worldId;

		AddAssetbundleList("page", new List<string> { fieldId.ToString() });
		AddApiRequest(MsgPackDataAPI.CreateConnection<AreaMapListRes>("/map/get_area_map?field_id=" + fieldId + "&world_id=" + worldId, onReceiveAreaMapList));
		GetData<InfoGetHomeBannersRequest, BannerInfoModel[]>(onReceiveBanners, false);
	}

	private void onReceiveAreaMapList(AreaMapListRes res)
	{
		// On failure nothing is stored and no city icons are queued.
		if (!res.header.IsSuccess())
		{
			return;
		}
		Singleton<DataBase>.Instance.SetModel<AreaMapDataModel[]>(res.areaMapList);
		Singleton<DataBase>.Instance.SetModel<LatestPositionModel>(res.latestPosition);
		List<string> icons = new List<string>();
		if (res.areaMapList != null)
		{
			foreach (AreaMapDataModel area in res.areaMapList)
			{
				// Skips empty and repeated icons, so areas sharing "town" queue that bundle once.
				if (!string.IsNullOrEmpty(area.cityIcon) && !icons.Contains(area.cityIcon))
				{
					icons.Add(area.cityIcon);
				}
			}
		}
		AddAssetbundleList("area/city", icons);
	}

	private void onReceiveBanners(BannerInfoModel[] banners)
	{
		List<string> files = new List<string>();
		Dictionary<string, string> external = new Dictionary<string, string>();
		// A null banner array counts as empty.
		foreach (BannerInfoModel banner in banners ?? new BannerInfoModel[0])
		{
			if (!string.IsNullOrEmpty(banner.externalImgDomain) && !string.IsNullOrEmpty(banner.externalImg))
			{
				// Each external list holds one image per domain: banners on d1, d2, d1 give {d1,
				// d2}, then {d1}.
				if (external.ContainsKey(banner.externalImgDomain))
				{
					AddExternalTextureList("banner/external", external);
					external = new Dictionary<string, string>();
				}
				external[banner.externalImgDomain] = banner.externalImg;
			}
			else if (!string.IsNullOrEmpty(banner.img))
			{
				files.Add(banner.img);
			}
		}
		// The last external batch is always passed on, even when it is empty.
		AddExternalTextureList("banner/external", external);
		AddTextureList("banner", files);
	}
}
