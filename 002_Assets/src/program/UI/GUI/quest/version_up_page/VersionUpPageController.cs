/*
 * Shows the version-up page. On each activation it reads the app version data from the
 * UserDataModel, caches the store URL for the OK button, and either shows a two-digit sprite
 * counter for a positive reward or hides the reward area.
 */
using UnityEngine;

// バージョンアップページのレイアウトを管理するクラス
public class VersionUpPageController : UIControllerBase
{
	//----------------------------------------------------------------------------------------------------------
	// 変数
	//----------------------------------------------------------------------------------------------------------

	// 共通UI
	[SerializeField] public GameObject OKButton;
	[SerializeField] public GameObject RewardContents;
	[SerializeField] public SpriteNum RewardNum;

	//----------------------------------------------------------------------------------------------------------
	// 読み込み専用変数
	//----------------------------------------------------------------------------------------------------------
	private string storeURL;


	//----------------------------------------------------------------------------------------------------------
	// 関数
	//----------------------------------------------------------------------------------------------------------

	// 起動
	void Awake()
	{
		if (OKButton != null)
		{
			RegistUIButton(OKButton, "OnOKButtonClicked");
		}
	}

	// 有効化
	void OnEnable()
	{
		UserDataModel apiModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		// The URL is cached here so OnOKButtonClicked can open it without reading the model again.
		storeURL = apiModel.appVersion.storeUrl;

		// ログインユーザーへの報酬
		if (apiModel.appVersion.rewardNum > 0)
		{
			RewardContents.SetActive(true);
			// The reward is split into decimal digits through its string form, e.g. 25 becomes
			// "25" and then [2, 5].
			string Num = apiModel.appVersion.rewardNum.ToString();
			int[] NumAry = new int[Num.Length];
			for (int i = 0; i < NumAry.Length; i++)
			{
				NumAry[i] = int.Parse(Num.Substring(i, 1));
			}

			int Num10 = 0;
			int Num01 = 0;

			// One digit leaves the tens place at zero, e.g. 7 gives tens 0 and ones 7. Two digits
			// map in order.
			switch (NumAry.Length)
			{
				case 2:
					Num10 = NumAry[0];
					Num01 = NumAry[1];
					break;
				case 1:
					Num10 = 0;
					Num01 = NumAry[0];
					break;
			}

			// Each digit's string, such as "2", becomes the sprite name.
			RewardNum.num10.spriteName = Num10.ToString();
			RewardNum.num01.spriteName = Num01.ToString();
		}
		else
		{
			RewardContents.SetActive(false);
		}
		
		//タイトルバー
		SetAtlasTexture();
		SetLabelText();
	}

	// 最初
	void Start()
	{
	}

	/*--------------------------------------------------------------------------------
	 * Click Button Callback
	 * ------------------------------------------------------------------------------*/
	public void OnOKButtonClicked()
	{
		//ストアページに飛ぶ
		Application.OpenURL(storeURL);
	}

	// 数字UV
	[System.Serializable]
	public class SpriteNum
	{
		/// <summary>
		/// These hold the tens and ones digit sprites that OnEnable sets.
		/// </summary>
		public UISprite num10;
		public UISprite num01;
	}
}
