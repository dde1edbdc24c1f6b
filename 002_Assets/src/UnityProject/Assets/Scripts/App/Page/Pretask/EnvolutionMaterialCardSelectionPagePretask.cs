/*
 * Prepares a page's data before it opens, starting from the selected unit stored in the shared
 * DataBase. OnStartConnection queues an evolution-detail API request and a character asset bundle
 * for that unit. When the response arrives, the callback stores the result as a model and queues
 * the evolution target's icon texture.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnvolutionMaterialCardSelectionPagePretask : ConnectionTask
{
	/// <summary>
	/// Initializes a new instance of the <see cref="EnvolutionMaterialCardSelectionPagePretask"/> class.
	/// </summary>
	public EnvolutionMaterialCardSelectionPagePretask()
	{

	}

	override public void OnStartConnection()
	{
		// 選択中ユニットモデルを取得して確認
		UnitSelectedModel unitSelectedModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();

		// With no selected unit, nothing is queued, so neither the detail model nor any asset is
		// loaded.
		if( unitSelectedModel != null )
		{
			// 進化詳細情報
			AddApiRequest(MsgPackDataAPI.CreateConnection<UnitEvolutionDetailRes>( 
				string.Format("/unit/get_unit_detail_of_evolution?unit_data_id={0}"
                        ,unitSelectedModel.unitModel.unitDataId)
					, OnReceiveUnitEvolutionDetailInfo));

			List<string> assetNameList = new List<string>(); 
			assetNameList.Add(unitSelectedModel.unitModel.unitMst.assetName);
			AddAssetbundleList("lightcharacter", assetNameList, true, false);
		}
	}

	private void OnReceiveUnitEvolutionDetailInfo( UnitEvolutionDetailRes res )
	{
		if( res.header.IsSuccess() )
		{
            Singleton<DataBase>.Instance.SetModel<UnitEvolutionDetailModel>(res.evolution);
			// 進化対象キャラ画像
			List<string> unitImgs = new List<string>();
			unitImgs.Add(res.evolution.unitData.unitMst.img + ".png");
			AddTextureList("unit/icon", unitImgs, false);
        }
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
		
	}
}
