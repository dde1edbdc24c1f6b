/*
 * Swaps a start and a stop button so that only one of them shows at a time, and writes a slider's
 * value into a percent label. Clicks are bound by method name in Awake, and OnEnable resets the
 * page so the start button shows each time the page opens.
 */
using UnityEngine;
using Daldatra;

/// <summary>
/// メニュー>データ保存画面 ページコントローラ
/// </summary>
public class MenuDLPageController : UIControllerBase
{
	public GameObject DownloadStartButton;
	public GameObject DownloadStopButton;
	public UISlider ProgressBar;
	public UILabel Percent;
	
	void Awake()
	{
		if( DownloadStartButton != null ){ RegistUIButton( DownloadStartButton, "OnDownloadStartButtonClicked" ); }
		if( DownloadStopButton != null ){ RegistUIButton( DownloadStopButton, "OnDownloadStopButtonClicked" ); }
	}
	
	void OnEnable()
	{
		// Unlike in Awake, there is no null check here, so both buttons must be assigned.
		DownloadStartButton.SetActive( true );
		DownloadStopButton.SetActive( false );
		SetAtlasTexture();
		SetLabelText();
	}
	
	public void OnDownloadStartButtonClicked()
	{
		DownloadStartButton.SetActive( false );
		DownloadStopButton.SetActive( true );
	}
	
	public void OnDownloadStopButtonClicked()
	{
		DownloadStartButton.SetActive( true );
		DownloadStopButton.SetActive( false );
	}

	public void OnDownloadPercentChange()
	{
		// Floors the fraction before showing it. For example, a slider value of 0.456 gives 45.6,
		// which shows as "45%".
		Percent.text = string.Format("{0}%", Mathf.FloorToInt(ProgressBar.value * 100));
	}
	
}
