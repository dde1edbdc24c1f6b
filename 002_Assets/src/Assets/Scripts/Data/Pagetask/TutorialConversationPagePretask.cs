/*
 * Tutorial conversation pretask. It reuses the stored serif list when its ID matches, otherwise it
 * requests the list and stores it. It then converts the from and to order values to list indices
 * and hands them to the base class's texture loading.
 */
using System.Linq;
using UnityEngine;


//チュートリアル会話フリップ画面用プレタスク
public class TutorialConversationPagePretask : ConversationPagePretask
{
	private int serif_id;
	private int from;
	private int to;

	public TutorialConversationPagePretask(TutorialManager.TutorialStatus status, bool unload=false)
	{
		// Reads three values in order: the serif ID, then the from and to order values.
		int[] status_info = TutorialManager.GetTutorialConversationInfo(status);
		this.serif_id = status_info[0];
		this.from = status_info[1];
		this.to = status_info[2];
		this.unloadPreviousTextures = unload;
	}

	public TutorialConversationPagePretask(int id, int from, int to, bool unload=false)
	{
		this.serif_id = id;
		this.from = from;
		this.to = to;
		this.unloadPreviousTextures = unload;
	}

	/// <summary>
	/// This empty override replaces the base class's Init.
	/// </summary>
	protected override void Init()
	{ }

	public override void OnStartConnection()
	{
		base.OnStartConnection();

		SerifListModel model = Singleton<DataBase>.Instance.GetModel<SerifListModel>();
		// When the stored list already has this serif ID, its textures are queued at once and no
		// request is made.
		if( model == null || model.GetSerifId() != this.serif_id )
		{
			base.AddApiRequest(MsgPackDataAPI.CreateConnection<TutorialSerifListRes>("/tutorial/getOtherSerif?serif_id="+this.serif_id, this.OnReceiveTutorialSerifList));
		}
		else
		{
			this.addTextures(model);
		}
	}

	private void OnReceiveTutorialSerifList(TutorialSerifListRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<SerifListModel>(res.serifList);
			this.addTextures(res.serifList);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void addTextures(SerifListModel list){
		int order_from, order_to;
		// from and to are order values and must be converted to serif list indices before the base
		// addTextures is called.
		order_from = list.GetSerifIndexDetailByOrder(this.from);
		order_to = list.GetSerifIndexDetailByOrder(this.to);
		addTextures(list, order_from, order_to);
	}
}
