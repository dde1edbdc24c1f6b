/*
 * Requests the serial event list each time the serial code page opens and stores it as
 * SerialEventDataModel[] on success. Failures are only logged, so a list cached earlier stays in
 * DataBase.
 */
using UnityEngine;

/// <summary>
/// シリアルコードページのプリタスク
/// </summary>
public class MenuSerialCodePagePretask : ConnectionTask
{
	// ============================================================
	// ■ class method
	// ============================================================
	/// <summary>コンストラクタです</summary>
	public MenuSerialCodePagePretask() : base()
	{
	}

    // ============================================================
	// ■ task method
	// ============================================================
	/// <summary>通信開始時の処理です</summary>
	public override void OnStartConnection()
	{
		// Nothing is checked first, so every open issues this request regardless of cached data.
		AddApiRequest(MsgPackDataAPI.CreateConnection<SerialEventDataRes>("/serial_code/get_serial_event_data_list", OnReceiveSerialEventDataList));
	}

	private void OnReceiveSerialEventDataList(SerialEventDataRes res)
	{
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<SerialEventDataModel[]>(res.serialEventDataList);
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
