/*
 * Opens one help popup from any of eight buttons and closes it from a background button. While the
 * popup is up, the NGUI camera's event mask is narrowed to the "2dPOPUP" layer, so only widgets on
 * that layer get input. Closing sets the mask back to the "Default" layer.
 */
using UnityEngine;
using Daldatra;

/// <summary>
/// メニュー>ヘルプ画面 ページコントローラ
/// </summary>
public class MenuHelpPageController : UIControllerBase
{
	public GameObject Button1;
	public GameObject Button2;
	public GameObject Button3;
	public GameObject Button4;
	public GameObject Button5;
	public GameObject Button6;
	public GameObject Button7;
	public GameObject Button8;
	public GameObject NGUICamera;
	public GameObject PopupWindow;
	public GameObject BgButton;
	
	void Awake()
	{
		// All eight buttons share one handler, so each of them opens the same popup window.
		if( Button1 != null ){ RegistUIButton( Button1, "OnPopupButtonClicked" ); }
		if( Button2 != null ){ RegistUIButton( Button2, "OnPopupButtonClicked" ); }
		if( Button3 != null ){ RegistUIButton( Button3, "OnPopupButtonClicked" ); }
		if( Button4 != null ){ RegistUIButton( Button4, "OnPopupButtonClicked" ); }
		if( Button5 != null ){ RegistUIButton( Button5, "OnPopupButtonClicked" ); }
		if( Button6 != null ){ RegistUIButton( Button6, "OnPopupButtonClicked" ); }
		if( Button7 != null ){ RegistUIButton( Button7, "OnPopupButtonClicked" ); }
		if( Button8 != null ){ RegistUIButton( Button8, "OnPopupButtonClicked" ); }

		if( BgButton != null ){ RegistUIButton( BgButton, "OnBgButtonClicked" ); }
	}
	
	void OnEnable()
	{
		SetAtlasTexture();
		SetLabelText();
	}
	
	public void OnPopupButtonClicked()
	{
		if( PopupWindow != null ){ PopupWindow.SetActive(true); }
		// The mask holds the popup layer's bit alone, so page buttons on other layers stop
		// receiving taps until OnBgButtonClicked restores it.
		if( NGUICamera != null ){ NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP"); }
	}
	
	public void OnBgButtonClicked()
	{
		if( PopupWindow != null ){ PopupWindow.SetActive(false); }
		if( NGUICamera != null ){ NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default"); }
	}
	
}
