/*
 * Sends two independent requests: user data and area summon info. On success, the user data is
 * stored. The area summon info is stored both whole and as its field summary array, and the banner
 * texture of each active field with an image is queued. When a field ID was given, it becomes the
 * preferred field in a SummonTopPageParamModel and the controller's page ID.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>皇帝召喚トップ画面用プレタスク</summary>
public class SummonTopPagePretask : ConnectionTask
{
	/// <summary>召喚システムフィールドID</summary>
	private int? fieldId;
	/// <summary>連続召喚チュートリアル用</summary>
	private bool isTutorial;

	/// <summary>コンストラクタ</summary>
	public SummonTopPagePretask(int? fieldId = null, bool isTutorial = false)
	{
		this.fieldId = fieldId;
		this.isTutorial = isTutorial;
	}

	/// <summary>処理開始</summary>
	public override void OnStartConnection()
	{
		base.AddApiRequest(MsgPackDataAPI.CreateConnection<UserDataRes>("/user", OnReceiveUserInfo));
		base.AddApiRequest(MsgPackDataAPI.CreateConnection<AreaSummonInfoRes>("/summon/get_area_summon_info", OnReceiveAreaSummonInfo));
	}

	/// <summary>通信により取得したユーザー情報をモデルに展開</summary>
	/// <param name="res">通信結果</param>
	private void OnReceiveUserInfo(UserDataRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<UserDataModel>(res.user);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	/// <summary>[皇帝召喚システムエリア情報]通信により取得したエリア情報をモデルに展開</summary>
	/// <param name="res">通信結果</param>
	private void OnReceiveAreaSummonInfo(AreaSummonInfoRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<AreaSummonInfoModel>(res.areaSummonInfo);
			Singleton<DataBase>.Instance.SetModel<SummonFieldSummaryModel[]>(res.areaSummonInfo.fieldSummaryList);
			// リソース
			List<string> fieldList = new List<string>();
			foreach (SummonFieldSummaryModel item in res.areaSummonInfo.fieldSummaryList) {
				// Inactive fields and fields with an empty image name are skipped.
				if (item.active && !string.IsNullOrEmpty(item.img)) {
					fieldList.Add(item.img+".png");
				}
			}
			base.AddTextureList("summon/field", fieldList, false);
			//特定のフィールドのガチャを表示するように指定されていたら
			//SummonTopPageParamModelを作ってSummonTopPageController.pageIdをセットする
			//（エリア未解放（グレーアウト状態）は弾いて良い）
			if (fieldId != null)
			{
				SummonTopPageParamModel param
					= ScriptableObject.CreateInstance<SummonTopPageParamModel>();
				param.PreferredFieldId = fieldId.Value;
				// The static page ID and the param model receive the same value.
				SummonTopPageController.pageId = fieldId.Value;
				Singleton<DataBase>.Instance.SetModel<SummonTopPageParamModel>(param);
			}
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
