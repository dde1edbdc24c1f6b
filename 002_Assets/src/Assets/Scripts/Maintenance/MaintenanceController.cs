/*
 * Builds the maintenance screen each time it is enabled. The screen has a random background, start
 * and end times drawn with digit sprites, a message and a scrolling row of app boxes, all taken
 * from MaintenanceModel. Update pages that row automatically. The reload button logs out and back
 * in, then returns to the login page once the maintenance flags are cleared.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaintenanceController : UIControllerBase {

	/// <summary>
	/// Seconds between automatic page moves of the app box row.
	/// </summary>
	private const int MOVE_TIME = 5;

	public GameObject ReloadButton;

	public UITexture Background;

	public UILabel	AttentionMessage;

	public GameObject GameBoxPrefab;

	public GameObject DraggablePanel;

	public UIGrid GameBoxUIGrid;

	[HideInInspector]
	public List<GameObject> GameBoxList;

	[System.Serializable]
	public class SpriteStartDate
	{
		public UISprite H0;
		public UISprite H1;
		public UISprite M0;
		public UISprite M1;
	}

	[System.Serializable]
	public class SpriteEndDate
	{
		public UISprite H0;
		public UISprite H1;
		public UISprite M0;
		public UISprite M1;
	}
	public SpriteStartDate StartDate;
	public SpriteEndDate EndDate;

	private List<string> BackgroundTextureNameList = new List<string>();

	private float timer = 0;

	void Awake ()
	{
		// File names under bg/maintenance. SetBackgroundTexture picks one at random.
		BackgroundTextureNameList.Add("bg_chijou.jpg");
		BackgroundTextureNameList.Add("bg_mei.jpg");
		BackgroundTextureNameList.Add("bg_seirei.jpg");
		BackgroundTextureNameList.Add("bg_tenjyo.jpg");


		AttentionMessage.text = string.Empty;

		if (ReloadButton != null) {
			// OnReloadButtonClicked is wired by name through RegistUIButton, so renaming it would
			// break the button.
			RegistUIButton (ReloadButton, "OnReloadButtonClicked");
		}
	}
	
	void OnEnable ()
	{
		SetAtlasTexture(false);
		SetLabelText(false);
		CreateMaintenance();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;

		if (timer > MOVE_TIME) {

			// A new move starts only when the SpringPanel has stopped, so a drag or a running
			// spring is not interrupted.
			SpringPanel springPanel = DraggablePanel.GetComponent<SpringPanel>();

			if(!springPanel.enabled){
				Vector3 vector = springPanel.target;
				vector.x = vector.x - 600;
			
				// Wraps the row back to x = 60. With 3 boxes the bound is 60-(1800-1) = -1739. The
				// targets are 60, -540 and -1140, and the next step, -1740, returns to 60.
				if(vector.x < 60-(600*GameBoxList.Count-1)){
					vector.x = 60;
				}
				// Springs toward the new target with strength 10.
				SpringPanel.Begin(DraggablePanel, vector, 10);
			}

			timer=0;
		}
	}

	public void OnReloadButtonClicked()
	{
		Singleton<LoginManager>.Instance.Logout();
		// The callback is registered before ReLogin starts, so the completion is not missed.
		Singleton<LoginManager>.Instance.AddLoginOnFinishCallBack(OnFinishReLogin);
		Singleton<LoginManager>.Instance.ReLogin();

	}

	public void OnFinishReLogin() {
		// All three maintenance flags are cleared before switching, so the page manager does not
		// route back to this screen.
		Singleton<PageSwitchManager>.Instance.isViewVersionUp = false;
		Singleton<PageSwitchManager>.Instance.isViewMaintenance = false;
		Singleton<PageSwitchManager>.Instance.isMaintenance = false;
		Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "login_page", PageSwitchManager.Effect.Loading, new LoginPagePretask(true));
	}

	/// <summary>
	/// Sets the background texture.
	/// </summary>
	public void SetBackgroundTexture()
	{
		// The integer overload of Random.Range excludes the maximum, so the index is 0 to 3 for
		// the four names.
		int index = Random.Range(0,BackgroundTextureNameList.Count);

		string filename = BackgroundTextureNameList[index];

		TextureModel tm = TextureListModel.GetTextureModel("bg/maintenance", filename, true);

		if(tm != null){
			Background.mainTexture = tm.Texture;
		}
	}

	/// <summary>
	/// Maintenanceの表示
	/// </summary>
	public void CreateMaintenance()
	{
		SetBackgroundTexture();

		MaintenanceModel MtModel = Singleton<DataBase>.Instance.GetModel<MaintenanceModel>();

		if (MtModel != null) {

			//開始時刻
			StartDate.H0.spriteName = MtModel.dispStartTime.Substring(0,1);
			StartDate.H1.spriteName = MtModel.dispStartTime.Substring (1, 1);
			StartDate.M0.spriteName = MtModel.dispStartTime.Substring (3, 1);
			StartDate.M1.spriteName = MtModel.dispStartTime.Substring (4, 1);

			//終了時刻
			EndDate.H0.spriteName = MtModel.dispEndTime.Substring (0, 1);
			EndDate.H1.spriteName = MtModel.dispEndTime.Substring (1, 1);
			EndDate.M0.spriteName = MtModel.dispEndTime.Substring (3, 1);
			EndDate.M1.spriteName = MtModel.dispEndTime.Substring (4, 1);

			AttentionMessage.text = MtModel.message;

			// Boxes from the previous enable are destroyed first, so the row does not fill with
			// duplicates.
			foreach(GameObject boxes in GameBoxList){
				boxes.SetActive(false);
				Destroy (boxes);
			}

			GameBoxList = new List<GameObject>();

			foreach(DaldatraAppsModel daldatra in MtModel.daldatraApps)
			{
				// Children are named GameBox00, GameBox01 and so on, in the order of daldatraApps.
				GameObject GameBox = GameObjectUtility.AddChild("GameBox" + GameBoxList.Count.ToString("00"), GameBoxUIGrid.gameObject, GameBoxPrefab);
				GameBoxController GameBoxCtrl = GameBox.GetComponent<GameBoxController>();

				GameBoxCtrl.labelGameName.text = daldatra.appName;

				GameBoxCtrl.labelDescription.text = daldatra.comment;

				TextureModel tm = TextureListModel.GetTextureModel("daldatra_apps", daldatra.iconImg, true);

				if(tm != null){
					GameBoxCtrl.textureIcon.mainTexture = tm.Texture;
				}

				GameBoxCtrl.storeUrl.iOS = daldatra.link.ios;
				GameBoxCtrl.storeUrl.Android = daldatra.link.android;

				GameBox.SetActive(true);

				GameBoxList.Add(GameBox);
			}

			// Lays the new boxes out in the grid after all of them have been added.
			GameBoxUIGrid.Reposition();
		}
	}
}
