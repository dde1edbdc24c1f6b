/*
 * Queues three fixed banner images before the link page opens; no server request is made.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// リンクページのプリタスク
/// </summary>
public class MenuLinkPagePretask : ConnectionTask
{
	// ============================================================
	// ■ class method
	// ============================================================
	/// <summary>コンストラクタです</summary>
	public MenuLinkPagePretask()
	{ }

	// ============================================================
	// ■ task method
	// ============================================================
	/// <summary>通信開始時の処理です</summary>
	public override void OnStartConnection()
	{
		//テキスチャ設定
		List<string> textureNameList = new List<string>();
		// These paths are relative to the banner folder passed to AddTextureList below, so adding
		// a banner means adding its path here.
		textureNameList.Add("garreza/csen_1437/banner01.png");
		textureNameList.Add("garreza/csen_1437/banner02.png");
		textureNameList.Add("garreza/csen_1437/banner03.png");
		AddTextureList("banner", textureNameList);
	}
}
