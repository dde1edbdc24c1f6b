/*
 * Refreshes atlas textures and label text on enable; ShowPopUpPanel and UnShowPopUpPanel just
 * rerun the enable and disable handlers, and the disable side is empty.
 */
using UnityEngine;

public class BattleResultRankPageController : UIControllerBase
{
	// Use this for initialization
	void Awake () {
	
	}

	protected void OnEnable()
	{
        SetAtlasTexture();
        SetLabelText();

	}
	
	protected void OnDisable () {

	}

    public void ShowPopUpPanel()
    {
        OnEnable();
    }
    public void UnShowPopUpPanel()
    {
        OnDisable();
    }



    public void OnBackButtonClicked()
    {

    }

    public void OnRetireButtonClicked()
    {

    }
}
