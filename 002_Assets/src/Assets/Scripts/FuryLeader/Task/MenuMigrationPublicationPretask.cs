/*
 * Requests /migration/publish each time the data transfer page opens and caches the returned
 * MigrationInfoModel on success. On failure it only logs, so any model cached earlier is left in
 * place.
 */
using UnityEngine;

/// <summary>
/// メニュー引き継ぎページのプリタスク
/// </summary>
public class MenuMigrationPublicationPretask : ConnectionTask
{
	public MenuMigrationPublicationPretask()
	{
	}

	public override void OnStartConnection()
	{
		AddApiRequest(MsgPackDataAPI.CreateConnection<MigrationInfoRes>("/migration/publish", OnReceiveMigrationInfo));
	}

	private void OnReceiveMigrationInfo(MigrationInfoRes res)
	{
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<MigrationInfoModel>(res.migrationInfo);
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
