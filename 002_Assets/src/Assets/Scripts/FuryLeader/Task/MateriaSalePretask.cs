/*
 * Fills DataBase with the materia master list, the user's materia data and the user data before
 * the sale page opens. Each is requested only when its cache check finds nothing, and unloading of
 * all asset bundles and textures is turned off. Each reply handler stores its payload on success
 * or logs the server status on failure. The master list handler also queues a jpg under
 * item/material for every materia that has an image name.
 */
using UnityEngine;
using System.Collections.Generic;

public class MateriaSalePretask : ConnectionTask
{
	public MateriaSalePretask()
	{
	}

	public override void OnStartConnection()
	{
		SetUnloadAssetBundleAll(false);
		SetUnloadTextureAll(false);
		if (Singleton<DataBase>.Instance.GetModel<MateriaMstListRes>() == null)
		{
			AddApiRequest(MsgPackDataAPI.CreateConnection<MateriaMstListRes>("/materia/get_materia_mst_all", OnReceiveMateriaMstList));
		}
		if (Singleton<DataBase>.Instance.GetModel<MateriaRes>() == null)
		{
			AddApiRequest(MsgPackDataAPI.CreateConnection<MateriaRes>("/materia/get_user_materia_data",OnReceiveMateria));
		}
		if (Singleton<DataBase>.Instance.GetModel<UserDataModel>() == null)
		{
			AddApiRequest(MsgPackDataAPI.CreateConnection<UserDataRes>("/user",OnReceiveUserInfo));
		}
	}

	void OnReceiveMateriaMstList(MateriaMstListRes res)
	{
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<MateriaMstListModel>(res.materiaMstList);

			// Textures are requested only after a successful master list reply, since their names
			// come from that list.
			MateriaData[] materiaInfoList = res.materiaMstList.materiaMstList;
			// テクスチャの読み込み
			setMateriaImgTexture(materiaInfoList);
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	void OnReceiveMateria(MateriaRes res)
	{
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<UserMateriaDataModel>(res.userMateriaData);
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	void OnReceiveUserInfo(UserDataRes res)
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

	// テクスチャの読み込み
	void setMateriaImgTexture(MateriaData[] model)
	{
		List<string> textureNameList = new List<string>();
		foreach (MateriaData mm in model)
		{
			// Entries with no image name are skipped, so a bare ".jpg" is never queued.
			if (mm.img == null)
				continue;
			textureNameList.Add(mm.img + ".jpg");
		}
		AddTextureList("item/material", textureNameList);
	}
}
