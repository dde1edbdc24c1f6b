/*
 * Sends four shop requests from inspector flags, each cleared in Update before its connection
 * starts so one tick sends one request. The shop top request fixes market=2 in its path.
 * popupUnitExp and execUnitExp call different endpoints but share OnReceiveUnitExp and the
 * UnitExpRsltModel type, and recoveryStamina stores a StaminaRecRsltModel. Failed headers are only
 * logged.
 */
using UnityEngine;

public class TestShopTopAPI : MonoBehaviour
{
	public bool getShopTop;
	public bool popupUnitExp;
	public bool execUnitExp;
	public bool recoveryStamina;
	
	
	void Update()
	{
		if (getShopTop) {
			getShopTop = false;
			var msgShopTop = MsgPackDataAPI.CreateConnection<ShopTopRes>("/shop?market=2", OnReceiveShopTop);
			Singleton<APIManager>.Instance.StartConnection(msgShopTop);
		}
		if (popupUnitExp) {
			popupUnitExp = false;
			var msgUnitExp = MsgPackDataAPI.CreateConnection<UnitExpRsltRes>("/shop/popup_unit_exp", OnReceiveUnitExp);
			Singleton<APIManager>.Instance.StartConnection(msgUnitExp);
		}
		if (execUnitExp) {
			execUnitExp = false;
			var msgUnitExp = MsgPackDataAPI.CreateConnection<UnitExpRsltRes>("/shop/exec_unit_exp", OnReceiveUnitExp);
			Singleton<APIManager>.Instance.StartConnection(msgUnitExp);
		}
		if (recoveryStamina) {
			recoveryStamina = false;
			var msgStaminaRec = MsgPackDataAPI.CreateConnection<StaminaRecRsltRes>("/shop/recovery_stamina", OnReceiveStaminaRec);
			Singleton<APIManager>.Instance.StartConnection(msgStaminaRec);
		}
	}
	
	/// <summary>
	/// Each handler checks the header first and passes the payload to SetModel only on success, so
	/// this class writes nothing to DataBase for a failed reply.
	/// </summary>
	private void OnReceiveShopTop (ShopTopRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<ShopTopModel>(res.shopTop);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	
	private void OnReceiveUnitExp (UnitExpRsltRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<UnitExpRsltModel>(res.unitExpRslt);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	
	private void OnReceiveStaminaRec (StaminaRecRsltRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<StaminaRecRsltModel>(res.staminaRecRslt);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
