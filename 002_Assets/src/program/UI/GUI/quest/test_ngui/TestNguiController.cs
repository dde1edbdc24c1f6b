/*
 * Test screen controller with one return button: Awake registers its click handler when the button
 * is assigned, and a click reloads the index page through the PageLoader singleton.
 */
using UnityEngine;

// NGUIテスト画面のボタン
public class TestNguiController : UIControllerBase
{
	[SerializeField]
	public GameObject ReturnButton = null;  //!< 戻るボタン

	/*--------------------------------------------------------------------------------
	 * 初期化
	 *------------------------------------------------------------------------------*/
	void Awake ()
    {
		if (ReturnButton != null)
		{
			// The handler is named by string, so this text must stay in step with the public
			// method name below.
			RegistUIButton(ReturnButton, "OnReturnButtonClicked");
		}
	}

	/*--------------------------------------------------------------------------------
	 * 更新(フレーム毎)
	 *------------------------------------------------------------------------------*/
	void Update ()
    {
		
	}

	/*--------------------------------------------------------------------------------
	 * Click Button Callback
	 * ------------------------------------------------------------------------------*/
	public void OnReturnButtonClicked()
	{
		Singleton<PageLoader>.Instance.CleanLoad( "index_page" );
	}

}//class
