/*
 * Loads the unit collection for the unit list page and queues each entry's icon from unit/icon.
 * When reload is true, which is the default, the cached CollectionListModel is deleted before
 * GetData runs; when it is false, the cached list is not deleted first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユニット図鑑ページのプリタスク
/// </summary>
public class MenuUnitlistPagePretask : ConnectionTask
{
	private bool reload;

	public MenuUnitlistPagePretask(bool reload = true)
	{
		this.reload = reload;
	}

	public override void OnStartConnection()
	{
		if (reload)
		{
			Singleton<DataBase>.Instance.DeleteModel<CollectionListModel>();
		}
		GetData<CollectionGetCollectionListRequest, CollectionListModel>(onReceiveCollectionList, false);
	}

	private void onReceiveCollectionList(CollectionListModel model)
	{
		List<string> textureNameList = new List<string>();
		for (int i = 0; i < model.collectionList.Length; i++)
		{
			textureNameList.Add(model.collectionList[i].unitDetail.img + ".png");
		}
		AddTextureList("unit/icon", textureNameList);
	}
}
