/*
 * Replaces the inherited start step with one that sends no request and only calls both unload
 * setters with false.
 */
using UnityEngine;
using MessagePack;

//. 編成カード一覧ページ用プリタスク
//. 
//. [ExecutionOrder]
//. 1. パーティ情報を取得
public class PartyCardSelectionPagePretask : UnitTopPretask {
	//. 編成カード一覧ページ用プリタスク
	public PartyCardSelectionPagePretask() {}

	public override void OnStartConnection() {
		SetUnloadAssetBundleAll(false);
		SetUnloadTextureAll(false, false);
	}
}
