/*
 * Requests the shop top data, stores it as ShopTopModel on success, and passes the field ID on to
 * the shop page.
 */
using UnityEngine;

/// <summary>ショップ画面用プレタスク</summary>
public class ShopTopPagePretask : ConnectionTask
{
	/// <summary>フィールドID</summary>
	private int fieldId;

	/// <summary>コンストラクタ</summary>
	public ShopTopPagePretask(int fieldId = 1)
	{
		this.fieldId = fieldId;
	}

	/// <summary>処理開始</summary>
	public override void OnStartConnection()
	{
		// The market value is fixed at 2 in the query.
		base.AddApiRequest(MsgPackDataAPI.CreateConnection<ShopTopRes>("/shop?market=2", OnReceiveShopTop));
	}

	/// <summary>[ショップトップ]通信により取得したショップ情報をモデルに展開</summary>
	/// <param name="res">通信結果</param>
	private void OnReceiveShopTop( ShopTopRes res )
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<ShopTopModel>(res.shopTop);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}

		// Runs after the success check, so the sub button is set even when the request fails.
		ShopPageController.subButton = fieldId;
	}
}
