/*
 * Prepares the present box page. It sends the present request with OnReceivePresentBoxInfo as the
 * callback, and in the same step it picks a present-type banner with a valid image from the cached
 * models. The callback stores the present index and collects unit icons as .png names and item or
 * important item icons as .jpg names, each name only once.
 */
using System;
using System.Collections.Generic;

//. プレゼントボックスページ用プリタスク
//.
//. [ExecutionOrder]
//. 1. プレゼントボックストップ情報を取得
public class PresentBoxPagePretask : ConnectionTask {
	
	//. プレゼントボックスページ用プリタスク
	public PresentBoxPagePretask() {}

	//. プレゼントボックストップ情報取得処理を実行
	public override void OnStartConnection() {
		//. プレゼントボックストップ情報
		AddApiRequest(MsgPackDataAPI.CreateConnection<PresentBoxTopRes>("/present", OnReceivePresentBoxInfo));

		// ページ遷移直後のため、モデルが確実に取得できる
		BannerInfoModel banner = Singleton<DataBase>.Instance.FindModel<BannerInfoModel>(
			model => model.hasValidImage() && model.type == (int)BannerInfoModel.TYPE.PRESENT
		);
		// A missing banner adds no texture. An external domain-and-image pair wins over img when
		// both are set, and it is passed keyed by domain.
		if (banner != null) {
			if (!string.IsNullOrEmpty(banner.externalImgDomain) && !string.IsNullOrEmpty(banner.externalImg)) {
				var dic = new Dictionary<string, string>();
				dic[banner.externalImgDomain] = banner.externalImg;
				AddExternalTextureList("banner/external", dic, false);
			}
			else if (!string.IsNullOrEmpty(banner.img)) {
				var list = new List<string>();
				list.Add(banner.img);
				AddTextureList("banner", list, false);
			}
		}
	}

	//. プレゼントボックストップ取得
	//. @param res PresentBoxTopRes プレゼントボックストップAPI情報
	private void OnReceivePresentBoxInfo(PresentBoxTopRes res) {
		// A failed reply leaves PresentBoxTopModel unset by this task and only logs the status and
		// message.
		if (res.header.IsSuccess()) {
			//Model保存
			Singleton<DataBase>.Instance.SetModel<PresentBoxTopModel>(res.presentIndex);

			//ダウンロード
			List<string> unitIcons = new List<string>();
			List<string> materialIcons = new List<string>();
			// A present counts as an item only when its category is not UNIT, so each present adds
			// at most one icon.
			foreach (PresentDataModel model in res.presentIndex.presentList) {
				if (model.categoryId == (int)PresentDataModel.CATEGORY_ID.UNIT
					&& !unitIcons.Contains(model.detail.img + ".png")) {
					unitIcons.Add(model.detail.img + ".png");
				}
				else if ((model.categoryId == (int)PresentDataModel.CATEGORY_ID.ITEM
					   || model.categoryId == (int)PresentDataModel.CATEGORY_ID.IMPORTANT_ITEM)
					   && !materialIcons.Contains(model.detail.img + ".jpg")) {
					materialIcons.Add(model.detail.img + ".jpg");
				}
			}

			//TextureListModelにセットする
			AddTextureList("unit/icon", unitIcons, false);
			// Both lists are passed even when they are empty.
			AddTextureList("item/material", materialIcons, false);
		} else {
			UnityEngine.Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
