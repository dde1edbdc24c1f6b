/*
 * One entry in the tower selection list. The owner sets towerData, the reward lists and towerName;
 * Init, called lazily by the base Update, fills the title and image. The start and reward buttons
 * are wired in Awake and raise onTowerStartCb, or onTowerRewardCb with the stored lists.
 */
using UnityEngine;

/// <summary>
/// Tower select list controller.
/// </summary>
public class TowerSelectListController : TowerSelectBaseController
{
	public GameObject TowerStartButton;
    public GameObject TowerRewardButton;

    public TowerRewardDataModel[][] rewardList;
    public TowerRewardDataModel[][] clearRewardList;

    public string towerName;
	public TowerSelectionDataModel towerData;


    public delegate void OnTowerStart(GameObject sender);
	public event OnTowerStart onTowerStartCb;

    /// <summary>
    /// Carries everything needed to show a reward list, so the receiver needs no reference back to
    /// this entry.
    /// </summary>
    public delegate void OnTowerReward(GameObject sender, TowerRewardDataModel[][] rewardList, TowerRewardDataModel[][] clearRewardList, string towerName, int towerIdReward);
    public event OnTowerReward onTowerRewardCb;

void Awake ()
    {
        RegistUIButton(TowerStartButton, "OnTowerStartClicked");
        RegistUIButton(TowerRewardButton, "OnRewardInfoClicked");
    }

    public override void Init()
    {
        // Set first, so the entry is not retried each frame even when towerData is still null.
        _init = true;

		if(towerData != null)
        {
            Debug.Log("Init in SelectList");
            // Concatenating string.Empty turns a null name into an empty title.
            TowerTitle.text = towerData.towerName + string.Empty;
            // OnRewardInfoClicked reports this id, so it stays 0 until Init has run with towerData
            // set.
            TowerMstId = towerData.towerMstId;

            // For tower id 7 the image is "tower_7.png" under "tower".
            string towerImgName = "tower_" + towerData.towerMstId + ".png";
            TextureModel textureModel = TextureListModel.GetTextureModel("tower", towerImgName, true);
            // When no texture is found, the previous image stays.
            if (textureModel != null)
            {
                TowerImg.mainTexture = textureModel.Texture;
            }

        }

	}

    public void OnTowerStartClicked()
    {
		if(onTowerStartCb != null)
		{
			onTowerStartCb(gameObject);
		}
    }

    void OnRewardInfoClicked()
    {
        if(onTowerRewardCb != null)
        {
            // Passes the towerName field rather than towerData.towerName, so the owner must set it
            // separately.
            onTowerRewardCb(gameObject, rewardList, clearRewardList, towerName, TowerMstId);
        }
    }

}
