/*
 * Shows a full-size unit image in a draggable, pinch-zoomable view, with a way back to the
 * previous page. When the page is enabled, the static dataType decides which database model
 * supplies the unit's image name. That image is loaded from the "unit/full" texture list and
 * assigned to ImageTexture. Each frame, Update resizes DragPanel's clip area to follow the drag
 * camera's zoom. The return handler blocks input on both cameras before switching pages.
 */
using UnityEngine;

public class ImagePageController : UIControllerBase
{
    public enum DataType
    {
        Playerinfo = 0,
		UnitSelected,
    }

    /// <summary>
    /// Static and read in OnEnable, so callers must set it before this page is activated.
    /// </summary>
    public static DataType dataType { get; set; }

    public GameObject ReturnButton;
    public UITexture ImageTexture;
    public UIPanel DragPanel;
    public Camera DragCamera;
    public int MaxClipX;
    public int MaxClipY;
    public GameObject FrontCamera;

	private void Awake()
	{
        if (ReturnButton != null)
        {
            RegistUIButton(ReturnButton, "OnReturnButtonClicked");
        }
    }

    private void Update()
    {
        int baseheight = ImageTexture.mainTexture.height;
        int basewidth = ImageTexture.mainTexture.width;

        float max = DragCamera.GetComponent<PinchZoom>().zoomMax;
        float min = DragCamera.GetComponent<PinchZoom>().zoomMin;

        float zoomscale = Mathf.InverseLerp(min, max, DragCamera.orthographicSize);

        // Clip height is 640 per unit of orthographic size, and the width scales that by the
        // screen aspect; at size 1 on a 1280x720 screen this gives 1280*640*1/720 ≈ 1137.8 by 640.
        DragPanel.clipRange = new Vector4(DragPanel.clipRange.x, DragPanel.clipRange.y, (Screen.width * 640 * DragCamera.orthographicSize)/Screen.height, 640 * DragCamera.orthographicSize);
    }

	private void OnEnable()
	{
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, new System.Action(OnReturnButtonClicked));

		switch (ImagePageController.dataType)
		{
			//////// プレイヤー情報の画像 ////////
			case DataType.Playerinfo:
				MenuPlayerinfoModel playerInfoModel = Singleton<DataBase>.Instance.GetModel<MenuPlayerinfoModel>();

				// Returning here also skips SetAtlasTexture and SetLabelText below.
				if (playerInfoModel == null)
				{
					return;
				}

				TextureModel textureModel = TextureListModel.GetTextureModel("unit/full", playerInfoModel.leaderUnitData.unitMst.img + ".png");
					
				if (textureModel != null)
				{
					ImageTexture.mainTexture = textureModel.Texture;
				}
				break;

			case DataType.UnitSelected:
				UnitSelectedModel unitSelectedModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();

				if (unitSelectedModel == null)
				{
					return;
				}

                TextureModel textureModel2 = null;

                // Sources are tried in this order: owned unit, collection detail, then master
                // record. If none is present, the previous texture stays.
                if (unitSelectedModel.unitModel != null)
				{
                    textureModel2 = TextureListModel.GetTextureModel("unit/full", unitSelectedModel.unitModel.unitMst.img + ".png");
                }
                else if (unitSelectedModel.collectionModel != null && unitSelectedModel.collectionModel.unitDetail != null) 
                {
                    textureModel2 = TextureListModel.GetTextureModel("unit/full", unitSelectedModel.collectionModel.unitDetail.img + ".png");
                }
                else if (unitSelectedModel.unitMstModel != null)
                {
                    textureModel2 = TextureListModel.GetTextureModel("unit/full", unitSelectedModel.unitMstModel.img + ".png");
                }

                if (textureModel2 != null)
                {
                    ImageTexture.mainTexture = textureModel2.Texture;
                }

				break;
		}

        SetAtlasTexture(false);
        SetLabelText(false);
    }

    public void OnReturnButtonClicked()
    {
        // Disabling the collider and masking both cameras to the LAYER_NONE bit stops further taps
        // while the page switch loads.
        ReturnButton.GetComponent<BoxCollider>().enabled = false;

        if (FrontCamera != null)
        {
            FrontCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        }

        if (DragCamera != null)
        {
            DragCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        }

        string pageHistory = PageRoot.PopHistory(false); //何も返ってこなかった場合はハードコードで指定してるページへ

        if (pageHistory == null)
        {
            pageHistory = "menu_playerinfo_page";
        }

        Singleton<PageSwitchManager>.Instance.SwitchPage(pageHistory, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean);
        PageRoot.PopHistory(true);
    }
}
