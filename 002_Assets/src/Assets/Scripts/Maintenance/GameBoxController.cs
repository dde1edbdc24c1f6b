/*
 * Holds the name, description, icon and store links for one app box built by
 * MaintenanceController. Its download button opens the Android link.
 */
using UnityEngine;

public class GameBoxController : MonoBehaviour {

	public UILabel labelGameName;

	public UILabel labelDescription;

	public UITexture textureIcon;

	[HideInInspector]
	public StoreUrl storeUrl;

	[System.Serializable]
	public class StoreUrl
	{
		public string iOS;
		public string Android;
	}

	void Start () {
	
	}

	void Update () {
	
	}

	public void OnDownloadButtonClicked()
	{
		Application.OpenURL(storeUrl.Android);
	}
}
