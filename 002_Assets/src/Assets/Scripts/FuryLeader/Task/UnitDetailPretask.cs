/*
 * Prepares a unit detail page for an owned unit, a summon result, a book entry or a PvP opponent's
 * unit. Constructors only record the caller's context. OnStartConnection copies that context into
 * static fields of UnitDetailPageController, always requests the level master and user data, and
 * then either fetches the full unit from the server or loads images straight from models already
 * in the DataBase. On a successful reply, OnReceiveEntireUnit writes the unit and its stories into
 * the DataBase and updates the shared unit list, except for an opponent's unit. It then queues the
 * full-body image, the dot-character bundle and up to four materia images.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユニット詳細ページのプリタスク。UnitSelectedModel のユニット(所持ユニット、召喚結果、図鑑、PvP の相手)の
/// 最新情報とストーリー、全身画像、ドットキャラ、装備マテリアの画像を読み込む
/// </summary>
public class UnitDetailPretask : ConnectionTask
{
	// 召喚結果から(データは読み込み済み)
	private bool fromSummon;
	// 図鑑から
	private bool fromBook;
	// PvP
	private bool isPvp;
	/// <summary>
	/// Used only when isPvp; copied into UnitDetailPageController for the PvP page.
	/// </summary>
	private int partyIndex;
	private int returnPage;
	// PvP の相手のユニット
	private int enemyUnitDataId;
	/// <summary>
	/// A positive value means the unit belongs to that opponent uid; it selects the opponent path
	/// both in the request and in the reply handler.
	/// </summary>
	private int pvpEnemyId;

	public UnitDetailPretask()
	{
	}

	public UnitDetailPretask(bool fromSummon)
	{
		this.fromSummon = fromSummon;
	}

	// 図鑑と会話から(呼び出し元は常に 0 を渡し、ページは OnEnable で必ず進化前の姿から表示するので evolutionStep は使わない)
	public UnitDetailPretask(int evolutionStep)
	{
		// Book entries take the local path that never calls the server.
		fromBook = true;
	}

	// PvP の編成から
	public UnitDetailPretask(bool isPvp, int partyIndex, int returnPage)
	{
		this.isPvp = isPvp;
		this.partyIndex = partyIndex;
		this.returnPage = returnPage;
	}

	// PvP の相手の編成から
	public UnitDetailPretask(bool isPvp, int unitDataId, int pvpEnemyId, int partyIndex, int returnPage)
		: this(isPvp, partyIndex, returnPage)
	{
		enemyUnitDataId = unitDataId;
		this.pvpEnemyId = pvpEnemyId;
	}

	public override void OnStartConnection()
	{
		// Set on every start, so a task built without fromSummon resets a true value left by an
		// earlier summon.
		UnitDetailPageController.IsSendSummon = fromSummon;
		if (isPvp)
		{
			UnitDetailPageController.partyIndex = partyIndex;
			UnitDetailPageController.returnPage = returnPage;
			UnitDetailPageController.pvpEnemyId = pvpEnemyId;
		}

		GetData<UnitGetUnitLevelMstRequest, LevelMstListModel>(null);
		GetData<UserRequest, UserDataModel>(null);

		UnitSelectedModel selected = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
		// The opponent path is checked before the selection, so it runs even when no
		// UnitSelectedModel is stored, and it adds the owner's uid to the query.
		if (pvpEnemyId > 0)
		{
			AddApiRequest(MsgPackDataAPI.CreateConnection<EntireUnitRes>(
				"/unit/get_entire_unit?unit_data_id=" + enemyUnitDataId + "&uid=" + pvpEnemyId, OnReceiveEntireUnit));
			return;
		}
		if (selected == null)
		{
			return;
		}
		// Summon and book units, and selections without an owned unit, use local models: the story
		// list is cleared so an earlier unit's stories are not shown, and images come from the
		// master or collection data.
		if (fromSummon || fromBook || selected.unitModel == null)
		{
			Singleton<DataBase>.Instance.DeleteModel<UnitStoryMstModel[]>();
			if (selected.unitMstModel != null)
			{
				loadUnit(selected.unitMstModel.img, selected.unitMstModel.assetName);
			}
			if (selected.collectionModel != null)
			{
				loadUnit(selected.collectionModel.unitDetail.img, selected.collectionModel.unitDetail.assetName);
				UnitDetailModel evolution = selected.collectionModel.evolutionUnitDetail;
				// The evolved form is loaded only when it has a bundle name, so units without an
				// evolution request nothing extra.
				if (evolution != null && !string.IsNullOrEmpty(evolution.assetName))
				{
					loadUnit(evolution.img, evolution.assetName);
				}
			}
			return;
		}
		// An owned unit is fetched by its data id, e.g. "/unit/get_entire_unit?unit_data_id=42".
		AddApiRequest(MsgPackDataAPI.CreateConnection<EntireUnitRes>(
			"/unit/get_entire_unit?unit_data_id=" + selected.unitModel.unitDataId, OnReceiveEntireUnit));
	}

	private void OnReceiveEntireUnit(EntireUnitRes res)
	{
		if (!res.header.IsSuccess())
		{
			// A failed reply loads no images and leaves the stored selection unchanged.
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			return;
		}
		UnitSelectedModel selected = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
		if (selected == null || pvpEnemyId > 0)
		{
			// An opponent's unit always gets a new selection model, so the player's stored
			// selection object is not written into.
			selected = ScriptableObject.CreateInstance<UnitSelectedModel>();
			Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(selected);
		}
		selected.unitModel = res.unit;
		Singleton<DataBase>.Instance.SetModel<UnitStoryMstModel[]>(res.unitStoryMst);
		UnitListModel unitList = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		// Only the player's own units are written back into the cached unit list, which keeps an
		// opponent's unit out of it.
		if (unitList != null && pvpEnemyId == 0)
		{
			unitList.SetUnitByUnitDataId(res.unit.unitDataId, res.unit);
		}

		loadUnit(res.unit.unitMst.img, res.unit.unitMst.assetName);
		List<string> materiaImgs = new List<string>();
		// The four equipment slots are checked in order; empty slots and materia without an image
		// are skipped, and each image is requested as img plus ".jpg".
		foreach (MateriaData materia in new MateriaData[] { res.unit.materiaMst, res.unit.materiaMst2, res.unit.materiaMst3, res.unit.materiaMst4 })
		{
			if (materia != null && !string.IsNullOrEmpty(materia.img))
			{
				materiaImgs.Add(materia.img + ".jpg");
			}
		}
		AddTextureList("item/material", materiaImgs);
	}

	// 全身画像とドットキャラ
	private void loadUnit(string img, string assetName)
	{
		AddTextureList("unit/full", new List<string> { img + ".png" });
		// The third argument to AddAssetbundleList is true for the dot-character bundle.
		AddAssetbundleList("lightcharacter", new List<string> { assetName }, true);
	}
}
