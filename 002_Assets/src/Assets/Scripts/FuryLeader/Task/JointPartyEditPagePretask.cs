/*
 * Loads what the joint party edit page needs, branching on where the page was opened from. A from
 * value of 1 always requests the joint party list. A value of 2 reuses the unit held in
 * PartyEditRuntimeModel, loading only its lightcharacter asset bundle, and requests the list when
 * no unit is held. The list handler caches the parties and queues the asset bundle and icon of
 * every filled slot. When a unit change is in progress, the selected unit's full data is also
 * fetched and written into the runtime model.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 共闘絆パーティ編集ページのプリタスク
/// </summary>
public class JointPartyEditPagePretask : ConnectionTask
{
	private int from;	// 1:共闘BAボタン集 2:共闘キャラ交換

	/// <summary>コンストラクタ</summary>
	public JointPartyEditPagePretask(int from)
	{
		this.from = from;
	}

	/// <summary>
	/// 通信開始時の処理
	/// </summary>
	public override void OnStartConnection()
	{
		switch (from)
		{
			// 絆ボタン集
			case 1:
				AddApiRequest(MsgPackDataAPI.CreateConnection<JointPartyRes>("/party/edit_joint_parties", OnReceivePartiesInfo));
				break;
			// キャラ変更
			case 2:
				PartyEditRuntimeModel runtimeData = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
				if (runtimeData != null)
				{
					// With a unit already held, only its model asset is needed; with none, the
					// whole party list is fetched instead. A missing runtime model skips both.
					if (runtimeData.UnitModel != null)
					{
						List<string> assetNameList = new List<string>();
						// A unitMstId of zero or below adds no name, so an empty list is passed.
						if (runtimeData.UnitModel.unitMstId > 0)
						{
							assetNameList.Add(runtimeData.UnitModel.unitMst.assetName);
						}
						AddAssetbundleList("lightcharacter", assetNameList, true, false);
					}
					else
					{
						AddApiRequest(MsgPackDataAPI.CreateConnection<JointPartyRes>("/party/edit_joint_parties", OnReceivePartiesInfo));
					}
				}
				break;
			default:
				break;
		}

		if (JointPartyEditPageController.InChangeUnit != null)
		{
			UnitSelectedModel unitData = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
			if (unitData != null && unitData.unitModel != null)
			{
				AddApiRequest(MsgPackDataAPI.CreateConnection<EntireUnitRes>("/unit/get_entire_unit?unit_data_id=" + unitData.unitModel.unitDataId, OnReceiveEntireUnitInfo));
			}
		}
		// Both unload-all flags are set to false for this task, whereas LoginPagePretask sets them
		// to true.
		SetUnloadAssetBundleAll(false);
		SetUnloadTextureAll(false);
	}

	/// <summary>
	/// パーティ情報呼び出し後テクスチャの読み込み
	/// </summary>
	private void OnReceivePartiesInfo(JointPartyRes res)
	{
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<JointPartyModel[]>(res.partyList);
			List<string> assetNameList = new List<string>();
			List<string> textureNameList = new List<string>();

			foreach (JointPartyModel jpm in res.partyList)
			{
				if (jpm.partyUnit != null)
				{
					foreach (PartyUnitModel pum in jpm.partyUnit)
					{
						// A unitDataId of 0 marks an empty slot, which needs no asset bundle or
						// icon.
						if (pum.unitDataId != 0)
						{
							assetNameList.Add(pum.assetName);
							textureNameList.Add(pum.img + ".png");
						}
					}
				}
			}
			AddAssetbundleList("lightcharacter", assetNameList, true, false);
			AddTextureList("unit/icon", textureNameList);
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	/// <summary>
	/// 呼び出したunitDataの装備情報取得
	/// </summary>
	private void OnReceiveEntireUnitInfo(EntireUnitRes res)
	{
		if (res.header.IsSuccess())
		{
			PartyEditRuntimeModel runtimeData = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
			if (runtimeData != null)
			{
				runtimeData.UnitModel = res.unit;
			}
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
