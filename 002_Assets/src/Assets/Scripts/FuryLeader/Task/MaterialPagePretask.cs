/*
 * Loads the extraction page's data on every open by always requesting the materia master list, the
 * user's materia data and the user data. The static unit_data_id, when positive, narrows the
 * materia request to that unit and is reset to 0 right afterwards, so it applies to one open only.
 * The master list handler also stores the sort info and queues a jpg for each materia that has an
 * image name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 抽出ページのプリタスク
/// </summary>
public class MaterialPagePretask : ConnectionTask
{
	//ユニット強化画面から開かれた場合にセット
	public static int unit_data_id;

	public MaterialPagePretask()
	{
	}

	public override void OnStartConnection()
	{
		AddApiRequest(MsgPackDataAPI.CreateConnection<MateriaMstListRes>("/materia/get_materia_mst_all", OnReceiveMateriaMstList));
		if (unit_data_id > 0)
		{
			AddApiRequest(MsgPackDataAPI.CreateConnection<MateriaRes>("/materia/get_user_materia_data?unit_data_id=" + unit_data_id, OnReceiveMateria));
			// Clearing here makes later opens fall back to the unfiltered request. For example, 42
			// yields ?unit_data_id=42 once, and the next open sends no id.
			unit_data_id = 0;
		}
		else
		{
			AddApiRequest(MsgPackDataAPI.CreateConnection<MateriaRes>("/materia/get_user_materia_data", OnReceiveMateria));
		}
		AddApiRequest(MsgPackDataAPI.CreateConnection<UserDataRes>("/user", OnReceiveUserInfo));
	}
	void OnReceiveMateriaMstList(MateriaMstListRes res)
	{
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<MateriaMstListModel>(res.materiaMstList);
			Singleton<DataBase>.Instance.SetModel<MateriaSortDataModel>(res.sortInfo);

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
			if (mm.img == null)
				continue;
			textureNameList.Add(mm.img + ".jpg");
		}
		AddTextureList("item/material", textureNameList);
	}
}
