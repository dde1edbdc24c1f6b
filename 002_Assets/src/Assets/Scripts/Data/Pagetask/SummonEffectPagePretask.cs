/*
 * Runs a summon and prepares its result screen. The first normal summon in the tutorial uses a
 * separate endpoint with no parameters; any other summon sends the summon ID, the count and the
 * current Unix timestamp. On success, the unit list is marked stale, the result is stored, and
 * each summoned unit's bundle and icon are queued. On failure, an OnErrorModel flagged to show its
 * message is stored.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>皇帝召喚画面用プレタスク</summary>
public class SummonEffectPagePretask : ConnectionTask
{
	/// <summary>召喚ID</summary>
	private int id;
	/// <summary>召喚回数</summary>
	private int num;

	/// <summary>コンストラクタ</summary>
	public SummonEffectPagePretask(int id, int num)
	{
		this.id = id;
		this.num = num;
	}

	/// <summary>処理開始</summary>
	public override void OnStartConnection()
	{
		int ts = DateTimeUtility.GetUnixTimeStampNow();
		// The tutorial branch ignores id, num and ts.
		if( TutorialManager.IsFirstNormalSummon()) {
			// チュートリアル初回ノーマル召喚
			base.AddApiRequest(MsgPackDataAPI.CreateConnection<SummonResultRes>("/summon/execTutorialSummon", OnReceiveSummonResult));
		} else {
			string url = string.Format("/summon/execSummon?id={0}&num={1}&ts={2}", id, num, ts);
			base.AddApiRequest(MsgPackDataAPI.CreateConnection<SummonResultRes>(url, OnReceiveSummonResult));
		}
	}

	/// <summary>現在の召喚タイプがクリスタ消費系かを判定</summary>
	private bool IsGemConsumableSummonType()
	{
		// True only when the selected summon type is Normal or RareX10. It is false when no
		// selection model is stored.
		SummonSelectedModel summonSelectedModel = Singleton<DataBase>.Instance.GetModel<SummonSelectedModel>();
		if (summonSelectedModel != null) {
			if (summonSelectedModel.type == SummonTopPageController.SummonType.Normal ||
			    summonSelectedModel.type == SummonTopPageController.SummonType.RareX10) {
				return true;
			}
		}
		return false;
	}

	/// <summary>召喚結果を受け取りモデルに展開</summary>
	/// <param name="res">通信結果</param>
	private void OnReceiveSummonResult(SummonResultRes res)
	{
		if (res.header.IsSuccess()) {
			// Flurry
			if (IsGemConsumableSummonType()) {
				FlurryManager.Instance.LogEvent("Use Gem to Summon Unit");
			}

			// 最新データを受け取りたいので、これが設定済みなら更新指示
			if(Singleton<DataBase>.Instance.GetModel<UnitListModel>() != null){
				Singleton<DataBase>.Instance.GetModel<UnitListModel>().needGetApi = true;
			}
		
			Singleton<DataBase>.Instance.SetModel<SummonResultModel>(res.summonResult);
			
			// リソース
			List<string> unitList = new List<string>();
			List<string> unitImgList = new List<string>();
			// Every result entry is queued, including repeats, so ten copies of one unit add its
			// name ten times.
			for (int i = 0, max = res.summonResult.summonResultUnitList.Length; i < max; i++) {
				unitList.Add(res.summonResult.summonResultUnitList[i].assetName);
				unitImgList.Add(res.summonResult.summonResultUnitList[i].img+".png");
			}
			base.AddAssetbundleList("lightcharacter", unitList, true, false);
			base.AddTextureList("unit/icon", unitImgList, false);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);

			// エラーメッセージ表示
			OnErrorModel em = ScriptableObject.CreateInstance<OnErrorModel>();
			em.header = res.header;
			em.willShowMessage = true;
			Singleton<DataBase>.Instance.SetModel<OnErrorModel>(em);
		}
	}
}
