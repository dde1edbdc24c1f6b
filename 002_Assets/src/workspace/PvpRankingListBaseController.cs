/*
 * Fills one PvP ranking row from UserData: the name, rank, points and level labels, a cover on the
 * player's own row, and a leader-unit icon built from the UnitBase prefab under the Unit child.
 * ShowTexture loads the leader's icon once the row is in range. A tap on another player's row
 * opens that player's party detail page.
 */
using UnityEngine;

public class PvpRankingListBaseController : PvpRankingBaseController {
	
	public PvpRankingDataModel UserData = null;
	
	/// <summary>
	/// The row itself is the button, and its taps go to OnFriendListInfoClicked.
	/// </summary>
	void Awake() {
		RegistUIButton(this.gameObject, "OnFriendListInfoClicked", UIButtonMessage.Trigger.OnClick);
	}
	
	/**
	 * 表示用にモデルを使って初期化する（モデルを再設定した場合はInitを呼ばないと反映されない）
	 */
	public override void Init () {
		_init = true;
		// Does nothing beyond setting _init when UserData is null. Previous icons under Unit are
		// destroyed before a fresh one is added from UnitBase.
		if (UserData != null) {
			UserNameLabel.text = UserData.userData.name + string.Empty;
			
			Rank.text = UserData.rank + string.Empty;
			Point.text = UserData.point + string.Empty;
			Level.text = Daldatra.Localization.getText("text_prefab_16") + " " + UserData.userData.level + string.Empty;
            // myId marks the player's own row; Init only turns MyCover on.
            if (UserData.userData.uid == PvpMainPageController.myId)
            {
                MyCover.SetActive(true);
            }
            if (UnitBase != null)
            {
                if (this.transform.FindChild("Unit").gameObject != null)
                {
                    foreach (Transform n in this.transform.FindChild("Unit"))
                    {
                        Destroy(n.gameObject);
                    }
                }
                GameObject child = NGUITools.AddChild(this.transform.FindChild("Unit").gameObject, UnitBase);
                LayerManager.ChangeLayerRecursively(child.transform, Config.LAYER_2DPOPUP);
                UnitBaseController UnitController = child.GetComponent<UnitBaseController>();
                if (UnitController != null)
                {
                    // Writes a positive originUnitLevel back into unitLevel on the shared
                    // leaderUnit model, so the icon shows that level.
                    if (UserData.leaderUnit.originUnitLevel > 0)
                    {
                        UserData.leaderUnit.unitLevel = UserData.leaderUnit.originUnitLevel;
                    }
                    // The party model is handed over only when isShowTexture is set. The collider
                    // is turned off so the icon does not catch the tap meant for the row.
                    if (isShowTexture == true)
                    {
                        UnitController.PartyModel = UserData.leaderUnit;
                    }
                    UnitController.collider.enabled = false;
                    UnitController.Init();
                    this.gameObject.SetActive(true);
                }

            }

		}
	}

    /// <summary>
    /// Repeats the final steps of Init for an icon controller that already exists; a null
    /// controller is ignored.
    /// </summary>
    private void CreateInfo(UnitBaseController c)
    {
        if (c != null)
        {
            if (isShowTexture == true)
            {
                c.PartyModel = UserData.leaderUnit;
            }
            c.collider.enabled = false;
            c.Init();
            this.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Compares the row's y plus 525 with panelY and returns early when the result is below it. For
    /// example, y -600 gives -75, so with panelY 0 nothing loads. Otherwise it looks up the icon
    /// named by the leader's unitDataId plus .png. The icon is set only if the row has no texture
    /// yet, so later calls leave it alone.
    /// </summary>
    public void ShowTexture(float panelY)
    {
        float fixCenter = this.transform.localPosition.y + 525;
        if(fixCenter - panelY < 0)
        {
            return;
        }
        TextureModel unitIcon = null;
        if(UserData)
        {
            unitIcon = TextureListModel.GetTextureModel("unit/icon", UserData.leaderUnit.unitDataId + ".png", true);
        }
        Transform tex = this.transform.FindChild("Unit/UnitBase(Clone)");
        if ((unitIcon != null) && tex.GetComponent<UnitBaseController>().UnitTexture.mainTexture == null)
        {
            tex.GetComponent<UnitBaseController>().UnitTexture.mainTexture = unitIcon.Texture;
        }
    }

    /// <summary>
    /// The player's own row does nothing. Another row opens the party detail page for that uid,
    /// keeps textures loaded, and returns to PvpMainPageController.returnPage.
    /// </summary>
    private void OnFriendListInfoClicked()
    {
        if (UserData.userData.uid != PvpMainPageController.myId)
        {
            PvpPartyDetailPagePretask pretask = new PvpPartyDetailPagePretask(0, PvpMainPageController.returnPage, 0, UserData.userData.uid);
            pretask.SetUnloadTextureAll(false, false);
            Singleton<PageSwitchManager>.Instance.SwitchPage("pvp_pages/pvp_party_detail_page",
                                                     PageSwitchManager.Effect.Loading,
                                                     PageSwitchManager.LoadType.Normal,
                                                     pretask,
                                                     null);
        }
    }
}
