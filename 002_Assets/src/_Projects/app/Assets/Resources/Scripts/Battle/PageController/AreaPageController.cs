/*
 * Drives the world-map screen of a battle field. It loads the field's map prefab, lights up
 * reachable cities and route squares from cached area data, and draws a road between each
 * consecutive pair while building a weighted graph. It then walks a character icon along the route
 * the graph returns to a tapped city or square. Awake builds the scene and, for each tutorial
 * step, rewrites the cached area data; OnEnable then reads that data through ActiveAreas,
 * ActiveMasses, CheckNextArrow and ShowCharacter in that order, because each step relies on the
 * tints, graph nodes and flags the earlier ones leave behind. Tap handlers share mapGraph, route,
 * crntCharaStandObj and the camera event masks, and arrival opens quest selection or a battle or
 * reward popup, while Update rotates event banners and counts down stamina recovery.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CreativeShip.Xml;
using Daldatra;
using UIControllerBaseWithBanners;

/// <summary>
/// Click handlers are registered by passing their method names as strings, so renaming
/// OnAreaButtonClicked, OnMassButtonClicked or OnEventBannerClicked also means changing the string
/// passed at registration.
/// </summary>
public class AreaPageController : UIControllerBase
{
    #region Constant
    /// <summary>
    /// Height in pixels given to every road sprite made by CreateRoad; the road's width is the
    /// distance between its two endpoints.
    /// </summary>
    private const int DefaultRoadHeigh = 30;
    #endregion

    #region Public Fields
    /// <summary>
    /// MAINカメラ
    /// </summary>
    public UICamera MainCamera;
    /// <summary>
    /// FOOTERカメラ
    /// </summary>
    public UICamera FooterCamera;
    /// <summary>
    /// アンカー中央
    /// </summary>
    public GameObject AnchorCenter;

    /// <summary>
    /// Replaced in Awake by the UIPanel on the loaded map's first child; its clip range sets the
    /// visible window and SpringPanel scrolls it to centre the arrow or the character.
    /// </summary>
    public UIPanel panel;
    /// <summary>
    /// Header widgets filled by ShowUserStatus; the stamina label, slider and countdown are
    /// refreshed again by UpdateStamina every StaminaUpdateInterval seconds.
    /// </summary>
    public UILabel RankLabel;
    public UISlider RankSlider;
    public UILabel APLabel;
    public UILabel LabelApTime;
    public UISlider APSlider;
    public UILabel LabelRankDetail;
    public UILabel SummonStoneLabel;
    public UILabel SummonPointLabel;
    public UILabel MedalLabel;
    public UILabel EnhancePointLabel;


    /// <summary>
    /// Reassigned in Awake to the "Area", "Mass" and "Road" containers inside the loaded map.
    /// Cities are looked up as "City_&lt;id&gt;" and squares as "Mass_&lt;id&gt;", and nearly every
    /// method depends on those child names.
    /// </summary>
    public GameObject AreaRoot;
    public GameObject MassRoot;
    public GameObject RoadRoot;
    /// <summary>
    /// Template cloned once per road by CreateRoad; OnEnable and OnReceiveAreaMapList switch it on
    /// only while roads are being built, so the clones start active while the template itself stays
    /// hidden.
    /// </summary>
    public GameObject RoadPrefab;
    public GameObject charaIcon;
    /// <summary>
    /// Bobbing marker for the next destination; SetNextIcon and CheckNextArrow set its position and
    /// the from/to of its TweenPosition.
    /// </summary>
    public GameObject NextArrow;
    public GameObject battleMassPopup;
    /// <summary>
    /// A city's enabled state is not stored anywhere else: it is the tint of the city's
    /// Sprite_Img_On texture, and IsAreaEnable compares only the red channel against
    /// CityEnableColor, so these two colours must differ in red.
    /// </summary>
    public Color CityDisableColor;
    public Color CityEnableColor;
    /// <summary>
    /// Label templates cloned under each city for its name (ActiveAreas) and its quest count badge
    /// (SetAreaNum).
    /// </summary>
    public UILabel LabelForAreaNameFont;
    public UILabel LabelForQuestNumFont;
    #endregion

    #region Private Fields
    /// <summary>
    /// Holds one node per city or square that takes part in routes. CreateNode appends nodes with
    /// index equal to their list position, CreateRoad links them with edges costed by road length,
    /// and Execute returns the node path that the character walks.
    /// </summary>
    private AreaMapGraph mapGraph = new AreaMapGraph();

    /// <summary>
    /// Id of the city that last received the next-arrow in ActiveAreas, 0 when none;
    /// CheckGoToNextMass compares tapped city ids against it.
    /// </summary>
    private int NextAreaId = 0;
    /// <summary>
    /// Cached from DataBase in OnEnable; the area array is re-read after an event reward is
    /// claimed.
    /// </summary>
    private AreaMapDataModel[] areas;
    private LatestPositionModel latestPosition;
    private UserDataModel userData;

    #region map walk
    /// <summary>
    /// Units per second handed to iTween, also used to turn edge costs into an estimated travel
    /// time.
    /// </summary>
    public float charaMoveSpeed = 150f;
    /// <summary>
    /// ワープが発生する秒数
    /// </summary>
    public float overTimeWape = 5f;

    /// <summary>
    /// Icon position at the previous tween update; UpdateCharaMove compares against it to pick the
    /// facing direction.
    /// </summary>
    private Vector3 befCharaPos;
    /// <summary>
    /// Nodes returned by mapGraph.Execute, walked one tween per node; routeStepCnt is the index
    /// being tweened to and isCharaMoving blocks new routes until the last node is reached.
    /// </summary>
    private List<AreaMapNode> route = new List<AreaMapNode>();
    private int routeStepCnt = 0;
    private bool isCharaMoving = false;
    #endregion walk

    /// <summary>
    /// Set by ActiveAreas whenever a next-arrow is placed and cleared by OnEnable before
    /// ActiveAreas runs; CheckNextArrow shows the arrow from it.
    /// </summary>
    private bool hasNextCity = false;
    /// <summary>
    /// Last city that ActiveAreas enabled as the source of an open road or an active first square;
    /// ShowCharacter falls back to it when the saved position's object is not found.
    /// </summary>
    private GameObject DefaultLatestCity;

    /// <summary>
    /// StaminaTimer throttles the stamina UI refresh, StaminaUpdateTimer counts seconds since the
    /// last recovery tick (seeded from the server's elapsed seconds), and StaminaIntervalSecond is
    /// the recovery period.
    /// </summary>
    private float StaminaTimer;
    private float StaminaUpdateTimer;
    private float StaminaIntervalSecond;
    #endregion Private Fields

    #region Unity Event

    private bool menu_on = false;
    /// <summary>
    /// Created only on the final else path of Awake; the battle and event popup handlers and
    /// HideEncounterBattlePopup all need it to exist.
    /// </summary>
    private MassPopupController battleMassPopupController;

    /// <summary>
    /// City or square GameObject the character stands on; it is the start node for every route, set
    /// by ShowCharacter and replaced by the tapped target when a walk starts.
    /// </summary>
    public GameObject crntCharaStandObj;
    #endregion

    #region Life Cycle

    /// <summary>
    /// EventBanners holds one child per banner built in Awake; CurrentEventIndex is the visible
    /// child, EventNum the count, and BannerTime accumulates toward the five-second switch done in
    /// Update.
    /// </summary>
    public GameObject EventBanners;
    public GameObject EventBannerBase;
    private float BannerTime = 0;
    private int CurrentEventIndex = 0;
    private int EventNum = 0;
    /// <summary>
    /// Loads the map prefab named by BattleSelectedModel.fieldId, moves the shared icon, road
    /// template and arrow into it, then branches on the tutorial step. The early tutorial steps
    /// only blank the map, seed scripted data and return before banners are built; the normal path
    /// wires buttons and the mass popup first.
    /// </summary>
    private void Awake()
    {
        #region Field
        BattleSelectedModel model = BattleSelectedModel.Get();
        // The field id, as text, is the asset name inside the "page" bundle.
        GameObject MapPrefab = AssetbundleListModel.getAssetBundle<GameObject>("page", model.fieldId.ToString());
        GameObject obj = GameObjectUtility.AddChild(AnchorCenter, MapPrefab);

        // The prefab needs Area, Mass and Road containers under its first grandchild; if one is
        // missing, FindChild yields null and reading .gameObject fails here.
        AreaRoot = obj.transform.GetChild(0).GetChild(0).FindChild("Area").gameObject;
        MassRoot = obj.transform.GetChild(0).GetChild(0).FindChild("Mass").gameObject;
        RoadRoot = obj.transform.GetChild(0).GetChild(0).FindChild("Road").gameObject;

        // Moving these three objects into the same parent as the city and square containers lets
        // their localPosition be set straight from the cities' and squares' local positions.
        charaIcon.transform.parent = obj.transform.GetChild(0).GetChild(0).transform;
        RoadPrefab.transform.parent = obj.transform.GetChild(0).GetChild(0).transform;
        NextArrow.transform.parent = obj.transform.GetChild(0).GetChild(0).transform;
        panel = obj.transform.GetChild(0).GetComponent<UIPanel>();
        // For tutorial ppt_id 335 the map camera's UICamera keeps whatever state the prefab gave
        // it.
        if (TutorialManager.ppt_id != 335)
            MainCamera.GetComponent<UICamera>().enabled = true;

        if (TutorialManager.inTutorial && TutorialManager.ppt_id == 335)
            FooterCamera.gameObject.SetActive(false);

        if (panel != null)
        {
            // Integer arithmetic keeps the clip height at 640 and scales the width by the screen
            // aspect: a 1920x1080 screen gives 1920*640/1080 = 1137 (truncated) by 640.
            panel.clipRange = new Vector4(panel.clipRange.x, panel.clipRange.y, Screen.width * 640 / Screen.height, 640);
        }

        // Banner visibility follows the tutorial; EventBanners may be unassigned, hence the null
        // checks.
        if (TutorialManager.CanShowBanner())
        {
            if (EventBanners != null)
            {
                EventBanners.SetActive(true);
            }
        }
        else
        {
            if (EventBanners != null)
            {
                EventBanners.SetActive(false);
            }
        }
        #endregion

        #region Tutorial

        // The three early tutorial branches reset every city to disabled with a hidden count badge
        // and hide every square, then seed scripted data and return, so no click handlers, popup
        // controller or banners are created on these paths.
        if (TutorialManager.IsFirstPartySelect())
        {
            mapGraph.initList();
            if (panel != null)
            {
                panel.clipRange = new Vector4(panel.clipRange.x, panel.clipRange.y, Screen.width * 640 / Screen.height, 640);
            }
            foreach (Transform t_obj in AreaRoot.transform)
            {
                SetAreaEnable(t_obj.gameObject, false);
                // A count of 0 makes SetAreaNum hide the badge's parent.
                SetAreaNum(t_obj.FindChild("Sprite_Name").FindChild("Sprite_Quest_Num").gameObject, 0);
            }
            foreach (Transform t_obj in MassRoot.transform)
            {
                SetMassActive(t_obj.gameObject, false);
            }
            // The MakeStep methods edit the area and position models cached in DataBase; OnEnable
            // later reads those edited models, so this must run before the page is enabled.
            MakeStep13Data();
            return;
        }
        else if (TutorialManager.IsFifthMap() || TutorialManager.IsFirstNormalSummon())
        {
            mapGraph.initList();
            if (panel != null)
            {
                panel.clipRange = new Vector4(panel.clipRange.x, panel.clipRange.y, Screen.width * 640 / Screen.height, 640);
            }
            foreach (Transform t_obj in AreaRoot.transform)
            {
                SetAreaEnable(t_obj.gameObject, false);
                SetAreaNum(t_obj.FindChild("Sprite_Name").FindChild("Sprite_Quest_Num").gameObject, 0);
            }
            foreach (Transform t_obj in MassRoot.transform)
            {
                SetMassActive(t_obj.gameObject, false);
            }
            MakeStep13Data();
            return;
        }
        else if (TutorialManager.IsFirstEnhancement())
        {
            mapGraph.initList();
            if (panel != null)
            {
                panel.clipRange = new Vector4(panel.clipRange.x, panel.clipRange.y, Screen.width * 640 / Screen.height, 640);
            }
            foreach (Transform t_obj in AreaRoot.transform)
            {
                SetAreaEnable(t_obj.gameObject, false);
                SetAreaNum(t_obj.FindChild("Sprite_Name").FindChild("Sprite_Quest_Num").gameObject, 0);
            }
            foreach (Transform t_obj in MassRoot.transform)
            {
                SetMassActive(t_obj.gameObject, false);
            }
            MakeStep20Data();
            return;
        }
        else
        {
            // Normal path: every city and square gets its click handler before being reset, so
            // ActiveAreas and ActiveMasses only have to switch on what the data allows.
            foreach (Transform t_obj in AreaRoot.transform)
            {
                RegistUIButtonWithoutDelay(t_obj.gameObject, "OnAreaButtonClicked");
                SetAreaEnable(t_obj.gameObject, false);
                SetAreaNum(t_obj.FindChild("Sprite_Name").FindChild("Sprite_Quest_Num").gameObject, 0);
            }
            foreach (Transform t_obj in MassRoot.transform)
            {
                RegistUIButtonWithoutDelay(t_obj.gameObject, "OnMassButtonClicked");
                SetMassActive(t_obj.gameObject, false);
            }
            // Cleared here, before ActiveMasses fills it in OnEnable.
            mapGraph.initList();
            // The popup is created under this page's parent rather than inside the scrolling map.
            GameObject popup_obj = GameObjectUtility.AddChild(transform.parent.gameObject, battleMassPopup);
           
            battleMassPopupController = popup_obj.GetComponent<MassPopupController>();
            // Each popup button is routed back to a handler on this controller, and the popup is
            // given both cameras so it can manage their input itself.
            RegistUIButtonWithoutDelay(battleMassPopupController.yesButton, "OnBattleMassYesClicked");
            RegistUIButtonWithoutDelay(battleMassPopupController.noButton, "OnBattleMassNoClicked");
            RegistUIButtonWithoutDelay(battleMassPopupController.okButton, "OnEventMassOkClicked");
            RegistUIButtonWithoutDelay(battleMassPopupController.toPresentBoxButton, "OnEventMassToPresentBoxClicked");
            battleMassPopupController.AreaCamera = MainCamera;
            battleMassPopupController.FooterCamera = FooterCamera;
            battleMassPopupController.areaPageController = this;

            if (TutorialManager.IsFirstMap())
            {
                MakeStep5Data();
                // Each scripted tutorial map sets the main camera mask to LAYER_NONE, so map taps
                // are ignored until another step restores LAYER_DEFAULT.
                MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            }
            else if (TutorialManager.IsSecondMap())
            {
                MakeStep7Data();
                MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            }
            else if (TutorialManager.IsThirdMap())
            {
                MakeStep8Data();
                MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            }
            else if (TutorialManager.IsFourthMap())
            {
                MakeStep10Data();
                MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            }
            else if (TutorialManager.IsFifthMap())
            {
                MakeStep13Data();
                MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            }
            else if (TutorialManager.IsFirstQuest())
            {
                MakeStep13Data();
                MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            }
            else if (TutorialManager.IsSixthMap())
            {
                MakeStep20Data();
                MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            }
            else if (TutorialManager.IsFirstMaterial())
            {
            }
            else if (TutorialManager.IsSeventhMap())
            {
                MakeStep20Data();
            }
            else if (TutorialManager.IsFirstEvolution())
            {
                // During the first evolution step every city and square loses its click handler.
                foreach (Transform t_obj in AreaRoot.transform)
                {
                    UnregistUIButton(t_obj.gameObject);
                }
                foreach (Transform t_obj in MassRoot.transform)
                {
                    UnregistUIButton(t_obj.gameObject);
                }
            }
            else if (TutorialManager.IsStep62_64BattleStart())
            {
            }
        }

        #endregion

        // Builds one banner per entry of type 0 or 4. Only the first built banner starts visible
        // and clickable; the others start at alpha 0 with their collider off until changeBanner
        // fades them in.
        if (TutorialManager.CanOpenMap() && EventBanners != null)
        {
            BannerInfoModel[] EventBannerData = Singleton<DataBase>.Instance.GetModel<BannerInfoModel[]>();
            clearEventBanners();
            EventNum = 0;
            foreach (BannerInfoModel model_event in EventBannerData)
            {
                if (model_event.type != 0 && model_event.type != 4) continue;
                GameObject banner = CreateEventBannerItem();

                // Only the banner currently shown may take clicks; changeBanner moves the enabled
                // collider along with the fade.
                banner.collider.enabled = EventNum == 0 ? true : false;
                TextureModel tm;
                // The external image is used only when both its domain and its name are non-empty;
                // otherwise the image comes from the "banner" texture set. A null texture model
                // leaves the prefab's texture in place.
                if (!String.IsNullOrEmpty(model_event.externalImgDomain) && !String.IsNullOrEmpty(model_event.externalImg))
                {
                    tm = TextureListModel.GetTextureModel("banner/external", model_event.externalImg, true);
                }
                else
                {
                    tm = TextureListModel.GetTextureModel("banner", model_event.img, true);
                }

                if (tm != null)
                {
                    banner.transform.FindChild("Banner").gameObject.GetComponent<UITexture>().mainTexture = tm.Texture;
                }
                banner.transform.FindChild("Banner").gameObject.GetComponent<UITexture>().alpha = EventNum == 0 ? 1 : 0;

                // With shadow 0 the bg keeps its prefab alpha; any other value keeps bg active but
                // shows it only on the first banner, and only when shadow is exactly 1.
                if (model_event.shadow == 0)
                {
                    banner.transform.FindChild("bg").gameObject.SetActive(true);
                }
                else
                {
                    banner.transform.FindChild("bg").gameObject.SetActive(true);
                    banner.transform.FindChild("bg").gameObject.GetComponent<UITexture>().alpha = (EventNum == 0 && model_event.shadow == 1) ? 1 : 0;
                }
                // Pairs the banner object with its model so OnEventBannerClicked can resolve the
                // clicked banner back through GetBannerModelFromButton.
                this.SetBannerButtonName(banner, model_event);

                RegistUIButton(banner, "OnEventBannerClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
                EventNum++;
            }
        }
    }

    #endregion

    #region OnEnable
    /// <summary>
    /// 画面表示処理終了時（UIPageControllerから呼ばれる）
    /// </summary>
    public void OnEnable()
    {
        // Runs on every activation: atlas and labels are refreshed first, and any
        // PartyRuntimeModel left in DataBase is cleared.
        SetAtlasTexture();
        SetLabelText();
        PartyRuntimeModel partyRuntimeModel = Singleton<DataBase>.Instance.GetModel<PartyRuntimeModel>();
        if (partyRuntimeModel)
        {
            Singleton<DataBase>.Instance.SetModel<PartyRuntimeModel>(null);
        }

        // Outside tutorial ppt_id 335, popup input is limited to the 2D popup layer, the main
        // camera is re-enabled after a second when no tutorial is active, and the character,
        // currency header and arrow are shown while banners are hidden.
        if (TutorialManager.ppt_id != 335)
        {
            MassPopupController popupCamera = FindObjectOfType<MassPopupController>();
            if (popupCamera != null)
            {
                popupCamera.gameObject.transform.FindChild("Popup Camera").GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
            }
            if (!TutorialManager.inTutorial)
            {
                StartCoroutine(EnableCamera());
            }
            SetCharacterVisible();

            SummonStoneLabel.transform.parent.gameObject.SetActive(true);
            EventBanners.SetActive(false);
            NextArrow.SetActive(true);
        }

        // One second after enabling, advances a scripted tutorial step: SetTutorialStatus builds
        // the request, the connection is started, and on success the next conversation or overlay
        // page opens for that status. Only the first matching branch runs.
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(1.0f, delegate ()
        {
            if (TutorialManager.IsFirstMap())
            {
                TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.BeforeSecondBattleStart, delegate (APIRequestBase api)
                {
                    Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate ()
                    {
                        PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.BeforeSecondBattleStart));
                    }, PageSwitchManager.Effect.None);
                });
            }
            else if (TutorialManager.IsSecondMap())
            {
                TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.SecondBattleEnd, delegate (APIRequestBase api)
                {
                    Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate ()
                    {
                        PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.SecondBattleEnd));
                    }, PageSwitchManager.Effect.None);
                });
            }
            else if (TutorialManager.IsThirdMap())
            {
                TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.BeforeThirdBattleStart, delegate (APIRequestBase api)
                {
                    Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate ()
                    {
                        PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.BeforeThirdBattleStart));
                    }, PageSwitchManager.Effect.None);
                });
            }
            else if (TutorialManager.IsFourthMap())
            {
                TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.ThirdBattleEnd, delegate (APIRequestBase api)
                {
                    Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate ()
                    {
                        PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.ThirdBattleEnd));
                    }, PageSwitchManager.Effect.None);
                });
            }
            else if (TutorialManager.IsFifthMap())
            {
                TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FourthBattleEnd, delegate (APIRequestBase api)
                {
                    Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate ()
                    {
                        PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FourthBattleEnd));
                    }, PageSwitchManager.Effect.None);
                });
            }
            else if (TutorialManager.IsSixthMap())
            {
                TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstEnhancementEnd, delegate (APIRequestBase api)
                {
                    Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate ()
                    {
                        PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FirstEnhancementEnd));
                    }, PageSwitchManager.Effect.None);
                });
            }
            else if (TutorialManager.IsFirstPartySelect() || TutorialManager.IsFirstPartySelectStart())
            {
                // The same two tutorial states lead either to the party-select start (only when
                // IsFirstPartySelect and ppt_id is below 220) or to the party-select end.
                if (TutorialManager.ppt_id < 220 && TutorialManager.IsFirstPartySelect())
                {
                    FlurryManager.Instance.LogEvent("Completed Summon tutorial");
                    GameObject sprite_Info = GameObject.Find("Sprite_Info");
                    if (sprite_Info != null)
                    {
                        sprite_Info.SetActive(false);
                    }
                    TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstPartySelectStart, delegate (APIRequestBase api)
                    {
                        Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate ()
                        {
                            PageSwitchManager.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialCommonPretask());
                        }, PageSwitchManager.Effect.None);
                    });
                }
                else
                {
                    TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstPartySelectEnd, delegate (APIRequestBase api)
                    {
                        Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate ()
                        {
                            PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FirstPartySelectEnd));
                        }, PageSwitchManager.Effect.None);
                    });
                }
            }
            else if (TutorialManager.IsFirstEnhancement())
            {
                // With order below 183 the start status is sent to the server before the
                // conversation opens; otherwise the conversation opens straight away without a
                // request.
                if (TutorialManager.order < 183)
                {
                    TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstEnhancementStart, delegate (APIRequestBase api)
                    {
                        Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate ()
                        {
                            PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FirstEnhancementStart));
                        }, PageSwitchManager.Effect.None);
                    });
                }
                else
                {
                    PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FirstEnhancementStart));
                }

            }
            else if (TutorialManager.IsFirstEvolution())
            {
                // The info sprite is found by name across the whole scene and hidden before the
                // overlay opens.
                GameObject sprite_Info = GameObject.Find("Sprite_Info");
                if (sprite_Info != null)
                {
                    sprite_Info.SetActive(false);
                }
                TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstEvolutionStart, delegate (APIRequestBase api)
               {
                   Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate ()
                   {
                       TutorialManager.showingPpt = 273;
                       PageSwitchManager.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialCommonPretask());
                   }, PageSwitchManager.Effect.None);
               });
            }
            else if (TutorialManager.IsFirstMaterial())
            {
                GameObject sprite_Info = GameObject.Find("Sprite_Info");
                if (sprite_Info != null)
                {
                    sprite_Info.SetActive(false);
                }
                TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstMaterialStart, delegate (APIRequestBase api)
                {

                    Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate ()
                    {
                        PageSwitchManager.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialCommonPretask());
                    }, PageSwitchManager.Effect.None);
                });
            }
        });

        // Cleared before ActiveAreas so a flag from a previous activation cannot keep the arrow
        // showing.
        hasNextCity = false;

        // Loads userData, which the stamina timers read further down, so it must come first.
        ShowUserStatus();

        // The template stays active only while roads are cloned, so the clones start active and
        // the template itself is hidden afterwards.
        RoadPrefab.SetActive(true);
        areas = Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
        latestPosition = Singleton<DataBase>.Instance.GetModel<LatestPositionModel>();
        // Order matters: ActiveAreas tints cities, ActiveMasses uses those tints through
        // IsAreaEnable to pick which cities spawn roads and graph nodes, CheckNextArrow reads
        // hasNextCity, and ShowCharacter may fall back to DefaultLatestCity.
        ActiveAreas(areas);

        ActiveMasses(areas);
        CheckNextArrow();

        ShowCharacter();

        RoadPrefab.SetActive(false);

        if (NextArrow.activeSelf)
        {
            // Scrolls the panel by the negated arrow position so the arrow sits at the panel
            // centre; an arrow at (300, -120) gives a target of (-300, 120).
            SpringPanel spring = SpringPanel.Begin(panel.gameObject, new Vector3(NextArrow.transform.localPosition.x * -1, NextArrow.transform.localPosition.y * -1, 0), 8.0f);
            spring.onFinished = delegate ()
            {
                //force springpanel works
                panel.GetComponent<UIDraggablePanel>().RestrictWithinBounds(true);
            };
        }
        else
        {
            // Without an arrow the view centres on the character's standing object, which
            // ShowCharacter has just set.
            SpringPanel spring = SpringPanel.Begin(panel.gameObject, new Vector3(crntCharaStandObj.transform.localPosition.x * -1, crntCharaStandObj.transform.localPosition.y * -1, 0), 8.0f);
            spring.onFinished = delegate ()
            {
                //force springpanel works
                panel.GetComponent<UIDraggablePanel>().RestrictWithinBounds(true);
            };
        }

        // The countdown resumes from the server's elapsed seconds: with a 300-second interval and
        // 120 elapsed, UpdateStamina shows 3:00 remaining.
        StaminaIntervalSecond = userData.staminaRecoveryIntervalSec;
        StaminaUpdateTimer = userData.elapsedSecond;

        //disable collider if need
        if (TutorialManager.IsFifthMap() || TutorialManager.IsFirstPartySelect() || TutorialManager.IsFirstMaterial() || TutorialManager.IsFirstEnhancement() || TutorialManager.IsFirstEvolution())
        {
            // In these tutorial steps every city and square stops taking taps, and the icon moves
            // to LAYER_FRONT2D, the layer SetCharacterVisible gives the footer camera.
            foreach (Transform t_obj in AreaRoot.transform)
            {
                BoxCollider boxCollider = t_obj.gameObject.GetComponent<BoxCollider>();
                if (boxCollider != null)
                {
                    boxCollider.enabled = false;
                }
            }
            foreach (Transform t_obj in MassRoot.transform)
            {
                BoxCollider boxCollider = t_obj.gameObject.GetComponent<BoxCollider>();
                if (boxCollider != null)
                {
                    boxCollider.enabled = false;
                }
            }
            LayerManager.ChangeLayerRecursively(charaIcon.transform, Config.LAYER_FRONT2D);
        }

        // For tutorial ppt_id 331 the view scrolls to a fixed offset, the arrow, icon and medal
        // section are hidden, both cameras ignore input, and the overlay opens two seconds later.
        if (TutorialManager.inTutorial && TutorialManager.CanShowMapTutorial() && TutorialManager.ppt_id == 331)
        {
            SpringPanel spring = SpringPanel.Begin(panel.gameObject, new Vector3(0, -440, 0), 8.0f);
            spring.onFinished = delegate ()
            {
                //force springpanel works
                panel.GetComponent<UIDraggablePanel>().RestrictWithinBounds(true);
            };

            NextArrow.SetActive(false);
            charaIcon.SetActive(false);
            MedalLabel.transform.parent.gameObject.SetActive(false);
            MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            FooterCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            StartCoroutine(EnableTutorialOverlay());
        }
        else if (TutorialManager.inTutorial && TutorialManager.ppt_id == 335)
        {
            // For tutorial ppt_id 335 the view scrolls to a fixed offset, the icon is hidden, the
            // footer ignores input and the overlay opens at once.
            SpringPanel spring = SpringPanel.Begin(panel.gameObject, new Vector3(-210, -195, 0), 8.0f);
            spring.onFinished = delegate ()
            {
                //force springpanel works
                panel.GetComponent<UIDraggablePanel>().RestrictWithinBounds(true);
            };

            charaIcon.SetActive(false);
            FooterCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            PageSwitchManager.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
        }

        // Runs last so it overrides the arrow that CheckNextArrow and the earlier branch may have
        // shown.
        if (TutorialManager.IsFifthMap() || TutorialManager.IsFirstEnhancement() || TutorialManager.IsFirstEvolution())
        {
            NextArrow.SetActive(false);
        }
    }

    /// <summary>
    /// Delays the overlay so it opens after the two-second spring scroll started in OnEnable.
    /// </summary>
    private IEnumerator EnableTutorialOverlay()
    {
        yield return new WaitForSeconds(2.0f);
        PageSwitchManager.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
    }

    /// <summary>
    /// Shows the icon and switches the footer camera to the icon's layer and the main camera's
    /// UICamera back on.
    /// </summary>
    public void SetCharacterVisible()
    {
        charaIcon.SetActive(true);
        FooterCamera.gameObject.SetActive(true);
        FooterCamera.eventReceiverMask = 1 << Config.LAYER_FRONT2D;
        MainCamera.GetComponent<UICamera>().enabled = true;
    }

    /// <summary>
    /// Lets other pages show or hide the banner strip.
    /// </summary>
    public void ShowBaner(bool visible)
    {
        EventBanners.SetActive(visible);
    }
    #endregion OnEnable

    #region Stamina
    /// <summary>
    /// ユーザスタミナUI更新
    /// </summary>
    private void UpdateStamina()
    {
        // Only while stamina is below its maximum: once the timer passes the interval, one
        // recovery value is added and the timer restarts; the label then shows the remainder.
        // Example: interval 180 and timer 45.7 give (int)134.3 = 134 seconds, shown as 2 minutes
        // 14 seconds.
        if (userData.stamina < userData.staminaMax)
        {
            LabelApTime.gameObject.SetActive(true);
            if (StaminaUpdateTimer > StaminaIntervalSecond)
            {
                userData.stamina += userData.staminaRecoveryVal;
                StaminaUpdateTimer = 0;
            }
            int staminaTimeS = (int)(StaminaIntervalSecond - StaminaUpdateTimer);
            TimeSpan ts = new TimeSpan(0, 0, staminaTimeS);
            LabelApTime.text = string.Format(Localization.getText("text_stamina_time"), ts.Minutes, ts.Seconds);
        }
        else
        {
            LabelApTime.gameObject.SetActive(false);
        }
        // Gauge text and slider are rewritten on every call, also when stamina is full.
        APLabel.text = string.Format(Localization.getText("text_stamina_gauge"), userData.stamina, userData.staminaMax);
        APSlider.value = (float)userData.stamina / (float)userData.staminaMax;
    }
    #endregion

    #region Update

    /// <summary>
    /// Seconds between stamina UI refreshes.
    /// </summary>
    private float StaminaUpdateInterval = 0.5f;
    private void Update()
    {
        // Banners rotate every five seconds, and only while the map may be opened.
        if (TutorialManager.CanOpenMap())
        {
            BannerTime += Time.deltaTime;
            if (BannerTime > 5) {
                BannerTime = 0;
                changeBanner();
            }
        }

        // The recovery timer advances every frame while the UI refresh is throttled, so the
        // countdown stays exact between refreshes.
        StaminaUpdateTimer += Time.deltaTime;
        StaminaTimer += Time.deltaTime;
        if (StaminaTimer > StaminaUpdateInterval)
        {
            UpdateStamina();
            StaminaTimer = 0;
        }

        // The walk lock taken in OnAreaButtonClicked or OnMassButtonClicked ends only here, once
        // some later step restores the main camera mask to LAYER_DEFAULT (for example
        // OnBattleMassNoClicked or EnableCamera).
        if (forbiddenMove == true && MainCamera != null && MainCamera.GetComponent<UICamera>().eventReceiverMask == 1 << Config.LAYER_DEFAULT)
        {
            forbiddenMove = false;
        }
    }

    /// <summary>
    /// Cross-fades from the current banner to the next, wrapping around: with 3 banners and
    /// CurrentEventIndex 2 the next is 0. It returns with fewer than two banners, or when the
    /// current banner has no TweenAlpha on its root.
    /// </summary>
    private void changeBanner() {
        int next = 0;
        if (CurrentEventIndex < EventNum - 1)
        {
            next = CurrentEventIndex + 1;
        }
        else
        {
            next = 0;
        }


        if (EventNum < 2) return;
        GameObject current = EventBanners.transform.GetChild(CurrentEventIndex).gameObject;
        TweenAlpha tween_alpha_c = current.GetComponent<TweenAlpha>();
        if (tween_alpha_c == null) return;
        // The root TweenAlpha only supplies the duration; the fades are run on the Banner and bg
        // children, and the bg fade reuses the duration of the tweener just created.
        tween_alpha_c = UITweener.Begin<TweenAlpha>(current.transform.FindChild("Banner").gameObject, tween_alpha_c.duration);
        tween_alpha_c.from = 1;
        tween_alpha_c.to = 0;
        tween_alpha_c.delay = 0;
        tween_alpha_c.Play();
        tween_alpha_c = UITweener.Begin<TweenAlpha>(current.transform.FindChild("bg").gameObject, tween_alpha_c.duration);
        tween_alpha_c.from = 1;
        tween_alpha_c.to = 0;
        tween_alpha_c.delay = 0;
        tween_alpha_c.Play();

        // Only the banner fading in stays clickable.
        current.collider.enabled = false;

        GameObject next_banner = EventBanners.transform.GetChild(next).gameObject;
        TweenAlpha tween_alpha = next_banner.GetComponent<TweenAlpha>();
        // If the next banner has no TweenAlpha, the current one has already faded out and lost its
        // collider while CurrentEventIndex stays unchanged.
        if (tween_alpha == null) return;
        tween_alpha = UITweener.Begin<TweenAlpha>(next_banner.transform.FindChild("Banner").gameObject, tween_alpha.duration);
        tween_alpha.from = 0;
        tween_alpha.to = 1;
        // The fade-in starts one second after the fade-out so the two overlap only partly.
        tween_alpha.delay = 1;
        tween_alpha.Play();
        tween_alpha = UITweener.Begin<TweenAlpha>(next_banner.transform.FindChild("bg").gameObject, tween_alpha.duration);
        tween_alpha.from = 0;
        tween_alpha.to = 1;
        tween_alpha.delay = 1;
        tween_alpha.Play();
        next_banner.collider.enabled = true;
        CurrentEventIndex = next;
    }
    #endregion
    #region User Status
    /// <summary>
    /// Reads the user model and fills the header; nothing changes when it is null. Rank progress is
    /// measured within the current level: exp 1250, accumExp 1000 and nextExp 500 show 250/500 and
    /// a half-full slider.
    /// </summary>
    public void ShowUserStatus()
    {
        userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        if (userData != null)
        {
            LabelApTime.gameObject.SetActive(false);
            APLabel.text = string.Format(Localization.getText("text_stamina_gauge"), userData.stamina, userData.staminaMax);
            RankLabel.text = string.Format(Localization.getText("text_info_rank"), userData.level);
            APSlider.value = (float)userData.stamina / (float)userData.staminaMax;

            // At or above maxLevel the slider is pinned full and a fixed text replaces the
            // numbers.
            if (userData.level >= userData.playerParameterMst.maxLevel)
            {
                LabelRankDetail.text = string.Format(Localization.getText("text_prefab_21"));
                RankSlider.value = 1.0f;
            }
            else
            {
                RankSlider.value = (float)(userData.exp - userData.playerParameterMst.accumExp) / (float)(userData.playerParameterMst.nextExp);
                LabelRankDetail.text = string.Format("{0}/{1}", userData.exp - userData.playerParameterMst.accumExp, userData.playerParameterMst.nextExp);
            }

            // Currencies are shown as plain numbers with no formatting.
            SummonStoneLabel.text = userData.coin + "";
            SummonPointLabel.text = userData.gachaPoint + "";
            MedalLabel.text = userData.medal + "";
            EnhancePointLabel.text = userData.unitGrowthPoint + "";
        }
    }

    /// <summary>
    /// Fetches the user from the server; on success OnReceiveUserInfo stores it and redraws the
    /// header.
    /// </summary>
    public void UpdateUserStatus()
    {
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<UserDataRes>("/user", OnReceiveUserInfo);

        Singleton<APIManager>.Instance.StartConnection(api);
    }

    /// <summary>
    /// A failed response is only logged, and the header keeps its old values.
    /// </summary>
    private void OnReceiveUserInfo(UserDataRes res)
    {
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.SetModel(res.user);
            ShowUserStatus();
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }
    #endregion

    /// <summary>
    /// For each area: sets the city image from the "area/city" bundle, adds a name label and the
    /// quest count, enables cities by road state, and places the next-arrow. Cities named by no
    /// area stay as Awake left them.
    /// </summary>
    public void ActiveAreas(AreaMapDataModel[] models)
    {
        if (models == null)
            return;


        foreach (AreaMapDataModel m in models)
        {
            GameObject obj_ = AreaRoot.transform.FindChild("City_" + m.areaId.ToString()).FindChild("Sprite_Name").gameObject;
            if (obj_ == null)
                continue;

            Texture2D tex2 = AssetbundleListModel.getAssetBundle<Texture2D>("area/city", m.cityIcon);
            obj_.transform.parent.FindChild("Sprite_Img_On").gameObject.GetComponent<UITexture>().mainTexture = tex2;

            GameObject labelForAreaName = GameObjectUtility.AddChild("LabelForAreaName", obj_, LabelForAreaNameFont.gameObject);
            labelForAreaName.transform.localPosition = new Vector3(0, -6, 0);
            labelForAreaName.transform.localScale = new Vector3(1f, 1f, 1f);
            UILabel labelForAreaNameComp = labelForAreaName.GetComponent<UILabel>();
            if (labelForAreaNameComp != null)
            {
                labelForAreaNameComp.text = m.areaName;
            }

            // Updates the badge under Sprite_Name; a count of 0 hides it.
            SetAreaNum(obj_.transform.FindChild("Sprite_Quest_Num").gameObject, m.questNum);

            if (m.nextAreas != null)
            {
                foreach (var n in m.nextAreas)
                {
                    // An open road enables both its endpoints, and DefaultLatestCity is
                    // overwritten each time, so it ends as the last such source city in data
                    // order.
                    if (n.roadOpenFlag == 1)
                    {
                        Transform thisArea = AreaRoot.transform.FindChild("City_" + m.areaId.ToString());
                        if (thisArea != null)
                        {
                            SetAreaEnable(thisArea.gameObject);
                            DefaultLatestCity = thisArea.gameObject;
                        }
                        Transform nextArea = AreaRoot.transform.FindChild("City_" + n.areaId.ToString());
                        if (nextArea != null)
                        {
                            SetAreaEnable(nextArea.gameObject);
                        }

                    }
                    else if (n.areaMass != null && n.areaMass.Length > 0 && n.areaMass[0].massStatus != -1)
                    {
                        Transform thisArea = AreaRoot.transform.FindChild("City_" + m.areaId.ToString());
                        if (thisArea != null)
                        {
                            SetAreaEnable(thisArea.gameObject);
                            DefaultLatestCity = thisArea.gameObject;
                        }
                    }
                }
            }
            // Next-arrow priority: two tutorial checks pin the arrow to City_4 or City_11 whatever
            // the area is, yet NextAreaId still takes this area's id, so after the loop it holds
            // the last area's id; otherwise a flagged area gets the arrow, and the last flagged
            // area wins.
            if (TutorialManager.IsNextStepIsControledByTutorial())
            {
                GameObject area_obj = AreaRoot.transform.FindChild("City_" + 4).gameObject;
                if (area_obj == null)
                    continue;

                SetNextIcon(area_obj);
                NextAreaId = m.areaId;
                hasNextCity = true;
            }
            else if (TutorialManager.IsReleaseFirstMapEnd())
            {
                GameObject area_obj = AreaRoot.transform.FindChild("City_" + 11).gameObject;
                if (area_obj == null)
                    continue;

                SetNextIcon(area_obj);
                NextAreaId = m.areaId;
                hasNextCity = true;
            }
            else if (m.nextIconOnFlag == 1)
            {
                GameObject area_obj = AreaRoot.transform.FindChild("City_" + m.areaId.ToString()).gameObject;
                if (area_obj == null)
                    continue;

                SetNextIcon(area_obj);
                NextAreaId = m.areaId;
                hasNextCity = true;
            }
        }

        // If the data enabled no city at all, the arrow's city is enabled so there is still one
        // place to tap.
        if (NoAreaEnabled() && NextAreaId != 0)
        {
            SetAreaEnable(AreaRoot.transform.FindChild("City_" + NextAreaId).gameObject);
        }

    }

    /// <summary>
    /// Places the arrow on a city with small offsets (15 lower for images at least 300 tall, 20
    /// right for City_44) and bobs it near the top of the city's bounds: a bounds height of 120
    /// makes it move between y+40 and y+60.
    /// </summary>
    public void SetNextIcon(GameObject Area)
    {
        if (Area == null) return;

        float Y = 0;
        float X = 0;

        if (Area.transform.FindChild("Sprite_Img_On").gameObject.GetComponent<UITexture>().height >= 300) Y = -15;
        if (Area.name == "City_44") X = 20;

        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(Area.transform, true);

        NextArrow.transform.localPosition = new Vector3(Area.transform.localPosition.x + X, Area.transform.localPosition.y + Y, 0);
        NextArrow.GetComponent<TweenPosition>().from = new Vector3(NextArrow.transform.localPosition.x, NextArrow.transform.localPosition.y + ((float)bounds.size.y / 2.0f - 20), 0);
        NextArrow.GetComponent<TweenPosition>().to = new Vector3(NextArrow.transform.localPosition.x, NextArrow.transform.localPosition.y + ((float)bounds.size.y / 2.0f), 2);
    }
    /// <summary>
    /// True when no city carries the enabled tint, including when AreaRoot has no children.
    /// </summary>
    public bool NoAreaEnabled()
    {
        foreach (Transform t_obj in AreaRoot.transform)
        {
            if (IsAreaEnable(t_obj.gameObject))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// For each enabled city that has next areas, it adds the city's node, then walks each open or
    /// started route, activating squares in list order, setting their look and node data, and
    /// drawing roads from point to point up to the destination city. City 3 with squares 10, 11, 12
    /// toward city 4 gives roads 3-10, 10-11, 11-12 and 12-4, so the order of areaMass decides the
    /// chain.
    /// </summary>
    public void ActiveMasses(AreaMapDataModel[] models)
    {
        if (models == null)
            return;

        foreach (AreaMapDataModel m in models)
        {
            GameObject fromArea = AreaRoot.transform.FindChild("City_" + m.areaId.ToString()).gameObject;
            if (fromArea == null)
                continue;

            if (IsAreaEnable(fromArea) && m.nextAreas != null)
            {

                addMapGraphNode(fromArea, m);

                foreach (NextAreaDataModel n in m.nextAreas)
                {
                    // Each route chains from its source city again, so squares of different routes
                    // are never linked to each other.
                    GameObject lastMass = fromArea;
                    if (n.roadOpenFlag == 1 || (n.areaMass != null && n.areaMass.Length > 0 && n.areaMass[0].massStatus != -1))
                    {
                        if (n.areaMass != null && n.areaMass.Length > 0)
                        {
                            foreach (AreaMassDataModel nm in n.areaMass)
                            {
                                GameObject nmObj = MassRoot.transform.FindChild("Mass_" + nm.massId.ToString()).gameObject;
                                if (nmObj == null)
                                {
                                    continue;
                                }
                                SetMassActive(nmObj);
                                SetMassEnable(nmObj, nm.massStatus);

                                addMapGraphNode(nmObj, nm);

                                CreateRoad(lastMass, nmObj);
                                lastMass = nmObj;

                                // An event square (type 2) that is not cleared also shows its box,
                                // whose look replaces the status sprites set just above.
                                if (nm.massType == 2 && nm.massStatus != 1)
                                {
                                    SetMassBoxActive(nmObj, nm.massStatus);
                                }
                            }
                        }

                        Transform nextArea = AreaRoot.transform.FindChild("City_" + n.areaId.ToString());
                        if (nextArea != null)
                        {
                            // The destination gets a node even when its own city is still
                            // disabled, so routes can end there.
                            addMapGraphNode(nextArea.gameObject, n);

                            CreateRoad(lastMass, nextArea.gameObject);
                        }
                    }
                    else
                    {
                        continue;
                    }
                }

            }
        }
    }

    /// <summary>
    /// One node per GameObject, stored on its AreaMapBtnId. The area overloads keep the first node
    /// they find, while the square overload refreshes type and status on an existing node so that
    /// re-reading data after a reward updates it.
    /// </summary>
    private void addMapGraphNode(GameObject obj, AreaMapDataModel model)
    {

        if (obj.GetComponent<AreaMapBtnId>().node == null)
        {
            AreaMapNode node = CreateNode(obj);
            node.areaId = model.areaId;

            obj.GetComponent<AreaMapBtnId>().node = node;
        }
    }

    private void addMapGraphNode(GameObject obj, AreaMassDataModel model)
    {

        if (obj.GetComponent<AreaMapBtnId>().node == null)
        {
            AreaMapNode node = CreateNode(obj);
            node.massId = model.massId;
            node.massType = model.massType;
            node.massStatus = model.massStatus;
            obj.GetComponent<AreaMapBtnId>().node = node;
        }
        else
        {
            obj.GetComponent<AreaMapBtnId>().node.massId = model.massId;
            obj.GetComponent<AreaMapBtnId>().node.massType = model.massType;
            obj.GetComponent<AreaMapBtnId>().node.massStatus = model.massStatus;
        }
    }

    private void addMapGraphNode(GameObject obj, NextAreaDataModel model)
    {
        if (obj.GetComponent<AreaMapBtnId>().node == null)
        {
            AreaMapNode node = CreateNode(obj);
            node.areaId = model.areaId;
            obj.GetComponent<AreaMapBtnId>().node = node;
        }

    }

    /// <summary>
    /// The index is the node's position in mapGraph.nodes, and pos is the local position the walk
    /// tween targets.
    /// </summary>
    private AreaMapNode CreateNode(GameObject obj)
    {
        AreaMapNode node = new AreaMapNode();
        node.index = mapGraph.nodes.Count;
        node.pos = obj.transform.localPosition;
        mapGraph.nodes.Add(node);
        return node;
    }

    /// <summary>
    /// A null object counts as disabled; otherwise only the red channel of the Sprite_Img_On tint
    /// is compared with CityEnableColor.
    /// </summary>
    public bool IsAreaEnable(GameObject AreaObject)
    {
        if (null == AreaObject)
        {
            return false;
        }

        if (AreaObject.transform.FindChild("Sprite_Img_On").gameObject.GetComponent<UITexture>().color.r == CityEnableColor.r)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Applies the enabled or disabled tint that IsAreaEnable reads back.
    /// </summary>
    public void SetAreaEnable(GameObject AreaObject, bool enable = true)
    {
        if (null == AreaObject)
        {
            return;
        }

        if (enable == true)
        {
            AreaObject.transform.FindChild("Sprite_Img_On").gameObject.GetComponent<UITexture>().color = CityEnableColor;
        }
        else
        {
            AreaObject.transform.FindChild("Sprite_Img_On").gameObject.GetComponent<UITexture>().color = CityDisableColor;
        }
    }
    /// <summary>
    /// Unlike SetAreaEnable, this hides or shows the whole city object.
    /// </summary>
    public void SetAreaVisble(GameObject AreaObject, bool visible = true)
    {
        if (null == AreaObject)
        {
            return;
        }

        AreaObject.SetActive(visible);

    }

    /// <summary>
    /// Creates the count label once and reuses it afterwards. The text is clamped to 1..999 and the
    /// badge is hidden for counts of 0 or less, so 0 gives a hidden "1" and 1500 shows "999".
    /// </summary>
    public void SetAreaNum(GameObject parent, int num)
    {
        GameObject labelForQuestNum;
        if (parent.transform.FindChild("LabelForQuestNum") == null)
        {
            labelForQuestNum = GameObjectUtility.AddChild("LabelForQuestNum", parent, LabelForQuestNumFont.gameObject);
            labelForQuestNum.transform.localPosition = new Vector3(-2, -1, 0);
            labelForQuestNum.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            labelForQuestNum = parent.transform.FindChild("LabelForQuestNum").gameObject;
        }

        UILabel labelForQuestNumComp = labelForQuestNum.GetComponent<UILabel>();
        if (labelForQuestNumComp != null)
        {
            labelForQuestNumComp.text = string.Empty + Mathf.Clamp(num, 1, 999);
            parent.gameObject.SetActive(num <= 0 ? false : true);
        }
    }

    /// <summary>
    /// Shows or hides a whole square.
    /// </summary>
    public void SetMassActive(GameObject MassObject, bool active = true)
    {
        MassObject.SetActive(active);
    }

    /// <summary>
    /// Does nothing for squares without a Sprite_Box child; otherwise toggles the box and applies
    /// the box look.
    /// </summary>
    public void SetMassBoxActive(GameObject MassObject, int status, bool active = true)
    {
        Transform boxObject = MassObject.transform.FindChild("Sprite_Box");
        if (boxObject != null)
        {
            boxObject.gameObject.SetActive(active);
            SetBoxMassEnable(MassObject, status);
        }
    }
    /// <summary>
    /// Box look: taps are allowed only for status 0, the hover colour and scale effects are
    /// switched off, and the cleared sprite is shown whatever the status.
    /// </summary>
    public void SetBoxMassEnable(GameObject MassObject, int status)
    {
        if (null == MassObject)
        {
            return;
        }

        MassObject.GetComponent<BoxCollider>().enabled = (status == 0);
        MassObject.GetComponent<UIButtonColorCurve>().enabled = false;
        MassObject.GetComponent<UIButtonScaleCurve>().enabled = false;

        MassObject.transform.FindChild("Sprite_Point_Clear").gameObject.GetComponent<UISprite>().enabled = true;
        MassObject.transform.FindChild("Sprite_Point_Off").gameObject.GetComponent<UISprite>().enabled = false;
        MassObject.transform.FindChild("Sprite_Point_On").gameObject.GetComponent<UISprite>().enabled = false;
    }
    /// <summary>
    /// Maps status to look: 1 shows the cleared sprite, -1 the off sprite, 0 the on sprite and the
    /// only enabled collider; any other value shows none of the three.
    /// </summary>
    public void SetMassEnable(GameObject MassObject, int status)
    {
        if (null == MassObject)
        {
            return;
        }

        MassObject.GetComponent<BoxCollider>().enabled = (status == 0);
        MassObject.transform.FindChild("Sprite_Point_Clear").gameObject.GetComponent<UISprite>().enabled = (status == 1);
        MassObject.transform.FindChild("Sprite_Point_Off").gameObject.GetComponent<UISprite>().enabled = (status == -1);
        MassObject.transform.FindChild("Sprite_Point_On").gameObject.GetComponent<UISprite>().enabled = (status == 0);

    }

    /// <summary>
    /// Stretches a road sprite between two points: placed at the midpoint, rotated by the angle
    /// between them, and as wide as their distance. From (0,0) to (300,400) it sits at (150,200)
    /// with width 500 and an angle of atan2(-400,-300), about -126.9 degrees.
    /// </summary>
    public GameObject CreateRoad(GameObject StartPoint, GameObject EndPoint)
    {
        if (null == StartPoint || null == EndPoint)
        {
            return null;
        }

        GameObject NewRoad = NGUITools.AddChild(RoadRoot, RoadPrefab);
        GameObject Road = NewRoad.transform.FindChild("Sprite_Road").gameObject;

        if (StartPoint != null && EndPoint != null)
        {
            float diffX = (StartPoint.transform.localPosition.x - EndPoint.transform.localPosition.x);
            float diffY = (StartPoint.transform.localPosition.y - EndPoint.transform.localPosition.y);
            float atan = Mathf.Atan2(diffY, diffX) * (180 / Mathf.PI);

            Road.transform.localPosition = new Vector3(
                ((StartPoint.transform.localPosition.x + EndPoint.transform.localPosition.x) / 2),
                ((StartPoint.transform.localPosition.y + EndPoint.transform.localPosition.y) / 2), 0);

            Road.transform.localRotation = Quaternion.Euler(0, 0, atan);

            UISprite RoadSprite = Road.GetComponent<UISprite>();

            if (RoadSprite != null)
            {
                RoadSprite.width = (int)(Mathf.Sqrt(diffX * diffX + diffY * diffY));
                RoadSprite.height = DefaultRoadHeigh;
                // An edge is added only when both ends already have graph nodes; its cost is the
                // integer road width, and it is added to both nodes, so routes can use it in
                // either direction.
                AreaMapNode fromNode = StartPoint.GetComponent<AreaMapBtnId>().node;
                AreaMapNode toNode = EndPoint.GetComponent<AreaMapBtnId>().node;
                if (fromNode != null && toNode != null)
                {
                    AreaMapEdge edge = new AreaMapEdge();
                    edge.cost = RoadSprite.width;
                    fromNode.edges.Add(edge);
                    toNode.edges.Add(edge);
                    edge.nodes.Add(fromNode);
                    edge.nodes.Add(toNode);

                }
            }
        }
        return NewRoad;
    }


    /// <summary>
    /// A missing square or one without a node counts as cleared; otherwise cleared means status 1.
    /// </summary>
    private bool IsMassStatusCleared(int massId)
    {
        Transform t_tmp = MassRoot.transform.FindChild("Mass_" + massId);
        if (t_tmp == null)
        {
            return true;
        }

        AreaMapNode node = t_tmp.gameObject.GetComponent<AreaMapBtnId>().node;
        if (node == null)
        {
            return true;
        }
        if (node.massStatus != 1)
        {
            return false;
        }
        return true;
    }


    /// <summary>
    /// When the arrow's city is tapped but still disabled, the character heads for the first
    /// uncleared square on the way there. Ids come from the text after the first underscore of the
    /// object's name, so "City_12" gives 12.
    /// </summary>
    private void CheckGoToNextMass(GameObject sender)
    {
        //next area button clicked
        int senderId = int.Parse(sender.name.Substring(sender.name.IndexOf('_') + 1));

        if (hasNextCity && senderId == NextAreaId)
        {
            //find next mass
            AreaMapNode nowNode = crntCharaStandObj.GetComponent<AreaMapBtnId>().node;
            // When standing on a square while the saved position is a city, and that square is not
            // on the saved city's route to NextAreaId, ShowCharacter puts the icon back at the
            // saved position first.
            if (nowNode.massId > 0 && latestPosition.latestType == 0 && latestPosition.latestAreaId > 0)
            {
                bool needPutChara = true;

                foreach (AreaMapDataModel m in areas)
                {
                    if (m.areaId == latestPosition.latestAreaId)
                    {
                        if (m.nextAreas == null) continue;
                        foreach (var n in m.nextAreas)
                        {
                            if (n.areaId == NextAreaId)
                            {
                                if (n.areaMass == null || n.areaMass.Length == 0) continue;
                                foreach (AreaMassDataModel nm in n.areaMass)
                                {
                                    if (nm.massId == nowNode.massId)
                                    {
                                        needPutChara = false;
                                    }
                                }
                            }
                        }
                    }
                }
                if (needPutChara)
                {
                    ShowCharacter();
                }
            }


            // Read again because ShowCharacter may just have changed the standing object.
            nowNode = crntCharaStandObj.GetComponent<AreaMapBtnId>().node;
            int getAreaId = nowNode.areaId;
            int getMassId = nowNode.massId;
            // On a square: walk to it if it is uncleared, else to the square whose id is one
            // higher if it exists and is uncleared, which relies on consecutive square ids along a
            // route (10 then 11).
            if (getMassId > 0)
            {
                //check massstatus
                if (!IsMassStatusCleared(getMassId))
                {
                    Transform t_tmp = MassRoot.transform.FindChild("Mass_" + getMassId);
                    if (t_tmp != null)
                    {
                        MassClickMove(t_tmp.gameObject);
                    }
                }
                else
                {
                    //move to next massId
                    int nextMassId = getMassId + 1;
                    Transform t_tmp = MassRoot.transform.FindChild("Mass_" + nextMassId);
                    if (t_tmp != null)
                    {
                        AreaMapNode nnode = t_tmp.gameObject.GetComponent<AreaMapBtnId>().node;
                        if (nnode != null && nnode.massStatus != 1)
                        {
                            MassClickMove(t_tmp.gameObject);
                        }
                    }
                }
            }
            else if (getAreaId > 0)
            {
                // At a city: walk to the first uncleared square on this city's route to
                // NextAreaId, then stop looking.
                foreach (AreaMapDataModel m in areas)
                {
                    if (m.areaId == getAreaId)
                    {
                        if (m.nextAreas == null) continue;
                        foreach (var n in m.nextAreas)
                        {
                            if (n.areaId == NextAreaId)
                            {
                                if (n.areaMass == null || n.areaMass.Length == 0) continue;
                                foreach (AreaMassDataModel nm in n.areaMass)
                                {
                                    if (nm.massStatus != 1)
                                    {
                                        Transform t_tmp = MassRoot.transform.FindChild("Mass_" + nm.massId);
                                        if (t_tmp == null) continue;
                                        MassClickMove(t_tmp.gameObject);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Set when a walk starts; Update clears it once the main camera mask is back to LAYER_DEFAULT.
    /// </summary>
    private bool forbiddenMove = false;
    /// <summary>
    /// Ignores taps while a walk lock is held or while the main camera has no event layer; setting
    /// that mask right away also stops a second tap from entering while this one is handled.
    /// </summary>
    public void OnAreaButtonClicked(GameObject sender)
    {
        if (forbiddenMove == true)
        {
            return;
        }

        if (MainCamera != null && MainCamera.GetComponent<UICamera>().eventReceiverMask == 1 << Config.LAYER_NONE) return;

        if (MainCamera != null)
        {
            MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }

        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
        // A disabled city is never walked to directly; the tap only steers toward the next square,
        // and input is restored afterwards.
        if (sender != null && IsAreaEnable(sender) == false)
        {
            CheckGoToNextMass(sender);
            if (MainCamera != null)
            {
                MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
            }
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
            return;
        }

        //Tutorial Collider Control
        if (((TutorialManager.IsFirstMap() && int.Parse(sender.name.Substring(sender.name.IndexOf('_') + 1)) != 2)
            || (TutorialManager.IsSecondMap() && int.Parse(sender.name.Substring(sender.name.IndexOf('_') + 1)) != 3)
            || (TutorialManager.IsThirdMap())
            || (TutorialManager.IsFourthMap())
            || (TutorialManager.IsFifthMap())
            || (TutorialManager.IsSixthMap() && int.Parse(sender.name.Substring(sender.name.IndexOf('_') + 1)) != 4)
            || (TutorialManager.IsSeventhMap() && int.Parse(sender.name.Substring(sender.name.IndexOf('_') + 1)) != 4)
            || TutorialManager.IsFirstMaterial()
            || TutorialManager.IsFirstQuest()) == true)
        {
            if (MainCamera != null)
            {
                MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
            }
            return;
        }

        if (isCharaMoving)
        {
            if (MainCamera != null)
            {
                MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
            }
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
            return;
        }
        AreaMapNode start = crntCharaStandObj.GetComponent<AreaMapBtnId>().node;
        AreaMapNode end = sender.GetComponent<AreaMapBtnId>().node;
        // An empty route means the character already stands on the target (or no path exists), so
        // the city's quest info opens directly.
        route = mapGraph.Execute(start, end);
        if (route.Count <= 0)
        {

            int senderId = int.Parse(sender.name.Substring(sender.name.IndexOf('_') + 1));
            if (senderId > 0)
            {
                ShowAreaInfo(senderId);
            }
            if (MainCamera != null)
            {
                MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
            }

            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
            return;
        }

        // Travel time estimate: costs 300 and 450 at speed 150 give 2 + 3 = 5 seconds, which
        // reaches overTimeWape and so warps.
        float allTime = 0f;
        foreach (AreaMapNode step in route)
        {
            float cost = step.fromEdgeCost;
            allTime += cost / (float)charaMoveSpeed;
        }

        // The standing object is updated before the walk begins, so a route computed later starts
        // from the target.
        crntCharaStandObj = sender;
        routeStepCnt = 0;

        forbiddenMove = true;
        if (FooterCamera != null)
        {
            FooterCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        if (overTimeWape <= allTime)
        {
            moveCharaByWape();
        }
        else
        {
            MoveCharacterIcon();
        }
    }


    /// <summary>
    /// Scripted tutorial maps react only to their intended city; otherwise the area id and name go
    /// into BattleSelectedModel and quest selection opens, with worldId forced to 1 during the
    /// seventh tutorial map.
    /// </summary>
    private void ShowAreaInfo(int area_id)
    {
        if (TutorialManager.IsFirstMap())
        {
            if (area_id == 2)
            {
                PageLoader.Instance.SetPageActive("conversation_page", true);
            }
        }
        else if (TutorialManager.IsSecondMap())
        {
            if (area_id == 3)
            {
                PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, null);
            }
        }
        else if (TutorialManager.IsThirdMap())
        {
            return;
        }
        else
        {
            if (TutorialManager.IsSeventhMap())
            {
                BattleSelectedModel model = BattleSelectedModel.Get();
                model.worldId = 1;
            }

            BattleSelectedModel model2 = BattleSelectedModel.Get();
            model2.areaId = area_id;
            foreach (AreaMapDataModel m1 in areas)
            {
                if (m1.areaId == area_id)
                {
                    model2.areaName = m1.areaName;
                    break;
                }
            }

            PageSwitchManager.Instance.SwitchPage("quest_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new QuestSelectionPagePretask(area_id, true));
        }
    }

    /// <summary>
    /// Walks to a tapped square, or opens its info when already standing there. Tutorial maps three
    /// and four accept only squares 10 and 11, and the first-material step accepts none.
    /// </summary>
    private void MassClickMove(GameObject sender)
    {
        if (((TutorialManager.IsThirdMap() && int.Parse(sender.name.Substring(sender.name.IndexOf('_') + 1)) != 10)
            || (TutorialManager.IsFourthMap() && int.Parse(sender.name.Substring(sender.name.IndexOf('_') + 1)) != 11)
            || TutorialManager.IsFirstMaterial()) == true)
        {
            if (MainCamera != null)
            {
                MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
            }
            return;
        }

        if (isCharaMoving)
        {
            if (MainCamera != null)
            {
                MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
            }
            return;
        }
        AreaMapNode start = crntCharaStandObj.GetComponent<AreaMapBtnId>().node;
        AreaMapNode end = sender.GetComponent<AreaMapBtnId>().node;
        route = mapGraph.Execute(start, end);
        if (route.Count <= 0)
        {
            // Already on the square: event squares (type 2) fetch their reward, all others fetch
            // the battle popup.
            int senderId = int.Parse(sender.name.Substring(sender.name.IndexOf('_') + 1));
            if (senderId > 0)
            {
                AreaMapBtnId btn = sender.GetComponent<AreaMapBtnId>();

                FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_DEFAULT,false);

                if (btn != null && btn.node.massType == 2)
                {
                    ShowEventMassInfo(senderId);
                }
                else
                {
                    ShowBattleMassInfo(senderId);
                }
            }
            else
            {
                if (MainCamera != null)
                {
                    MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
                }
                return;
            }
        }

        // After the info branch the route is still empty, so the time is 0 and MoveCharacterIcon
        // returns at once; only the standing object and step counter change.
        float allTime = 0f;
        foreach (AreaMapNode step in route)
        {
            float cost = step.fromEdgeCost;
            allTime += cost / (float)charaMoveSpeed;
        }

        crntCharaStandObj = sender;
        routeStepCnt = 0;


        if (overTimeWape <= allTime)
        {
            moveCharaByWape();
        }
        else
        {
            MoveCharacterIcon();
        }
    }

    /// <summary>
    /// Same guards and lock as for cities, but the footer camera mask is also cleared before the
    /// square is handled, and the footer menu is moved to the default layer afterwards.
    /// </summary>
    public void OnMassButtonClicked(GameObject sender)
    {
        if (forbiddenMove == true)
        {
            return;
        }

        if (MainCamera != null && MainCamera.GetComponent<UICamera>().eventReceiverMask == 1 << Config.LAYER_NONE) return;

        if (MainCamera != null)
        {
            MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }

        forbiddenMove = true;
        if (FooterCamera != null)
        {
            FooterCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        MassClickMove(sender);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// The arrow follows hasNextCity, except that scripted tutorial maps pin it onto a fixed square
    /// with a 20-unit bob; those squares are found by name across the whole scene.
    /// </summary>
    private void CheckNextArrow()
    {
        if (hasNextCity)
        {
            NextArrow.SetActive(true);
        }
        else
        {
            NextArrow.SetActive(false);
        }

        if (TutorialManager.IsThirdMap())
        {
            NextArrow.SetActive(true);
            GameObject mass10 = GameObject.Find("Mass_10");
            NextArrow.transform.localPosition = new Vector3(mass10.transform.localPosition.x, mass10.transform.localPosition.y, 0);
            NextArrow.GetComponent<TweenPosition>().from = new Vector3(NextArrow.transform.localPosition.x, NextArrow.transform.localPosition.y + 20, 0);
            NextArrow.GetComponent<TweenPosition>().to = new Vector3(NextArrow.transform.localPosition.x, NextArrow.transform.localPosition.y, 0);
        }
        else if (TutorialManager.IsFourthMap())
        {
            NextArrow.SetActive(true);
            GameObject mass11 = GameObject.Find("Mass_11");
            NextArrow.transform.localPosition = new Vector3(mass11.transform.localPosition.x, mass11.transform.localPosition.y, 0);
            NextArrow.GetComponent<TweenPosition>().from = new Vector3(NextArrow.transform.localPosition.x, NextArrow.transform.localPosition.y + 20, 0);
            NextArrow.GetComponent<TweenPosition>().to = new Vector3(NextArrow.transform.localPosition.x, NextArrow.transform.localPosition.y, 0);
        }
        else if (TutorialManager.IsFifthMap())
        {
            NextArrow.SetActive(true);
            GameObject mass12 = GameObject.Find("Mass_12");
            NextArrow.transform.localPosition = new Vector3(mass12.transform.localPosition.x, mass12.transform.localPosition.y, 0);
            NextArrow.GetComponent<TweenPosition>().from = new Vector3(NextArrow.transform.localPosition.x, NextArrow.transform.localPosition.y + 20, 0);
            NextArrow.GetComponent<TweenPosition>().to = new Vector3(NextArrow.transform.localPosition.x, NextArrow.transform.localPosition.y, 0);
        }
        else if (TutorialManager.IsFirstQuest())
        {
            NextArrow.SetActive(true);
            GameObject mass12 = GameObject.Find("Mass_12");
            NextArrow.transform.localPosition = new Vector3(mass12.transform.localPosition.x, mass12.transform.localPosition.y, 0);
            NextArrow.GetComponent<TweenPosition>().from = new Vector3(NextArrow.transform.localPosition.x, NextArrow.transform.localPosition.y + 20, 0);
            NextArrow.GetComponent<TweenPosition>().to = new Vector3(NextArrow.transform.localPosition.x, NextArrow.transform.localPosition.y, 0);
        }
    }


    /// <summary>
    /// Tutorial maps open a conversation or friend select only for their scripted square; otherwise
    /// the popup data for the square id is requested from the server.
    /// </summary>
    private void ShowBattleMassInfo(int massId)
    {
        if (TutorialManager.IsThirdMap())
        {
            if (massId == 10)
            {
                NextArrow.SetActive(false);
                PageLoader.Instance.SetPageActive("conversation_page", true);
            }
        }
        else if (TutorialManager.IsFourthMap())
        {
            if (massId == 11)
            {
                NextArrow.SetActive(false);
                PageLoader.Instance.SetPageActive("conversation_page", true);
            }
        }
        else if (TutorialManager.IsFifthMap())
        {
            if (massId == 12)
            {
                NextArrow.SetActive(false);
                PageLoader.Instance.SetPageActive("conversation_page", true);
            }
        }
        else if (TutorialManager.IsSixthMap())
        {
            if (massId == 12)
            {
                NextArrow.SetActive(false);
                PageSwitchManager.Instance.SwitchPage("friend_select_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Additional, new FriendSelectPretask(false));
            }
        }
        else
        {
            MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<MassBattlePopupRes>("/mass/popup_mass_battle?mass_id=" + massId, OnReceiveMassBattlePopup);
            Singleton<BasicConnectionUtility>.Instance.StartConnection(api);
        }
    }

    /// <summary>
    /// On success the popup is shown and the device back button acts as "No"; a failure is only
    /// logged.
    /// </summary>
    private void OnReceiveMassBattlePopup(MassBattlePopupRes res)
    {
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.SetModel<MassBattlePopupModel>(res.massBattlePopup);
            battleMassPopupController.ShowBattlePopup(res.massBattlePopup);

            RegistNativeButton(battleMassPopup, NativeButtonUtility.buttonType.Escape, OnBattleMassNoClicked);

            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_DEFAULT,false);
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }

    /// <summary>
    /// A disabled Yes collider marks a battle already being started, so repeat taps are ignored.
    /// </summary>
    private void OnBattleMassYesClicked()
    {
        if (!battleMassPopupController.yesButton.GetComponent<Collider>().enabled)
        {
            return;
        }

        MassBattlePopupModel massBattleModel = Singleton<DataBase>.Instance.GetModel<MassBattlePopupModel>();
        BattleSelectedModel battleSelect = BattleSelectedModel.Get();
        battleSelect.battleType = BattleType.Mass;
        battleSelect.massId = massBattleModel.massId;

        battleMassPopupController.HideBattlePopup();

        // A cost above the stamina maximum can never be paid, so a different message appears than
        // for merely low current stamina.
        if (userData.staminaMax < massBattleModel.useStamina)
        {
            battleMassPopupController.ShowMaxStaminaNotEnough();
        }
        else if (userData.stamina < massBattleModel.useStamina)
        {
            battleMassPopupController.ShowBuyEnergyWindow();
        }
        else
        {
            // The Yes collider is switched off before leaving for friend select, so a second tap
            // cannot start another switch.
            battleMassPopupController.yesButton.GetComponent<Collider>().enabled = false;
            HideEncounterBattlePopup();
            PageSwitchManager.Instance.SwitchPage("friend_select_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Additional, new FriendSelectPretask(false));
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
        }
    }

    public void HideEncounterBattlePopup()
    {
        battleMassPopupController.battlePopup.SetActive(false);
    }

    /// <summary>
    /// Restoring the main camera mask here also lets Update release the walk lock.
    /// </summary>
    private void OnBattleMassNoClicked()
    {
        battleMassPopupController.HideBattlePopup(true);


        if (MainCamera != null)
        {
            MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU,false);
    }


    /// <summary>
    /// Requests the reward for an event square and hides the footer menu; OnEventMassOkClicked or
    /// OnEventMassToPresentBoxClicked restore it.
    /// </summary>
    private void ShowEventMassInfo(int massId)
    {
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<MassRewardRes>("/mass/get_mass_reward?mass_id=" + massId.ToString(), OnReceiveMassReward);
        Singleton<BasicConnectionUtility>.Instance.StartConnection(api);
        FooterMenuUtility.UnsetFooterMenu();
    }

    /// <summary>
    /// Claiming changes square states, so on success the area map of the current field and world is
    /// fetched again before the popup shows.
    /// </summary>
    private void OnReceiveMassReward(MassRewardRes res)
    {
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.SetModel<MassRewardModel>(res.massReward);
            BattleSelectedModel battleSelect = BattleSelectedModel.Get();
            MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<AreaMapListRes>("/map/get_area_map?field_id=" + battleSelect.fieldId + "&world_id=" + battleSelect.worldId, OnReceiveAreaMapList);
            Singleton<APIManager>.Instance.StartConnection(api);
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }

    /// <summary>
    /// Redraws the map from the new data, with existing square nodes refreshed by addMapGraphNode.
    /// The new position is stored in DataBase while the latestPosition field keeps its earlier
    /// value. The claimed square is then shown as cleared with its box hidden.
    /// </summary>
    private void OnReceiveAreaMapList(AreaMapListRes res)
    {
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.SetModel(res.areaMapList);
            Singleton<DataBase>.Instance.SetModel(res.latestPosition);

            areas = Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();

            ActiveAreas(areas);

            RoadPrefab.SetActive(true);
            ActiveMasses(areas);
            RoadPrefab.SetActive(false);
            MassRewardModel mass = Singleton<DataBase>.Instance.GetModel<MassRewardModel>();
            battleMassPopupController.ShowEventPopup(mass);

            RegistNativeButton(battleMassPopup, NativeButtonUtility.buttonType.Escape, OnEventMassOkClicked);

            Transform t_tmp = MassRoot.transform.FindChild("Mass_" + mass.massId);
            if (t_tmp != null)
            {
                SetMassEnable(t_tmp.gameObject, 1);
                SetMassBoxActive(t_tmp.gameObject, 1, false);
            }
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }

    /// <summary>
    /// Closes the reward popup and restores the footer menu and its input layer.
    /// </summary>
    private void OnEventMassOkClicked()
    {
        battleMassPopupController.HideEventPopup();
        FooterMenuUtility.SetFooterMenu();
        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
    }

    /// <summary>
    /// Same as OK, but also leaves for the present box page.
    /// </summary>
    private void OnEventMassToPresentBoxClicked()
    {
        battleMassPopupController.HideEventPopup();

        PageSwitchManager.Instance.SwitchPage("present_box_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PresentBoxPagePretask());
        FooterMenuUtility.SetFooterMenu();

        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
    }

    #region map walk
    /// <summary>
    /// キャラアイコンを現在地のアイコンに配置
    /// </summary>
    private void ShowCharacter()
    {
        // Position source: a tutorial-controlled step uses Mass_12, a latestType of 0 uses the
        // saved city, and anything else uses the saved square.
        Transform pos = null;
        if (TutorialManager.IsNextStepIsControledByTutorial())
        {
            pos = MassRoot.transform.FindChild("Mass_" + 12);
        }
        else if (latestPosition.latestType == 0)
        {
            pos = AreaRoot.transform.FindChild("City_" + latestPosition.latestAreaId);
        }
        else
        {
            pos = MassRoot.transform.FindChild("Mass_" + latestPosition.latestMassId);
        }
        if (pos != null)
        {
            this.crntCharaStandObj = pos.gameObject;
            charaIcon.transform.localPosition = pos.gameObject.transform.localPosition;
        }
        else
        {
            // When the saved object is not found, the character stands on DefaultLatestCity
            // instead.
            this.crntCharaStandObj = DefaultLatestCity;
            charaIcon.transform.localPosition = DefaultLatestCity.transform.localPosition;
        }
    }

    /// <summary>
    /// 移動残り時間がオーバーの場合移動するためのリストの構築
    /// </summary>
    private void moveCharaByWape()
    {
        // Keeps only the last two nodes of the route, jumps the icon to the second-to-last and
        // walks the final leg; the route needs at least two nodes.
        List<AreaMapNode> tmp = new List<AreaMapNode>();
        tmp.Add(route[route.Count - 2]);
        tmp.Add(route[route.Count - 1]);
        route = new List<AreaMapNode>();
        route = tmp;
        charaIcon.transform.localPosition = route[0].pos;
        MoveCharacterIcon();
    }

    /// <summary>
    /// キャラアイコンを移動開始
    /// </summary>
    private void MoveCharacterIcon()
    {
        // Tweens the icon to route[routeStepCnt] at charaMoveSpeed; the update and completion
        // callbacks are named as strings on this GameObject. Map and footer input stay locked from
        // here on.
        if (route.Count <= 0)
        {
            return;
        }

        Hashtable ht = new Hashtable();
        ht["position"] = route[routeStepCnt].pos;
        ht["islocal"] = true;
        ht["speed"] = charaMoveSpeed;
        ht["easetype"] = "linear";
        ht["onupdate"] = "UpdateCharaMove";
        ht["onupdatetarget"] = this.gameObject;
        ht["oncomplete"] = "OnCompleteCharaMoveTween";
        ht["oncompletetarget"] = this.gameObject;

        iTween.MoveTo(charaIcon, ht);

        isCharaMoving = true;
        SetMainCameraEnable(false);
        SetFooterCameraEnable(false);
        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);

        charaIcon.GetComponent<Animator>().SetBool("walk", true);

        // Recorded at the start of each leg so the first update compares against it.
        befCharaPos = charaIcon.transform.localPosition;
    }

    /// <summary>
    /// キャラアイコンの座標更新
    /// </summary>
    private void UpdateCharaMove()
    {
        // Flips the icon's x scale by horizontal direction, comparing truncated x values so
        // sub-unit jitter does not flip it.
        Vector3 tmp = charaIcon.transform.localPosition;
        if ((int)tmp.x < (int)befCharaPos.x)
        {
            if (charaIcon.transform.localScale.x > 0)
            {
                charaIcon.transform.localScale = new Vector3(-charaIcon.transform.localScale.x, charaIcon.transform.localScale.y, charaIcon.transform.localScale.z);
            }
        }
        else if ((int)tmp.x > (int)befCharaPos.x)
        {
            if (charaIcon.transform.localScale.x < 0)
            {
                charaIcon.transform.localScale = new Vector3(System.Math.Abs(charaIcon.transform.localScale.x), charaIcon.transform.localScale.y, charaIcon.transform.localScale.z);
            }
        }
        befCharaPos = tmp;
    }

    /// <summary>
    /// キャラアイコンの座標更新(更新終了時)
    /// </summary>
    private void OnCompleteCharaMoveTween()
    {
        // 移動終了回数が残っている場合は再度繰り返す
        if (routeStepCnt < route.Count - 1)
        {
            // Each finished leg starts the next until the last node is reached.
            routeStepCnt++;
            MoveCharacterIcon();
        }
        else
        {
            // On arrival the walk animation stops and the final node decides what opens; the
            // camera masks stay locked until that next screen or a handler restores them.
            charaIcon.GetComponent<Animator>().SetBool("walk", false);
            isCharaMoving = false;
            OnFinishCharaMove(route[routeStepCnt]);
        }
    }

    /// <summary>
    /// キャラアイコンの座標更新終了時の最終処理
    /// </summary>
    /// <param name="nextNode">nextNode.</param>
    private void OnFinishCharaMove(AreaMapNode nextNode)
    {
        // Area nodes open quest selection, battle squares (type 1) the battle popup, and event
        // squares (type 2) the reward popup; any other node opens nothing.
        if (nextNode.areaId > 0)
        {
            ShowAreaInfo(nextNode.areaId);  //for complete QUEST
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
        }
        else if (nextNode.massId > 0 && nextNode.massType == 1)
        {
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_DEFAULT, false);
            ShowBattleMassInfo(nextNode.massId);  //for complete BATTLE MASS
        }
        else if (nextNode.massId > 0 && nextNode.massType == 2)
        {
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
            ShowEventMassInfo(nextNode.massId);  //for complete EVENT MASS
        }
    }
    #endregion

    /// <summary>
    /// Sets the tutorial position before the party edit page opens.
    /// </summary>
    public void OnPartyTutorialUnitButtonClicked()
    {
        TutorialManager.ppt_id = 215;
        PageSwitchManager.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PartyEditPagePretask(0));
    }

    /// <summary>
    /// The banner's link names the target page. "home_page" does nothing, "quest_selection_page"
    /// first copies the banner's target into BattleSelectedModel, and pages without a pretask go
    /// through SwitchToSummonPage.
    /// </summary>
    public void OnEventBannerClicked(GameObject sender)
    {
        BannerInfoModel model_banner = this.GetBannerModelFromButton(sender);
        if (model_banner == null) return;

        String target_move = model_banner.link; 
        if (target_move == "home_page") return;
        if (target_move == "quest_selection_page")
        {
            BattleSelectedModel battleModel = BattleSelectedModel.Get();
            battleModel.areaId = model_banner.areaId;
            battleModel.fieldId = model_banner.fieldId;
            battleModel.worldId = model_banner.worldId;
            battleModel.questId = model_banner.questId;
            battleModel.IsBanner = true;
        }

        ConnectionTask task = PretaskUtility.getPagePretask(target_move);
        if (task != null)
            PageSwitchManager.Instance.SwitchPage(target_move, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, task);
        else
            this.SwitchToSummonPage(target_move);
    }

    /// <summary>
    /// Blocks map taps, then after a second hides the info sprite, opens the tutorial overlay and
    /// re-enables the map camera a second later.
    /// </summary>
    public void ShowFirstSummonMenu()
    {
        if (MainCamera != null)
        {
            MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(1.0f, delegate ()
        {
            GameObject sprite_Info = GameObject.Find("Sprite_Info");
            if (sprite_Info != null)
            {
                sprite_Info.SetActive(false);
            }
            PageSwitchManager.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialCommonPretask());
            StartCoroutine(EnableCamera());
        });
    }

    /// <summary>
    /// Restores map taps after a second, which also lets Update release any walk lock.
    /// </summary>
    private IEnumerator EnableCamera()
    {
        yield return new WaitForSeconds(1.0f);
        if (MainCamera != null)
        {
            MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
    }


    /// <summary>
    /// Edits the cached area array by array position, not by area id: index 1 gets the arrow and
    /// its second route is closed, every route of index 2 is closed, and index 3 gets no arrow and
    /// a quest count of 0. The player is put at city 1, so the array needs at least four entries.
    /// </summary>
    private void MakeStep5Data()
    {
        AreaMapDataModel[] model = Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
        model[1].nextIconOnFlag = 1;

        HideRoadImgAndCloseRoad(model[1].nextAreas[1]);
        model[2].nextIconOnFlag = 0;
        HideRoadImgAndCloseRoad(model[2].nextAreas);
        model[3].nextIconOnFlag = 0;
        model[3].questNum = 0;

        LatestPositionModel latestPosModel = Singleton<DataBase>.Instance.GetModel<LatestPositionModel>();
        latestPosModel.latestType = 0;
        latestPosModel.latestAreaId = 1;
        latestPosModel.latestMassId = 0;
    }
    /// <summary>
    /// An empty array leaves everything unchanged.
    /// </summary>
    private void HideRoadImgAndCloseRoad(NextAreaDataModel[] nexts)
    {
        if (nexts.Length == 0) return;
        foreach (var next in nexts)
        {
            HideRoadImgAndCloseRoad(next);
        }
    }
    /// <summary>
    /// Hides the road image, closes the road and turns off all its squares.
    /// </summary>
    private void HideRoadImgAndCloseRoad(NextAreaDataModel next)
    {
        next.showRoadImg = 0;
        next.roadOpenFlag = 0;
        DisableMassState(next);
    }

    /// <summary>
    /// A status of -1 both shows the square as off and, on a first square, makes ActiveAreas and
    /// ActiveMasses treat the route as unstarted.
    /// </summary>
    private void DisableMassState(NextAreaDataModel next)
    {
        if (next.areaMass.Length == 0) return;
        foreach (AreaMassDataModel mass in next.areaMass)
        {
            mass.massStatus = -1;
        }
    }
    /// <summary>
    /// Builds on step 5: the arrow moves from index 1 to index 2 and the player stands at city 2.
    /// </summary>
    private void MakeStep7Data()
    {
        MakeStep5Data();

        AreaMapDataModel[] model = Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
        model[1].nextIconOnFlag = 0;
        model[2].nextIconOnFlag = 1;

        LatestPositionModel latestPosModel = Singleton<DataBase>.Instance.GetModel<LatestPositionModel>();
        latestPosModel.latestType = 0;
        latestPosModel.latestAreaId = 2;
        latestPosModel.latestMassId = 0;
    }

    /// <summary>
    /// Builds on step 7: the first three squares of index 2's first route become squares 10, 11 and
    /// 12 from city 3 to city 4, and only square 10 is active. The road stays closed from step 5,
    /// but since the first square is no longer -1 the route is still drawn. The player stands at
    /// city 3.
    /// </summary>
    private void MakeStep8Data()
    {
        MakeStep7Data();

        AreaMapDataModel[] model = Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
        model[2].nextIconOnFlag = 0;

        model[2].nextAreas[0].areaMass[0].massId = 10;
        model[2].nextAreas[0].areaMass[0].fromAreaId = 3;
        model[2].nextAreas[0].areaMass[0].nextAreaId = 4;
        model[2].nextAreas[0].areaMass[0].massOrderId = 1;
        model[2].nextAreas[0].areaMass[0].massType = 1;
        model[2].nextAreas[0].areaMass[0].massStatus = 0;

        model[2].nextAreas[0].areaMass[1].massId = 11;
        model[2].nextAreas[0].areaMass[1].fromAreaId = 3;
        model[2].nextAreas[0].areaMass[1].nextAreaId = 4;
        model[2].nextAreas[0].areaMass[1].massOrderId = 2;
        model[2].nextAreas[0].areaMass[1].massType = 1;
        model[2].nextAreas[0].areaMass[1].massStatus = -1;

        model[2].nextAreas[0].areaMass[2].massId = 12;
        model[2].nextAreas[0].areaMass[2].fromAreaId = 3;
        model[2].nextAreas[0].areaMass[2].nextAreaId = 4;
        model[2].nextAreas[0].areaMass[2].massOrderId = 3;
        model[2].nextAreas[0].areaMass[2].massType = 1;
        model[2].nextAreas[0].areaMass[2].massStatus = -1;


        LatestPositionModel latestPosModel = Singleton<DataBase>.Instance.GetModel<LatestPositionModel>();
        latestPosModel.latestType = 0;
        latestPosModel.latestAreaId = 3;
        latestPosModel.latestMassId = 0;
    }


    /// <summary>
    /// Square 10 cleared and square 11 active, with the player standing on square 10.
    /// </summary>
    private void MakeStep10Data()
    {
        MakeStep8Data();

        AreaMapDataModel[] model = Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
        model[2].nextAreas[0].areaMass[0].massStatus = 1;
        model[2].nextAreas[0].areaMass[1].massStatus = 0;


        LatestPositionModel latestPosModel = Singleton<DataBase>.Instance.GetModel<LatestPositionModel>();
        latestPosModel.latestType = 1;
        latestPosModel.latestAreaId = 0;
        latestPosModel.latestMassId = 10;
    }

    /// <summary>
    /// Squares 10 and 11 cleared and 12 active, with the player standing on square 11.
    /// </summary>
    private void MakeStep13Data()
    {
        MakeStep8Data();

        AreaMapDataModel[] model = Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
        model[2].nextAreas[0].areaMass[0].massStatus = 1;
        model[2].nextAreas[0].areaMass[1].massStatus = 1;
        model[2].nextAreas[0].areaMass[2].massStatus = 0;

        LatestPositionModel latestPosModel = Singleton<DataBase>.Instance.GetModel<LatestPositionModel>();
        latestPosModel.latestType = 1;
        latestPosModel.latestAreaId = 0;
        latestPosModel.latestMassId = 11;
    }

    /// <summary>
    /// The route to city 4 opens with all three squares cleared, index 3 gets the arrow and a
    /// localised name, and the player stands on square 12, with latestAreaId still 3 from step 8.
    /// </summary>
    private void MakeStep20Data()
    {
        MakeStep8Data();

        AreaMapDataModel[] model = Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
        model[2].nextAreas[0].roadOpenFlag = 1;

        model[2].nextAreas[0].areaMass[0].massStatus = 1;
        model[2].nextAreas[0].areaMass[1].massStatus = 1;
        model[2].nextAreas[0].areaMass[2].massStatus = 1;

        model[3].nextIconOnFlag = 1;
        model[3].areaName = Daldatra.Localization.getText("text_area_5");



        LatestPositionModel latestPosModel = Singleton<DataBase>.Instance.GetModel<LatestPositionModel>();
        latestPosModel.latestType = 1;
        latestPosModel.latestType = 1;
        latestPosModel.latestMassId = 12;
    }

    /// <summary>
    /// Replaces entry 0 with a new model holding a single next area, 19, whose road image is shown
    /// but whose road is closed; the player is put at city 18.
    /// </summary>
    private void MakeStep62Data()
    {
        AreaMapDataModel[] model = Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
        //Area1
        model[0] = ScriptableObject.CreateInstance<AreaMapDataModel>();
        model[0].nextIconOnFlag = 1;
        model[0].areaName = Localization.getText("text_area_30");
        model[0].nextAreas = new NextAreaDataModel[1];
        model[0].nextAreas[0] = ScriptableObject.CreateInstance<NextAreaDataModel>();
        model[0].nextAreas[0].areaId = 19;
        model[0].nextAreas[0].showRoadImg = 1;
        model[0].nextAreas[0].roadOpenFlag = 0;

        LatestPositionModel latestPosModel = Singleton<DataBase>.Instance.GetModel<LatestPositionModel>();
        latestPosModel.latestType = 0;
        latestPosModel.latestAreaId = 18;
        latestPosModel.latestMassId = 0;
    }

    /// <summary>
    /// Switches map taps between the default layer and none.
    /// </summary>
    public void SetMainCameraEnable(bool enable)
    {
        if (enable == true)
        {
            MainCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
        else
        {
            MainCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
    }

    /// <summary>
    /// Switches the footer camera between the icon's layer and none.
    /// </summary>
    public void SetFooterCameraEnable(bool enable)
    {
        if (enable == true)
        {
            FooterCamera.eventReceiverMask = 1 << Config.LAYER_FRONT2D;
        }
        else
        {
            FooterCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
    }


    /// <summary>
    /// Adds one banner under EventBanners; its position among the children is the index
    /// changeBanner uses.
    /// </summary>
    public GameObject CreateEventBannerItem()
    {
        return NGUITools.AddChild(EventBanners, EventBannerBase);
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the removed banners still count as children
    /// until then.
    /// </summary>
    public void clearEventBanners()
    {
        foreach (Transform item in EventBanners.transform)
        {
            Destroy(item.gameObject);
        }
    }

}
