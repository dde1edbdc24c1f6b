/*
 * Tutorial pentagram pretask. It reuses the stored serif list when its ID matches, otherwise it
 * requests the list and stores it. It then queues the BGM, voice and sound-effect bundles used in
 * a fixed range of lines, with each name listed once.
 */
using System.Collections.Generic;
using UnityEngine;

//チュートリアルペンタグラム画面用プレタスク
public class TutorialPentagramPagePretask : ConnectionTask
{
	/// <summary>
	/// Fixed serif ID and order range. from and to are order values, turned into list indices in
	/// addSounds.
	/// </summary>
	private int serif_id = 10032;
	private int from = 14;
	private int to = 45;

	/// <summary>
	/// Filled by addSounds with the BGM and sound-effect names that were queued; voice names are
	/// not kept.
	/// </summary>
	private List<string> bgm;
	private List<string> se;

	public TutorialPentagramPagePretask()
	{
	}

	public override void OnStartConnection()
	{
		this.Init();
	}

	/// <summary>
	/// Virtual, so a subclass can replace the whole start step.
	/// </summary>
	protected virtual void Init()
	{
		SerifListModel model = Singleton<DataBase>.Instance.GetModel<SerifListModel>();
		if( model == null || model.GetSerifId() != this.serif_id )
		{
			base.AddApiRequest(MsgPackDataAPI.CreateConnection<TutorialSerifListRes>("/tutorial/getOtherSerif?serif_id="+this.serif_id, this.OnReceiveTutorialSerifList));
		}
		else
		{
			this.addSounds(model);
		}
	}

	private void OnReceiveTutorialSerifList(TutorialSerifListRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<SerifListModel>(res.serifList);
			this.addSounds(res.serifList);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void addSounds(SerifListModel list){
		int order_from, order_to;
		order_from = list.GetSerifIndexDetailByOrder(this.from);
		order_to = list.GetSerifIndexDetailByOrder(this.to);
		addSounds(list, order_from, order_to);
	}

	/// <summary>
	/// Walks the indices from through to inclusive, skipping empty names and names already listed.
	/// For example, bgm values "a", "a", "" give one entry, "a".
	/// </summary>
	protected void addSounds(SerifListModel list, int from, int to)
	{
		List<string> bgm_list = new List<string>();
		List<string> voice_list = new List<string>();
		List<string> se_list = new List<string>();

		for( int i=from, imax=to; i<=imax; i++ )
		{
			string str = list.serifList[i].bgm;
			if( !string.IsNullOrEmpty(str) && !bgm_list.Contains(str) )
			{
				bgm_list.Add(str);
			}
			str = list.serifList[i].voice;
			if( !string.IsNullOrEmpty(str) && !voice_list.Contains(str) )
			{
				voice_list.Add(str);
			}
			str = list.serifList[i].se;
			if( !string.IsNullOrEmpty(str) && !se_list.Contains(str) )
			{
				se_list.Add(str);
			}
		}

		this.bgm = bgm_list;
		this.se = se_list;
		base.AddAssetbundleList("bgm", bgm_list, false, false);
		base.AddAssetbundleList("story_voice", voice_list, false, false);
		base.AddAssetbundleList("story_se", se_list, false, false);
	}
}
