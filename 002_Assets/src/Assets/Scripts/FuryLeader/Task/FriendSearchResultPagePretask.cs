/*
 * Runs a user search for the friend search popup and preloads icons for the hits. The constructor
 * captures the popup controller and a search type. OnStartConnection reads the controller's
 * keyword or selected labels to build a category and a value, escapes the value into a
 * /friend/search_users URL, and queues it. The reply handler caches the results as
 * FriendDataModel[] and queues each user's leader icon from unit/icon.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendSearchResultPagePretask : ConnectionTask
{
	// ============================================================
	// ■ class method
	// ============================================================
	private FriendSearchPopupPageController pageController;
	/// <summary>
	/// Type 1 searches the keyword label text under the category id_name. Type 2 maps the selected
	/// category and value labels to their codes. Any other value leaves both empty, so no request
	/// is sent.
	/// </summary>
	private int searchType;

	/// <summary>コンストラクタです</summary>
	public FriendSearchResultPagePretask(FriendSearchPopupPageController pageController, int searchType)
	{
		this.pageController = pageController;
		this.searchType = searchType;
	}

	// ============================================================
	// ■ override method
	// ============================================================
	/// <summary>通信開始時の処理です</summary>
	public override void OnStartConnection()
	{
		string category = string.Empty;
		string value = string.Empty;

		if (searchType == 1)
		{
			category = "id_name";
			value = pageController.KeywordLabel.text;
		}
		else if (searchType == 2)
		{
			// Labels are matched against the controller's lists; when several entries share a
			// label, the last match wins. With no match, category stays empty and the request is
			// skipped.
			UserSearchCategoryModel[] categoryList = pageController.CategoryList;
			foreach( UserSearchCategoryModel item in categoryList)
			{
				if (item.label == pageController.CurrentCategoryLabel)
				{
					category = item.category;
				}
			}
			UserSearchValueModel[] valueList = pageController.CatValueList;
			foreach( UserSearchValueModel item in valueList)
			{
				if (item.category == category)
				{
					foreach(UserSearchValueListModel item2 in item.valueList)
					{
						if (item2.label == pageController.CurrentValueLabel)
						{
							value = item2.value + string.Empty;
						}
					}
				}
			}
		}

		//ヌル文字だったらリクエストしない
		if (category == string.Empty || value == string.Empty)
		{
			return;
		}

		// Escaping keeps spaces or symbols in the keyword from breaking the query string.
		string encodeURL = WWW.EscapeURL(value);

		string url = "/friend/search_users?category=" + category + "&value=" + encodeURL;

		AddApiRequest(MsgPackDataAPI.CreateConnection<FriendSearchResultRes>(url, OnReceiveFriendSearchResult));
	}

	// ============================================================
	// ■ event method
	// ============================================================
	/// <summary>通信で受け取った時のイベント</summary>
	private void OnReceiveFriendSearchResult(FriendSearchResultRes res)
	{
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<FriendDataModel[]>(res.searchUsersResult);
			// テクスチャ読み込み
			List<string> textureNameList = new List<string>();
			for (int i = 0, max = res.searchUsersResult.Length; i < max; i++)
			{
				textureNameList.Add(res.searchUsersResult[i].leaderUnitData.unitMst.img + ".png");
			}

			AddTextureList("unit/icon", textureNameList);
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
