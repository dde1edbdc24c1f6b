/*
 * Requests /menu/invite each time the invitation page opens. On success it stores the reply's
 * invite data as InviteDataModel; on failure it logs the server status and message.
 */
using UnityEngine;

/// <summary>
/// メニュー友達招待ページのプリタスク
/// </summary>
public class MenuInvitationPagePretask : ConnectionTask
{
	public MenuInvitationPagePretask()
	{
	}

	public override void OnStartConnection()
	{
		AddApiRequest(MsgPackDataAPI.CreateConnection<InviteDataRes>("/menu/invite", OnReceiveInviteData));
	}

	private void OnReceiveInviteData(InviteDataRes res)
	{
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<InviteDataModel>(res.inviteData);
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
