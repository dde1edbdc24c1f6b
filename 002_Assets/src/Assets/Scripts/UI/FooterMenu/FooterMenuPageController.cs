/*
 * Drives a footer navigation menu built from six main buttons, three slide-in sub-menus (quest,
 * unit, other), open and close toggle buttons, and a scrollable strip of world icons. The shared
 * state lives in FooterMenuRuntimeModel: the current and default type, which buttons are allowed,
 * and whether the footer and a sub-menu are on screen. Each Set*Status method reads that model to
 * register or unregister click handlers and to tint buttons. A click either opens a sub-menu or
 * starts a page change: the handler calls SwitchPageTask, stores a deferred action in
 * switchPageAction and calls switchPage, which saves a flagged party edit first and then runs the
 * action. Each action waits a short delay, requests the target page, deactivates the footer
 * prefab, clears page history and hides the button groups, while FreezeAll and the camera helpers
 * reorder or disable cameras while a sub-menu or the help webview is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// Button wiring comes from UIControllerBase's RegistUIButton and UnregistUIButton, and every
/// handler name passed to them is a public method of this class. Handlers that take a GameObject
/// sender compare it against the button arrays to find out which button was clicked.
/// </summary>
public class FooterMenuPageController : UIControllerBase
{
    /// <summary>
    /// Footer UI camera. Awake turns off multi-touch on it, and FreezeAll raises or lowers its
    /// depth by 10 so the footer draws above other cameras while frozen.
    /// </summary>
    public UICamera NGUICamera;

    /// <summary>
    /// Holds the six main footer buttons. FooterMenuBottomButtonsAppear moves it to
    /// FooterMenuPosition and activates it, and FooterButtonAllDisable deactivates it after a page
    /// switch.
    /// </summary>
    public GameObject FooterButtonGroup;
    public GameObject QuestButtonGroup;
    public GameObject UnitButtonGroup;
    public GameObject OtherButtonGroup;
    /// <summary>
    /// Activated when the footer appears and deactivated inside each delayed page switch. Its
    /// parent is the object that InactiveCameraAll searches for UICameras, so it must have a
    /// parent.
    /// </summary>
    public GameObject PrefabRoot;

    /// <summary>
    /// Indexed by (int)FooterMenuUtility.FooterType through getFooterButton, so the inspector order
    /// must follow the enum order. A wrong order wires clicks to the wrong handler, and an enum
    /// value past the array length throws IndexOutOfRangeException.
    /// </summary>
    public GameObject[] FooterButtonArray;

    public GameObject HomeButtonBubble;
    public GameObject QuestButtonBubble;
    public GameObject UnitButtonBubble;
    /// <summary>
    /// init shows or hides this bubble's child named "Sprite_Event" according to
    /// UserDataModel.onEvent, so that child must exist under this object.
    /// </summary>
    public GameObject SummonButtonBubble;
    public GameObject ShopButtonBubble;
    public GameObject OtherButtonBubble;

    /// <summary>
    /// Indexed by (int)FooterMenuUtility.UnitButtonType through getUnitSubMenuButton, so element
    /// order must match that enum.
    /// </summary>
    public GameObject[] UnitButtonArray;
    /// <summary>
    /// Indexed by (int)FooterMenuUtility.QuestButtonType. Element 0 is also treated as living
    /// inside QuestGrid: it is the one child InitFieldIcon keeps when it rebuilds the world icons.
    /// </summary>
    public GameObject[] QuestButtonArray;

    /// <summary>
    /// The quest sub-menu is split into two groups that showSubMenuAnimation positions separately,
    /// from QuestSubMenuUpperPosition and QuestSubMenuMiddlePosition.
    /// </summary>
    public GameObject QuestUpperButtonGroup;
    public GameObject QuestMiddleButtonGroup;

    public GameObject StoryIconBase;
    /// <summary>
    /// Template cloned once per listed field by InitFieldIcon. The clone needs a
    /// WorldIconBaseController to receive its field model and slot number; without one the icon is
    /// still added but has no position or model.
    /// </summary>
    public GameObject WorldIconBase;
    public GameObject[] WorldIconArray;
    /// <summary>
    /// Both arrows scroll the SelectorPanel that sits on QuestGrid's parent, wrapping around at
    /// either end.
    /// </summary>
    public GameObject QuestLeftArrow;
    public GameObject QuestRightArrow;
    /// <summary>
    /// Parent of the world icons. Its child count sets the wrap range in scrollQuestIcon, and its
    /// parent must carry a SelectorPanel.
    /// </summary>
    public GameObject QuestGrid;

    /// <summary>
    /// Indexed by (int)FooterMenuUtility.OtherButtonType through getOtherSubMenuButton, so element
    /// order must match that enum.
    /// </summary>
    public GameObject[] OtherButtonArray;

    public UISprite OtherButtonInviteIcon;
    public UILabel OtherButtonInviteLabel;

    /// <summary>
    /// OpenButton and CloseButton are shown one at a time. A sub-menu that opens hides Open and
    /// shows Close, and hiding a sub-menu reverses this when the runtime model's IsFooterOpenButton
    /// is set.
    /// </summary>
    public GameObject OpenButton;
    public GameObject CloseButton;

    /// <summary>
    /// Delay in seconds between a click and the actual page request in most switch* methods. It is
    /// also the delay OnCloseButtonClicked waits before its follow-up work.
    /// </summary>
    public float PageSwitchWait = 0.2f;

    /// <summary>
    /// Activated only while frozen. FreezeAll keeps its depth one below NGUICamera, so it renders
    /// just under the footer.
    /// </summary>
    public Camera EffectCamera;
    /// <summary>
    /// Assigned in Start with FindObjectOfType when not set in the inspector. While it is null, the
    /// Help button does nothing and the open and close handlers skip their summon webview handling.
    /// </summary>
    private NetUIController netUICon;

    /// <summary>
    /// Set by InitFieldIcon to the last active, listed field whose isFirst flag is true. The field
    /// keeps its old value if no such field is found.
    /// </summary>
    private FieldSummaryModel currentFieldModel;

    // バブル表示を除外する試合用 ///////////////////////////////////////// Start
    private bool mustSkipEnableFunction = false;   
    ///////////////////////////////////////// End


    // 色変え用定数 ///////////////////////////////////////// Start
    private static readonly Color currentActiveButtonColor = new Color(1.0f, 0.8352941f, 0.0f, 1.0f);
    /// <summary>
    /// The inactive tint's channels are about half the active tint's (0.498 against 1.0 for red,
    /// 0.427 against 0.835 for green), both with zero blue and full alpha. It marks the current
    /// type's button when that button is not allowed.
    /// </summary>
    private static readonly Color currentInactiveButtonColor = new Color(0.49803922f, 0.42745098f, 0.0f, 1.0f);
    ///////////////////////////////////////// End

    public FooterPosition FooterMenuPosition;
    /// <summary>
    /// These positions are applied as world positions (transform.position) each time the matching
    /// menu is shown, so moving the group in the scene has no lasting effect.
    /// </summary>
    public FooterPosition QuestSubMenuUpperPosition;
    public FooterPosition QuestSubMenuMiddlePosition;
    public FooterPosition UnitSubMenuPosition;
    public FooterPosition OtherSubMenuPosition;
    /// <summary>
    /// Refreshed from the DataBase on every init. switchQuestSubMenu reads nextStoryFieldId and
    /// nextStoryWorldId from it for the non-tutorial Story button.
    /// </summary>
    private HomeDataModel homeDataModel;

    /// <summary>
    /// Filled by InactiveCameraAll and re-enabled by ActiveCameraAll. It is cleared at the start of
    /// each InactiveCameraAll, so only the cameras from the latest call are restored.
    /// </summary>
    private List<UICamera> activeCameras = new List<UICamera>();

    /// <summary>
    /// Holds the webview URL captured when the footer opens over an active summon webview.
    /// OnCloseButtonClicked reloads it after the footer closes.
    /// </summary>
    private string summonUrl;

    /// <summary>
    /// The button clicked last. The delayed switch* callbacks read this field when they run, not
    /// when the click happens, and init resets it to null.
    /// </summary>
    private GameObject sendButton;

    /// <summary>
    /// Deferred page-change action that switchPage runs directly or after a party save finishes.
    /// Each click handler must set it before calling switchPage, because a null action throws when
    /// invoked.
    /// </summary>
    private Action switchPageAction;
    /// <summary>
    /// Marked serializable so the x, y and z floats can be edited in the inspector; the code turns
    /// them into a Vector3 whenever a group is placed.
    /// </summary>
    [System.Serializable]
    public class FooterPosition
    {
        public float x;
        public float y;
        public float z;
    }

    /// <summary>
    /// Wires every button to its handler by method name once. Set*Status methods later re-register
    /// or unregister the same buttons as the runtime model changes.
    /// </summary>
    void Awake()
    {
        RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeHome), "OnHomeButtonClicked");
        RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeQuest), "OnQuestButtonClicked");
        RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeUnit), "OnUnitButtonClicked");
        RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeSummon), "OnSummonButtonClicked");
        RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeShop), "OnShopButtonClicked");
        RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeOther), "OnOtherButtonClicked");

        if (UnitButtonArray.Length > 0)
        {
            foreach (GameObject UnitButton in UnitButtonArray)
            {
                RegistUIButton(UnitButton, "OnUnitSubMenuButtonClicked");
            }
        }

        if (QuestButtonArray.Length > 0)
        {
            foreach (GameObject QuestButton in QuestButtonArray)
            {
                RegistUIButton(QuestButton, "OnQuestSubMenuButtonClicked");
            }
        }

        if (OtherButtonArray.Length > 0)
        {
            foreach (GameObject OtherButton in OtherButtonArray)
            {
                RegistUIButton(OtherButton, "OnOtherSubMenuButtonClicked");
            }
        }

        // CloseButton is first wired to OnOpenButtonClicked here. SetCloseButtonStatus registers
        // it again with OnCloseButtonClicked whenever it shows the button while FooterCloseButton
        // is set.
        RegistUIButton(OpenButton, "OnOpenButtonClicked");
        RegistUIButton(CloseButton, "OnOpenButtonClicked");

        RegistUIButton(QuestLeftArrow, "OnQuestLeftArrowClicked");
        RegistUIButton(QuestRightArrow, "OnQuestRightArrowClicked");

        // Limits the footer camera to single touches, so two fingers cannot press two footer
        // buttons at once.
        NGUICamera.allowMultiTouch = false;
    }

    /// <summary>
    /// On first activation Unity calls OnEnable before Start, so init and InitFieldIcon run in both
    /// at startup.
    /// </summary>
    void Start()
    {
        init();
        InitFieldIcon();

        if (netUICon == null)
        {
            netUICon = FindObjectOfType<NetUIController>();
        }

        // forceFreeze is consumed here: a true value freezes once and is reset to false. Otherwise
        // FreezeAll(false) only changes something if EffectCamera is already active.
        if (forceFreeze)
        {
            FreezeAll(true);
            forceFreeze = false;
        }
        else
        {
            FreezeAll(false);
        }
    }

    /// <summary>
    /// Rebuilds the footer state and world icons each time the object is re-enabled, unless the
    /// help webview path has asked for the next enable to be skipped.
    /// </summary>
    void OnEnable()
    {
        // バブル表示を除外する試合用 ///////////////////////////////////////// Start
        if (mustSkipEnableFunction == true)
        {
            // The skip is one-shot: the flag is cleared before returning, so only one re-enable is
            // skipped and later ones rebuild as usual.
            mustSkipEnableFunction = false;
            return;
        }
        ///////////////////////////////////////// End

        init();
        InitFieldIcon();

        SetAtlasTexture(false);
        SetLabelText(false);
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Set by other code before this component starts. Only Start reads it, to decide whether the
    /// footer begins frozen.
    /// </summary>
    public bool forceFreeze;

    /// <summary>
    /// Reloads homeDataModel, shows or hides the summon event marker, and clears sendButton. Both
    /// Start and OnEnable call it before InitFieldIcon.
    /// </summary>
    private void init()
    {
        SetAtlasTexture(false);

        // HomeData は FooterPage がインスタンスに持っているデータモデルから
        homeDataModel = Singleton<DataBase>.Instance.GetModel<HomeDataModel>(); // 以前は Home ページのプレタスクにて Apply 済み

        UserDataModel userDataModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();

        // The event marker stays hidden when no UserDataModel is stored, because the flag defaults
        // to false.
        Boolean isShowDaily = false;
        if (userDataModel != null)
        {
            isShowDaily = userDataModel.onEvent;
        }

        // FindChild looks only at direct children of the bubble's transform for the name
        // "Sprite_Event".
        SummonButtonBubble.transform.FindChild("Sprite_Event").gameObject.SetActive(isShowDaily);

        sendButton = null;
    }

    /// <summary>
    /// Rebuilds the world icons inside QuestGrid from the stored FieldSummaryModel array. It skips
    /// inactive fields and fields with ids of 10000 or more, and registers clicks only for fields
    /// marked available.
    /// </summary>
    public void InitFieldIcon()
    {
        FieldSummaryModel[] fieldSummaryArray = Singleton<DataBase>.Instance.GetModel<FieldSummaryModel[]>();
        if (fieldSummaryArray == null)
        {
            // With no summary array, the previous icons and currentFieldModel are left exactly as
            // they were.
            return;
        }

        // Removes every child of QuestGrid except the quest button stored in QuestButtonArray[0].
        // Unity's Destroy takes effect at the end of the frame, not at once.
        foreach (Transform icon in QuestGrid.transform)
        {
            if (icon.gameObject != QuestButtonArray[0])
            {
                Destroy(icon.gameObject);
            }
        }

        // Slot numbers for new icons start at 1. For example, with fields A (inactive), B and C
        // (active, ids below 10000), B gets slot 1 and C gets slot 2.
        int i = 1;
        foreach (FieldSummaryModel fieldInfo in fieldSummaryArray)
        {
            if (!fieldInfo.active)
            {
                continue;
            }
            // Fields whose id is 10000 or greater never get an icon here.
            if (fieldInfo.fieldId >= 10000)
            {
                continue;
            }

            // NGUITools.AddChild instantiates the template as a child of QuestGrid and puts it on
            // the grid's layer.
            GameObject icon = NGUITools.AddChild(QuestGrid, WorldIconBase);

            if (icon != null)
            {
                WorldIconBaseController wic = icon.GetComponent<WorldIconBaseController>();
                if (wic != null)
                {
                    wic.IconModel = fieldInfo;
                    wic.SetPosition(i);
                }
                icon.SetActive(true);
                // The counter only advances for icons that were actually created, so the slots
                // stay consecutive when fields are skipped.
                i++;
                // Only available fields get a click handler. Unavailable ones are unregistered in
                // case the template carried a registration.
                if (fieldInfo.available)
                {
                    RegistUIButton(icon, "OnWorldIconButtonClicked");
                }
                else
                {
                    UnregistUIButton(icon);
                }
            }

            // This runs even when the icon could not be created. When several fields have isFirst
            // set, the last one in array order wins.
            if (fieldInfo.isFirst)
            {
                currentFieldModel = fieldInfo;
            }

        }
    }

    // 元は右下のボタンからフッターメニューを開くときに使用されていたフッターボタン表示
    public void FooterMenuBottomButtonsAppear()
    {
        // Places the main button group, and if the footer is not already marked as displayed,
        // activates it, refreshes button states and plays the appear animation. A repeat call only
        // resets the position.
        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        FooterButtonGroup.transform.position = new Vector3(FooterMenuPosition.x, FooterMenuPosition.y, FooterMenuPosition.z);

        if (footerMenuRuntime.DispFooterMenu == false)
        {
            if (PrefabRoot.activeSelf == false)
            {
                PrefabRoot.SetActive(true);
            }

            if (FooterButtonGroup.activeSelf == false)
            {
                FooterButtonGroup.SetActive(true);
            }

            // Button states are refreshed before the animation so that the colors and handlers are
            // correct from its first frame.
            SetFooterButtonStatus();

            MyAnimationUtility.PlayAnimation(FooterButtonGroup, "Footermenuappearsanim", 0f, 1f);
            // Marking the footer as displayed makes later calls skip the animation until
            // FooterMenuBottomButtonsDisappears clears the flag.
            footerMenuRuntime.DispFooterMenu = true;
        }
    }

    // 元はフッターボタンの関数用
    public void FooterMenuBottomButtonsDisappears()
    {
        // Plays the same clip as the appear step with the arguments 1f and -1.5f, where appearing
        // uses 0f and 1f. It leaves the group active and only clears DispFooterMenu.
        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        MyAnimationUtility.PlayAnimation(FooterButtonGroup, "Footermenuappearsanim", 1f, -1.5f);
        footerMenuRuntime.DispFooterMenu = false;
    }

    /// <summary>
    /// Looks up a BoxCollider specifically, so a button with any other collider type is left
    /// unchanged.
    /// </summary>
    private void setButtonColliderEnable(GameObject button, bool enable)
    {
        Collider col = button.GetComponent<BoxCollider>();
        if (col != null)
        {
            col.enabled = enable;
        }
    }

    /// <summary>
    /// Shows the sub-menu for the current type if none is displayed. The Quest, Unit and Other
    /// types animate their group; any other type animates nothing but still marks a sub-menu as
    /// shown, swaps Open for Close and freezes the footer.
    /// </summary>
    private void showSubMenuAnimation()
    {
        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        if (footerMenuRuntime.DispFooterSubMenu == false)
        {

            switch (footerMenuRuntime.CurrentType)
            {
                // クエストサブメニュー表示
                case FooterMenuUtility.FooterType.TypeQuest:

                    if (QuestButtonGroup.activeSelf == false)
                    {
                        QuestButtonGroup.SetActive(true);
                    }

                    // The two quest groups are placed before the animation starts so that the clip
                    // begins from the configured positions.
                    QuestUpperButtonGroup.transform.position = new Vector3(QuestSubMenuUpperPosition.x, QuestSubMenuUpperPosition.y, QuestSubMenuUpperPosition.z);
                    QuestMiddleButtonGroup.transform.position = new Vector3(QuestSubMenuMiddlePosition.x, QuestSubMenuMiddlePosition.y, QuestSubMenuMiddlePosition.z);
                    MyAnimationUtility.PlayAnimation(QuestButtonGroup, "Footermenu_Quest", 0f, 1f);
                    // Button states are refreshed after the animation starts and read the runtime
                    // model's quest flags at that moment.
                    SetQuestSubMenuButtonStatus();
                    break;
                // ユニットサブメニュー表示
                case FooterMenuUtility.FooterType.TypeUnit:

                    if (UnitButtonGroup.activeSelf == false)
                    {
                        UnitButtonGroup.SetActive(true);
                    }

                    UnitButtonGroup.transform.position = new Vector3(UnitSubMenuPosition.x, UnitSubMenuPosition.y, UnitSubMenuPosition.z);
                    MyAnimationUtility.PlayAnimation(UnitButtonGroup, "Footermenu_Unit", 0f, 1f);
                    SetUnitSubMenuButtonStatus();

                    break;
                // その他サブメニュー表示
                case FooterMenuUtility.FooterType.TypeOther:
                    if (OtherButtonGroup.activeSelf == false)
                    {
                        OtherButtonGroup.SetActive(true);
                    }

                    OtherButtonGroup.transform.position = new Vector3(OtherSubMenuPosition.x, OtherSubMenuPosition.y, OtherSubMenuPosition.z);
                    MyAnimationUtility.PlayAnimation(OtherButtonGroup, "Footermenu_Other", 0f, 1f);
                    SetOtherSubMenuButtonStatus();
                    break;
            }

            // Setting the flag before the button and freeze calls keeps a second call from
            // replaying the animation or stacking a second freeze.
            footerMenuRuntime.DispFooterSubMenu = true;
            SetOpenButtonStatus(false);
            SetCloseButtonStatus(true);
            FreezeAll(true);
        }
    }

    /// <summary>
    /// Unregisters every footer, sub-menu, open, close and arrow button, then plays the current
    /// sub-menu's closing clip if one is shown. After that it restores the Open button when
    /// IsFooterOpenButton allows it, and unfreezes.
    /// </summary>
    private void hideSubMenuAnimation()
    {
        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        // Handlers are removed even when no sub-menu is displayed, so callers must re-register
        // through SetFooterButtonStatus or a Set*SubMenuButtonStatus call afterwards.
        footerButtonUnregistAll();

        if (footerMenuRuntime.DispFooterSubMenu == true)
        {
            switch (footerMenuRuntime.CurrentType)
            {
                case FooterMenuUtility.FooterType.TypeQuest:
                    // The hide clip uses the current type, so CurrentType must still name the open
                    // sub-menu when this runs. Callers change CurrentType only afterwards.
                    MyAnimationUtility.PlayAnimation(QuestButtonGroup, "Footermenu_Quest", 1f, -1.5f);
                    break;
                case FooterMenuUtility.FooterType.TypeUnit:
                    MyAnimationUtility.PlayAnimation(UnitButtonGroup, "Footermenu_Unit", 1f, -1.5f);
                    break;
                case FooterMenuUtility.FooterType.TypeOther:
                    MyAnimationUtility.PlayAnimation(OtherButtonGroup, "Footermenu_Other", 1f, -1.5f);
                    break;
            }

            footerMenuRuntime.DispFooterSubMenu = false;
            SetCloseButtonStatus(false);

            if ((footerMenuRuntime.IsFooterOpenButton) && (footerMenuRuntime.DispFooterSubMenu == false))
            {
                SetOpenButtonStatus(true);
            }

            // Unfreezes only inside the displayed branch, which pairs with the freeze made when
            // the sub-menu was shown.
            FreezeAll(false);
        }
    }

    // スイッチページの前に全ての処理をそんしょくない すぐ切り替えることができる処理を行う(ダミーボタン生成や、クリックボタンの停止)
    public void SwitchPageTask(bool FooterMenuClose = false)
    {
        // Prepares the footer for an immediate switch. It hides any open sub-menu; when
        // FooterMenuClose is true it also hides the main buttons, the home-button flag and both
        // toggle buttons, and otherwise it keeps the footer on its own layer.
        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        if (footerMenuRuntime.DispFooterSubMenu)
        {
            hideSubMenuAnimation();
            
            // When the footer stays open, the old sub-menu group is also deactivated right away,
            // since the next handler is about to show a different one.
            if (!FooterMenuClose)
            {
                footerButtonDisable();
            }
        }

        // ぱたぱた表示
        if (FooterMenuClose == true)
        {
            // The disappear clip is played only while the footer is marked as displayed, which
            // avoids running it in reverse twice.
            if (footerMenuRuntime.DispFooterMenu)
            {
                FooterMenuBottomButtonsDisappears();
            }

            HomePageAnimation();

            //左上のボタンの表示（閉じる）
            SetCloseButtonStatus(false);

            //右下のボタン表示
            SetOpenButtonStatus(false);
        }
        else
        {
            // With the footer staying open it is put back on the footer layer, which the Help path
            // may have changed to the default layer.
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        }
    }

    /// <summary>
    /// Clears DispHomePageButton in the runtime model and does nothing else.
    /// </summary>
    public void HomePageAnimation()
    {
        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        if (footerMenuRuntime.DispHomePageButton == true)
        {
            footerMenuRuntime.DispHomePageButton = false;
        }
    }

    /// <summary>
    /// Applies one color to every UISprite, UILabel, UITexture and UICustomSprite under the button,
    /// including the button itself. Each flag can exclude one widget kind. GetComponentsInChildren
    /// with no argument skips inactive children, so hidden parts keep their old color.
    /// </summary>
    private void changeButtonColor(GameObject button, Color color, bool isSprite = true, bool isLabel = true, bool isTextures = true, bool isCustomSprite = true)
    {
        if (isSprite)
        {
            UISprite[] sprite = button.GetComponentsInChildren<UISprite>();
            if (sprite.Length > 0)
            {
                foreach (UISprite image in sprite)
                {
                    image.color = color;
                }
            }
        }

        if (isLabel)
        {
            UILabel[] label = button.GetComponentsInChildren<UILabel>();
            if (label.Length > 0)
            {
                foreach (UILabel object2D in label)
                {
                    object2D.color = color;
                }
            }
        }

        if (isTextures)
        {
            UITexture[] textures = button.GetComponentsInChildren<UITexture>();
            if (textures.Length > 0)
            {
                foreach (UITexture texture in textures)
                {
                    texture.color = color;
                }
            }
        }

        if (isCustomSprite)
        {
            UICustomSprite[] customSprite = button.GetComponentsInChildren<UICustomSprite>();
            if (customSprite.Length > 0)
            {
                foreach (UICustomSprite sprite in customSprite)
                {
                    sprite.color = color;
                }
            }
        }
    }

    /// <summary>
    /// Sets each of the six main buttons to one of four states from its allowed flag and whether it
    /// is the current type: allowed and current gets the active tint, allowed only gets white,
    /// current only gets the inactive tint, and neither gets gray. Handlers are registered only for
    /// allowed buttons.
    /// </summary>
    public void SetFooterButtonStatus()
    {
        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        // FOOTERMENUボタン
        if (footerMenuRuntime.HomeButton)
        {
            // Registering again on every refresh is what restores handlers after
            // hideSubMenuAnimation removed them all.
            RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeHome), "OnHomeButtonClicked");

            if (footerMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeHome)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeHome), currentActiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeHome), Color.white);
            }

        }
        else
        {
            // A disallowed button loses its handler but stays visible, tinted to show that it
            // cannot be used.
            UnregistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeHome));

            if (footerMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeHome)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeHome), currentInactiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeHome), Color.gray);
            }
        }

        if (footerMenuRuntime.QuestButton)
        {
            RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeQuest), "OnQuestButtonClicked");

            if (footerMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeQuest)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeQuest), currentActiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeQuest), Color.white);
            }
        }
        else
        {
            UnregistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeQuest));

            if (footerMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeQuest)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeQuest), currentInactiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeQuest), Color.gray);
            }
        }

        if (footerMenuRuntime.UnitButton)
        {
            RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeUnit), "OnUnitButtonClicked");

            if (footerMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeUnit)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeUnit), currentActiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeUnit), Color.white);
            }
        }
        else
        {
            UnregistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeUnit));

            if (footerMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeUnit)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeUnit), currentInactiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeUnit), Color.gray);
            }
        }

        if (footerMenuRuntime.SummonButton)
        {
            RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeSummon), "OnSummonButtonClicked");

            if (footerMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeSummon)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeSummon), currentActiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeSummon), Color.white);
            }
        }
        else
        {
            UnregistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeSummon));

            if (footerMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeSummon)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeSummon), currentInactiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeSummon), Color.gray);
            }
        }

        if (footerMenuRuntime.ShopButton)
        {
            RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeShop), "OnShopButtonClicked");

            if (footerMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeShop)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeShop), currentActiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeShop), Color.white);
            }
        }
        else
        {
            UnregistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeShop));

            if (footerMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeShop)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeShop), currentInactiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeShop), Color.gray);
            }
        }

        if (footerMenuRuntime.OtherButton)
        {
            RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeOther), "OnOtherButtonClicked");

            if (footerMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeOther)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeOther), currentActiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeOther), Color.white);
            }
        }
        else
        {
            UnregistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeOther));

            if (footerMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeOther)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeOther), currentInactiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeOther), Color.gray);
            }
        }
    }

    // フッターメニュー開くボタン
    public void SetOpenButtonStatus(bool status)
    {
        // Shows or hides the Open button. Registration and tint are applied only on the change
        // from hidden to shown, so changing FooterOpenButton has no effect while the button is
        // already visible.
        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        if (footerMenuRuntime != null)
        {
            footerMenuRuntime = FooterMenuRuntimeModel.Get();
        }

        // Calling this with true on a visible button does nothing, not even a refresh of its tint.
        if (status)
        {
            if (OpenButton.activeSelf == false)
            {
                OpenButton.SetActive(true);

                if (footerMenuRuntime.FooterOpenButton)
                {
                    RegistUIButton(OpenButton, "OnOpenButtonClicked");
                    changeButtonColor(OpenButton, Color.white);
                }
                else
                {
                    UnregistUIButton(OpenButton);
                    changeButtonColor(OpenButton, Color.gray);
                }
            }
        }
        else
        {
            if (OpenButton.activeSelf)
            {
                OpenButton.SetActive(false);
            }
        }
    }

    // フッターメニュー閉じるボタン
    public void SetCloseButtonStatus(bool status)
    {
        // Same transition-only pattern as SetOpenButtonStatus, driven by FooterCloseButton, and it
        // wires the button to OnCloseButtonClicked.
        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        if (status)
        {
            if (CloseButton.activeSelf == false)
            {
                CloseButton.SetActive(true);

                if (footerMenuRuntime.FooterCloseButton)
                {
                    RegistUIButton(CloseButton, "OnCloseButtonClicked");
                    changeButtonColor(CloseButton, Color.white);
                }
                else
                {
                    UnregistUIButton(CloseButton);
                    changeButtonColor(CloseButton, Color.gray);
                }
            }
        }
        else
        {
            if (CloseButton.activeSelf)
            {
                CloseButton.SetActive(false);
            }
        }
    }

    // クエストのボタン表示
    public void SetQuestSubMenuButtonStatus()
    {
        // Matches each quest button by reference against its enum slot and applies that slot's
        // allowed flag. The area arrows and every world icon then follow the single
        // QuestSubMenuAreaButton flag.
        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        // A button that matches none of the four compared slots is left untouched.
        foreach (GameObject button in QuestButtonArray)
        {
            if (button == getQuestSubMenuButton(FooterMenuUtility.QuestButtonType.Story))
            {
                if (footerMenuRuntime.QuestSubMenuStoryButton == true)
                {
                    RegistUIButton(button, "OnQuestSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getQuestSubMenuButton(FooterMenuUtility.QuestButtonType.Daily))
            {
                if (footerMenuRuntime.QuestSubMenuDailyButton == true)
                {
                    RegistUIButton(button, "OnQuestSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getQuestSubMenuButton(FooterMenuUtility.QuestButtonType.Pvp))
            {
                if (footerMenuRuntime.QuestSubMenuPvpButton == true)
                {
                    RegistUIButton(button, "OnQuestSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getQuestSubMenuButton(FooterMenuUtility.QuestButtonType.Tower))
            {
                if (footerMenuRuntime.QuestSubMenuTowerButton == true)
                {
                    RegistUIButton(button, "OnQuestSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
        }

        // When area browsing is allowed, world icons follow their own available flag again. Their
        // tint is not reset here, so gray set by an earlier disallowed pass stays until something
        // recolors them.
        if (footerMenuRuntime.QuestSubMenuAreaButton == true)
        {
            RegistUIButton(QuestLeftArrow, "OnQuestLeftArrowClicked");
            changeButtonColor(QuestLeftArrow, Color.white);
            RegistUIButton(QuestRightArrow, "OnQuestRightArrowClicked");
            changeButtonColor(QuestRightArrow, Color.white);

            // GetComponentsInChildren also returns a WorldIconBaseController on QuestGrid itself
            // and skips icons that are inactive.
            WorldIconBaseController[] icons = QuestGrid.GetComponentsInChildren<WorldIconBaseController>();
            foreach (WorldIconBaseController icon in icons)
            {
                if (icon.IconModel.available)
                {
                    RegistUIButton(icon.gameObject, "OnWorldIconButtonClicked");
                }
                else
                {
                    UnregistUIButton(icon.gameObject);
                }
            }

        }
        else
        {
            UnregistUIButton(QuestLeftArrow);
            changeButtonColor(QuestLeftArrow, Color.gray);
            UnregistUIButton(QuestRightArrow);
            changeButtonColor(QuestRightArrow, Color.gray);

            // When area browsing is not allowed, every icon is unregistered and grayed regardless
            // of its available flag.
            WorldIconBaseController[] icons = QuestGrid.GetComponentsInChildren<WorldIconBaseController>();
            foreach (WorldIconBaseController icon in icons)
            {
                UnregistUIButton(icon.gameObject);
                changeButtonColor(icon.gameObject, Color.gray);
            }
        }
    }

    // ユニットのボタン表示
    public void SetUnitSubMenuButtonStatus()
    {
        // Matches each unit button by reference against its enum slot and applies that slot's
        // allowed flag: registered and white when allowed, unregistered and gray otherwise.
        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        foreach (GameObject button in UnitButtonArray)
        {
            if (button == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Composition))
            {
                if (footerMenuRuntime.UnitSubMenuCompositionButton == true)
                {
                    RegistUIButton(button, "OnUnitSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Enhancement))
            {
                if (footerMenuRuntime.UnitSubMenuEnhancementButton == true)
                {
                    RegistUIButton(button, "OnUnitSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Evolution))
            {
                if (footerMenuRuntime.UnitSubMenuEvolutionButton == true)
                {
                    RegistUIButton(button, "OnUnitSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Sale))
            {
                if (footerMenuRuntime.UnitSubMenuSaleButton == true)
                {
                    RegistUIButton(button, "OnUnitSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Union))
            {
                if (footerMenuRuntime.UnitSubMenuUnionButton == true)
                {
                    RegistUIButton(button, "OnUnitSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.UnitList))
            {
                if (footerMenuRuntime.UnitSubMenuUnitListButton == true)
                {
                    RegistUIButton(button, "OnUnitSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
        }
    }

    // その他のボタン表示
    public void SetOtherSubMenuButtonStatus()
    {
        // Applies allowed flags to each Other sub-menu button matched by enum slot. Serial and
        // Invite are first checked against feature switches in MenuDataModel and are hidden
        // entirely when those are off.
        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        foreach (GameObject button in OtherButtonArray)
        {
            if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.UserInfo))
            {
                if (footerMenuRuntime.OtherSubMenuUserInfoButton == true)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Guide))
            {
                if (footerMenuRuntime.OtherSubMenuGuideButton == true)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Item))
            {
                if (footerMenuRuntime.OtherSubMenuItemButton == true)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.DataTransfer))
            {
                if (footerMenuRuntime.OtherSubMenuDataTransferButton == true)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Story))
            {
                if (footerMenuRuntime.OtherSubMenuStoryButton == true)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Help))
            {
                if (footerMenuRuntime.OtherSubMenuHelpButton == true)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Mission))
            {
                if (footerMenuRuntime.OtherSubMenuMissionButton == true)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Sound))
            {
                if (footerMenuRuntime.OtherSubMenuSoundButton == true)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Pictorial))
            {
                if (footerMenuRuntime.OtherSubMenuPictorialButton == true)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Serial))
            {
                // A disabled serial feature deactivates the button, and it is reactivated the next
                // time this runs with the feature on.
                if (IsSerialEnabled())
                {
                    button.SetActive(true);

                    if (footerMenuRuntime.OtherSubMenuSerialButton == true)
                    {
                        RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                        changeButtonColor(button, Color.white);
                    }
                    else
                    {
                        UnregistUIButton(button);
                        changeButtonColor(button, Color.gray);
                    }
                }
                else
                {
                    button.SetActive(false);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Invite))
            {
                // Invite follows the same pattern as Serial, with IsInviteEnabled as its gate.
                if (IsInviteEnabled())
                {
                    button.SetActive(true);

                    if (footerMenuRuntime.OtherSubMenuInviteButton == true)
                    {
                        RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                        changeButtonColor(button, Color.white);
                    }
                    else
                    {
                        UnregistUIButton(button);
                        changeButtonColor(button, Color.gray);
                    }
                }
                else
                {
                    button.SetActive(false);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Friend))
            {
                if (footerMenuRuntime.OtherSubMenuFriendButton == true)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Agreement))
            {
                if (footerMenuRuntime.OtherSubMenuAgreementButton == true)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Credit))
            {
                if (footerMenuRuntime.OtherSubMenuCreditButton == true)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Materia))
            {
                if (footerMenuRuntime.OtherSubMenuCreditButton == true)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Evolution))
            {
                if (footerMenuRuntime.OtherSubMenuCreditButton == true)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Present))
            {
                if (footerMenuRuntime.OtherSubMenuCreditButton == true)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
        }
    }

    /// <summary>
    /// Removes click handlers from all main and sub-menu buttons, plus Open, Close and both arrows.
    /// Null array entries are skipped.
    /// </summary>
    private void footerButtonUnregistAll()
    {
        foreach (GameObject button in FooterButtonArray)
        {
            if (button != null)
            {
                UnregistUIButton(button);
            }
        }

        if (UnitButtonArray.Length > 0)
        {
            foreach (GameObject button in UnitButtonArray)
            {
                if (button != null)
                {
                    UnregistUIButton(button);
                }
            }
        }

        if (QuestButtonArray.Length > 0)
        {
            foreach (GameObject button in QuestButtonArray)
            {
                if (button != null)
                {
                    UnregistUIButton(button);
                }
            }
        }

        if (OtherButtonArray.Length > 0)
        {
            foreach (GameObject button in OtherButtonArray)
            {
                if (button != null)
                {
                    UnregistUIButton(button);
                }
            }
        }

        UnregistUIButton(OpenButton);
        UnregistUIButton(CloseButton);
        UnregistUIButton(QuestLeftArrow);
        UnregistUIButton(QuestRightArrow);
    }

    /// <summary>
    /// Closes the footer and goes to the home page once any pending party save finishes.
    /// </summary>
    public void OnHomeButtonClicked()
    {
        SwitchPageTask(true);  // フッターを閉じる
        switchPageAction = switchHomePage;
        switchPage();
    }

    /// <summary>
    /// After PageSwitchWait seconds, requests home_page with MustClean and a HomePagePretask built
    /// with true. It then deactivates the footer prefab, clears history and hides all button
    /// groups.
    /// </summary>
    private void switchHomePage()
    {
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(
        PageSwitchWait,
        () =>
        {
            // Home ページ
            Singleton<PageSwitchManager>.Instance.SwitchPage(
                "home_page",
                PageSwitchManager.Effect.Loading,
                PageSwitchManager.LoadType.MustClean,
                new HomePagePretask(true)
                );

            PrefabRoot.SetActive(false);
            PageRoot.ClearHistory(true);

            FooterButtonAllDisable();
        });
    }

    /// <summary>
    /// Opens the quest sub-menu. SwitchPageTask(false) runs while CurrentType still names the
    /// previous sub-menu, so that sub-menu is hidden before the type changes.
    /// </summary>
    public void OnQuestButtonClicked()
    {
        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        SwitchPageTask(false);
        footerMenuRuntime.CurrentType = FooterMenuUtility.FooterType.TypeQuest;

        // Recoloring after the type change moves the active tint to the Quest button.
        SetFooterButtonStatus();

        showSubMenuAnimation();
    }

    public void OnUnitButtonClicked()
    {
        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        SwitchPageTask(false);
        footerMenuRuntime.CurrentType = FooterMenuUtility.FooterType.TypeUnit;

        SetFooterButtonStatus();

        showSubMenuAnimation();
    }

    /// <summary>
    /// During the first normal summon in the tutorial, the effect camera's collider is turned off
    /// before the footer closes.
    /// </summary>
    public void OnSummonButtonClicked()
    {
        if (TutorialManager.IsFirstNormalSummon() == true)
        {
            FooterMenuUtility.SetEffectCameraColliderStatus(false);
        }

        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        SwitchPageTask(true);  // フッターを閉じる
        switchPageAction = switchSummonPage;
        switchPage();
    }

    /// <summary>
    /// After PageSwitchWait seconds, requests summon_top_page with the Clean load type, then
    /// performs the same teardown as the home switch.
    /// </summary>
    private void switchSummonPage()
    {
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(
        PageSwitchWait,
        () =>
        {
            Singleton<PageSwitchManager>.Instance.SwitchPage(
                "summon_top_page",
                PageSwitchManager.Effect.Loading,
                PageSwitchManager.LoadType.Clean,
                new SummonTopPagePretask()
                );

            PrefabRoot.SetActive(false);
            PageRoot.ClearHistory(true);

            FooterButtonAllDisable();
        });
    }

    /// <summary>
    /// Closes the footer and goes to the shop top page.
    /// </summary>
    public void OnShopButtonClicked()
    {
        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        SwitchPageTask(true);  // フッターを閉じる
        switchPageAction = switchShopPage;
        switchPage();
    }

    /// <summary>
    /// The shop page is requested with MustClean and a ShopTopPagePretask built with 1.
    /// </summary>
    private void switchShopPage()
    {
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(
        PageSwitchWait,
        () =>
        {
            Singleton<PageSwitchManager>.Instance.SwitchPage(
                "shop_top_page",
                PageSwitchManager.Effect.Loading,
                PageSwitchManager.LoadType.MustClean,
                new ShopTopPagePretask(1)
                );

            PrefabRoot.SetActive(false);
            PageRoot.ClearHistory(true);

            FooterButtonAllDisable();
        });
    }

    /// <summary>
    /// Opens the Other sub-menu, following the same order as OnQuestButtonClicked.
    /// </summary>
    public void OnOtherButtonClicked()
    {
        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        SwitchPageTask(false);
        footerMenuRuntime.CurrentType = FooterMenuUtility.FooterType.TypeOther;

        SetFooterButtonStatus();

        showSubMenuAnimation();
    }

    /// <summary>
    /// Stores the clicked world icon so that switchAreaPage can read its field id after any party
    /// save.
    /// </summary>
    public void OnWorldIconButtonClicked(GameObject sender)
    {
        SwitchPageTask(true);
        sendButton = sender;

        switchPageAction = switchAreaPage;
        switchPage();
    }

    /// <summary>
    /// Fills BattleSelectedModel from the clicked icon's field id, then after a fixed 0.2 seconds
    /// requests area_page with those ids. For example, field 3 gives worldId 0 and fieldId 3, field
    /// 1 gives worldId 1 and fieldId 1, and a missing controller gives world 1, field 1.
    /// </summary>
    private void switchAreaPage()
    {
        BattleSelectedModel bsm = BattleSelectedModel.Get();

        WorldIconBaseController wib = sendButton.GetComponent<WorldIconBaseController>();
        int fieldId = 0;

        if (wib != null)
        {
            fieldId = wib.FieldId;
        }

        // A field id of 0 or less, which includes the case where the icon has no controller, falls
        // back to world 1, field 1.
        if (fieldId <= 0)
        {
            bsm.worldId = 1;
            bsm.fieldId = 1;
        }
        else
        {
            if (fieldId == 1)
            {
                bsm.worldId = 1;
            }
            else
            {
                bsm.worldId = 0;
            }
            bsm.fieldId = fieldId;
        }

        // The page is requested after PrefabRoot is deactivated here, which is the reverse of the
        // order used in the home, summon and shop switches.
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(
        0.2f,
        () =>
        {
            PrefabRoot.SetActive(false);

            FooterButtonAllDisable();

            Singleton<PageSwitchManager>.Instance.SwitchPage(
                "area_page",
                PageSwitchManager.Effect.Loading,
                PageSwitchManager.LoadType.MustClean,
                new AreaPagePretask(bsm.fieldId, bsm.worldId, false)
                );

            PageRoot.ClearHistory(true);
        });
    }

    /// <summary>
    /// Each getter casts the enum to an index into its inspector array. An index outside the array
    /// throws, and a misordered array returns the wrong button.
    /// </summary>
    private GameObject getFooterButton(FooterMenuUtility.FooterType footerType)
    {
        return FooterButtonArray[(int)footerType];
    }

    private GameObject getUnitSubMenuButton(FooterMenuUtility.UnitButtonType UnitButton)
    {
        return UnitButtonArray[(int)UnitButton];
    }

    private GameObject getQuestSubMenuButton(FooterMenuUtility.QuestButtonType QuestButton)
    {
        return QuestButtonArray[(int)QuestButton];
    }

    private GameObject getOtherSubMenuButton(FooterMenuUtility.OtherButtonType OtherButton)
    {
        return OtherButtonArray[(int)OtherButton];
    }

    /// <summary>
    /// Closes the footer, handles the tutorial party-edit step, and defers the page switch for the
    /// clicked unit button.
    /// </summary>
    public void OnUnitSubMenuButtonClicked(GameObject sender)
    {
        SwitchPageTask(true);

        // チュートリアル中：編成押下時
        if (sender == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Composition)
            && TutorialManager.IsFirstPartySelect() == true)
        {
            // Sets TutorialManager.ppt_id to 215 when Composition is pressed during the first
            // party selection.
            TutorialManager.ppt_id = 215;

            // GameObject.Find matches by name and returns only active objects, so an inactive
            // tutorial overlay is not found and nothing is hidden.
            GameObject tutorialController = GameObject.Find("TutorialOverlayPageController");
            if (tutorialController != null)
            {
                Transform anchorTopRight = tutorialController.GetComponent<TutorialOverlayPageController>().AnchorCenter;
                if (anchorTopRight != null)
                {
                    anchorTopRight.gameObject.SetActive(false);
                }
            }
        }


        sendButton = sender;

        switchPageAction = switchUnitSubMenu;
        switchPage();
    }

    /// <summary>
    /// After PageSwitchWait seconds, requests the page for the stored unit button, then clears
    /// history and hides the button groups.
    /// </summary>
    private void switchUnitSubMenu()
    {
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(
        PageSwitchWait,
        () =>
        {
            // Composition discards the stored PartyRuntimeModel before opening party_edit_page, so
            // the party editor starts without the old runtime state.
            if (sendButton == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Composition))
            {
                /* model 破棄 */
                Singleton<DataBase>.Instance.DeleteModel<PartyRuntimeModel>();

                // The PartyEditPagePretask argument is 0 during the first tutorial party selection
                // and 1 otherwise.
                if (TutorialManager.IsFirstPartySelect() == true)
                {
                    Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.MustClean, 
                    new PartyEditPagePretask(0));
                }
                else
                {
                    Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.MustClean, 
                    new PartyEditPagePretask(1));
                }

                // The static InChangeUnit is cleared after the switch is requested and before this
                // callback returns.
                PartyEditPageController.InChangeUnit = null;
            }
            else if (sendButton == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Enhancement))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("enhancement_base_card_selection_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EnhancementPagePretask());
            }
            else if (sendButton == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.UnitList))
            {
                // The unit list is opened with fromSummon set to false, and the model is written
                // back, but only when a UnitSelectedModel is already stored.
                UnitSelectedModel unitSelectedModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
                if (unitSelectedModel != null)
                {
                    unitSelectedModel.fromSummon = false;
                    Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(unitSelectedModel);
                }
                Singleton<PageSwitchManager>.Instance.SwitchPage("unit_top_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitTopPretask());
            }
            else if (sendButton == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Evolution))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("evolution_base_card_selection_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EvolutionPagePretask());
            }
            else if (sendButton == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Sale))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sale_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitSalePretask());
            }

            PageRoot.ClearHistory(true);
            FooterButtonAllDisable();
        });
    }

    /// <summary>
    /// Closes the footer, hides the tutorial overlay's top-right anchor when Story is pressed
    /// during the first party selection, and defers the page switch.
    /// </summary>
    public void OnQuestSubMenuButtonClicked(GameObject sender)
    {
        SwitchPageTask(true);

        if (sender == getQuestSubMenuButton(FooterMenuUtility.QuestButtonType.Story) && TutorialManager.IsFirstPartySelect() == true)
        {
            GameObject tutorialController = GameObject.Find("TutorialOverlayPageController");
            if (tutorialController != null)
            {
                Transform anchorTopRight = tutorialController.GetComponent<TutorialOverlayPageController>().AnchorTopRight;
                if (anchorTopRight != null)
                {
                    anchorTopRight.gameObject.SetActive(false);
                }
            }
        }

        sendButton = sender;

        switchPageAction = switchQuestSubMenu;
        switchPage();
    }

    /// <summary>
    /// After PageSwitchWait seconds, requests the page for the stored quest button, then clears
    /// history and hides the button groups.
    /// </summary>
    private void switchQuestSubMenu()
    {
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(
        PageSwitchWait,
        () =>
        {
            if (sendButton == getQuestSubMenuButton(FooterMenuUtility.QuestButtonType.Story))
            {
                // During the tutorial, the Story button first sends the FirstQuestStart tutorial
                // status, and area_page for field 1, world 1 is requested only when that
                // connection finishes.
                if (TutorialManager.IsFirstPartySelect() == true)
                {
                    // tutorial 中なのでストーリープロローグ画面へ
                    TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstQuestStart,
                                delegate (APIRequestBase api)
                                {
                                    Singleton<BasicConnectionUtility>.Instance.StartConnection(api,
                                            delegate
                                            {
                                                Singleton<PageSwitchManager>.Instance.SwitchPage("area_page",
                                                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                                                    new AreaPagePretask(1, 1, false)
                                                    );
                                            },
                                            PageSwitchManager.Effect.None
                                            );
                                }
                        );
                }
                else
                {
                    // Outside the tutorial, the next story ids come from the HomeDataModel loaded
                    // in init and are also stored in BattleSelectedModel.
                    BattleSelectedModel model = BattleSelectedModel.Get();

                    model.fieldId = homeDataModel.nextStoryFieldId;
                    model.worldId = homeDataModel.nextStoryWorldId;

                    Singleton<PageSwitchManager>.Instance.SwitchPage("area_page",
                        PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.MustClean,
                        new AreaPagePretask(model.fieldId, model.worldId, false)
                    );
                }
            }
            else if (sendButton == getQuestSubMenuButton(FooterMenuUtility.QuestButtonType.Daily))
            {
                // Daily, Pvp and Tower each open a fixed page with the Clean load type; Pvp passes
                // 1 to its pretask.
                Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_top_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EventQuestTopPagePretask());
            }
            else if (sendButton == getQuestSubMenuButton(FooterMenuUtility.QuestButtonType.Pvp))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("pvp_pages/pvp_pages_match",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PvpMainPagePretask(1));
            }
            else if (sendButton == getQuestSubMenuButton(FooterMenuUtility.QuestButtonType.Tower))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("tower_pages/tower_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new TowerPagePretask());
            }

            // These run right after the page requests. On the tutorial path that is before the
            // status connection completes.
            PageRoot.ClearHistory(true);
            FooterButtonAllDisable();
        });
    }

    /// <summary>
    /// Help opens an in-place webview without any page switch. Every other Other button closes the
    /// footer and defers a page switch.
    /// </summary>
    public void OnOtherSubMenuButtonClicked(GameObject sender)
    {

        // ヘルプ
        if (sender == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Help))
        {
            // With no NetUIController, Help does nothing at all.
            if (netUICon != null)
            {
                // バブル表示を除外する ///////////////////////////////////////// Start
                mustSkipEnableFunction = true;
                ///////////////////////////////////////// End

                GameObject netUIObject = netUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);


                // The webview object returned by SetNetUIActive must carry a WebviewUIController
                // and a WebviewLoader, or the following calls throw.
                WebviewUIController webviewUICon = netUIObject.GetComponent<WebviewUIController>();

                webviewUICon.SetFrameActive(true);
                webviewUICon.SetReturnButton();

                // While the help webview is up, the footer camera's event mask is set to
                // LAYER_NONE and the footer is moved to the default layer. The close callback
                // restores both to LAYER_FOOTERMENU.
                FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);

                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

                // The UI cameras are disabled before the close callback is set. The callback
                // re-enables exactly the list recorded here.
                InactiveCameraAll();
                // The callback also clears mustSkipEnableFunction in case the skipped OnEnable
                // never ran.
                webviewUICon.CloseCallback = delegate()
                {
                    // バブル表示を除外する ///////////////////////////////////////// Start
                    mustSkipEnableFunction = false;
                    ///////////////////////////////////////// End
                    FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
                    FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
                    ActiveCameraAll();
                };

                // タイトルをセット
                webviewUICon.SetTitleLabel(WebviewConfig.MENU_HELP_TEXT);

                // マージンセット
                WebviewLoader webviewLoader = webviewUICon.GetComponent<WebviewLoader>();

                // The four values 12, 68, 18 and 20 are passed to SetMargins as they stand.
                webviewLoader.SetMargins(12, 68, 18, 20);

                // Webviewロード
                WebviewLoader.LoadURL(WebviewConfig.URL_MENU_HELP);
            }
        }
        else
        {
            // The footer is closed before the tutorial overlay check, so the Item tutorial hides
            // its center anchor only after the sub-menu is gone.
            SwitchPageTask(true);

            if (sender == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Item) && TutorialManager.IsFirstMaterial() == true)
            {
                GameObject tutorialController = GameObject.Find("TutorialOverlayPageController");
                if (tutorialController != null)
                {
                    Transform anchorTopRight = tutorialController.GetComponent<TutorialOverlayPageController>().AnchorCenter;
                    if (anchorTopRight != null)
                    {
                        anchorTopRight.gameObject.SetActive(false);
                    }
                }
            }

            sendButton = sender;

            switchPageAction = switchQtherSubMenu;
            switchPage();
        }
    }

    /// <summary>
    /// After PageSwitchWait seconds, opens the page for the stored Other button, then hides the
    /// button groups and clears history. Help is never stored here, since it does not switch pages.
    /// </summary>
    private void switchQtherSubMenu()
    {
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(
        PageSwitchWait,
        () =>
        {
            if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.UserInfo))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_playerinfo_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                    new MenuPlayerinfoPagePretask(false, 0));
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Guide))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_link_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuLinkPagePretask());
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.DataTransfer))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_migration_publication_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                    new MenuMigrationPublicationPretask());

                // The static flag is set after the page switch has been requested.
                MenuMigrationEnterPageController.IS_FROM_TOP_PAGE = false;
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Story))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_story_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuStoryPagePretask());
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Mission))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("mission_top_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MissionTopPagePretask());
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Sound))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_setting_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuSettingPagePretask());
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Pictorial))
            {
                // The unit list page is the only Other destination loaded with MustClean, and its
                // pretask is built with true.
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_unitlist_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.MustClean, new MenuUnitlistPagePretask(true));
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Serial))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_serial_code_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuSerialCodePagePretask());
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Invite))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_invitation_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                    new MenuInvitationPagePretask());
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Friend))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("friend_list_page",
                   PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new FriendListPagePretask());
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Agreement))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_agreement_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                    new MenuAgreementPagePretask());
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Credit))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_credit_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                    new MenuCreditPagePretask());
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Materia))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("material_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MaterialPagePretask());
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Evolution))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("evolution_material_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                    new EvolutionMaterialPagePretask());
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Present))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("present_box_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                    new PresentBoxPagePretask());
            }

            FooterButtonAllDisable();
            PageRoot.ClearHistory(true);
        });
    }

    /// <summary>
    /// Opens the footer on its default type. If the default type is Summon and a webview is
    /// showing, it first saves that webview's URL and closes it so the footer is not covered.
    /// </summary>
    public void OnOpenButtonClicked()
    {
        FooterMenuRuntimeModel footerMenuRuntime = FooterMenuRuntimeModel.Get();

        if (footerMenuRuntime.DefaultType == FooterMenuUtility.FooterType.TypeSummon)
        {
            if (netUICon != null)
            {
                if (netUICon.IsNetUIActive(NetUIController.NetUIType.Webview_Type))
                {
                    summonUrl = WebviewLoader.Url;

                    netUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
                }
            }
        }

        // The footer is moved back to its own layer before it appears, undoing the default layer
        // the Help path may have set.
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

        FooterMenuBottomButtonsAppear();  // フッターを開く

        // Any sub-menu left open under the previous type is hidden before CurrentType is reset,
        // since the hide clip depends on the old type.
        hideSubMenuAnimation();

        footerMenuRuntime.CurrentType = footerMenuRuntime.DefaultType;  // フッターを開くので初期化

        SetFooterButtonStatus();

        // For a default type without a sub-menu this still marks a sub-menu as shown, swaps Open
        // for Close and freezes.
        showSubMenuAnimation();
    }

    /// <summary>
    /// Hides the footer unless the runtime model's IsFooterMenu is set, closes the sub-menu, and
    /// after PageSwitchWait seconds restores the summon webview and resets the current type.
    /// </summary>
    public void OnCloseButtonClicked()
    {
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();

        // With IsFooterMenu true the main buttons stay visible and only the sub-menu closes.
        if (FooterMenuRuntime.IsFooterMenu == false)
        {
            FooterMenuBottomButtonsDisappears();
        }

        hideSubMenuAnimation();

        Singleton<CoroutineUtility>.Instance.WaitAndExecute(
            PageSwitchWait,
            () =>
            {
                // The summon webview is reloaded from summonUrl only when it is not already
                // active. The summon top page restarts with false first when its controller is
                // found by name.
                if (FooterMenuRuntime.DefaultType == FooterMenuUtility.FooterType.TypeSummon)
                {
                    if (netUICon != null)
                    {
                        if (netUICon.IsNetUIActive(NetUIController.NetUIType.Webview_Type) == false)
                        {
                            GameObject summonTopController = GameObject.Find("SummonTopPageController");
                            if (summonTopController != null)
                            {
                                summonTopController.GetComponent<SummonTopPageController>().StartPage(false);
                            }

                            WebviewLoader.LoadURL(summonUrl);
                        }
                    }
                }

                // The group for the current type is deactivated before CurrentType is reset,
                // because footerButtonDisable picks the group from it.
                footerButtonDisable();

                FooterMenuRuntime.CurrentType = FooterMenuRuntime.DefaultType;
                SetFooterButtonStatus();
            });
    }

    public void OnQuestLeftArrowClicked()
    {
        scrollQuestIcon(-1);
    }

    public void OnQuestRightArrowClicked()
    {
        scrollQuestIcon(1);
    }

    /// <summary>
    /// Moves the SelectorPanel by offset and wraps at both ends. For example, with 5 children,
    /// index 0 with offset -1 goes to 4, and index 4 with offset 1 goes to 0.
    /// </summary>
    private void scrollQuestIcon(int offset)
    {
        GameObject panel = QuestGrid.transform.parent.gameObject;
        SelectorPanel selectorPanel = panel.GetComponent<SelectorPanel>();
        // The wrap range is QuestGrid's child count, which includes the kept quest button and any
        // icons still waiting for their deferred Destroy.
        int i = selectorPanel.Index + offset;

        if (i < 0)
        {
            i = QuestGrid.transform.childCount - 1;
        }
        else if (i >= QuestGrid.transform.childCount)
        {
            i = 0;
        }

        selectorPanel.GoIndex(i, false);
    }

    /// <summary>
    /// Freezing activates EffectCamera, raises NGUICamera's depth by 10 and sets EffectCamera one
    /// below it. Unfreezing lowers the depth by 10 and deactivates it. For example, depth 5 becomes
    /// 15 with the effect camera at 14, and unfreezing returns it to 5 and 4.
    /// </summary>
    public void FreezeAll(bool enable)
    {
        if (enable == true)
        {
            // The active check makes freezing idempotent: a second freeze call cannot add another
            // 10 to the depth.
            if (EffectCamera.gameObject.activeSelf == false)
            {
                EffectCamera.gameObject.SetActive(true);
                NGUICamera.gameObject.camera.depth = NGUICamera.gameObject.camera.depth + 10f;
                EffectCamera.gameObject.camera.depth = NGUICamera.gameObject.camera.depth - 1f;
            }
        }
        else
        {
            if (EffectCamera.gameObject.activeSelf == true)
            {
                EffectCamera.gameObject.SetActive(false);
                NGUICamera.gameObject.camera.depth = NGUICamera.gameObject.camera.depth - 10f;
                EffectCamera.gameObject.camera.depth = NGUICamera.gameObject.camera.depth - 1f;
            }
        }
    }

    /// <summary>
    /// Deactivates the main group and all three sub-menu groups. The page switch callbacks run it
    /// after the new page is requested.
    /// </summary>
    public void FooterButtonAllDisable()
    {
        if (FooterButtonGroup.activeSelf)
        {
            FooterButtonGroup.SetActive(false);
        }

        if (QuestButtonGroup.activeSelf)
        {
            QuestButtonGroup.SetActive(false);
        }

        if (UnitButtonGroup.activeSelf)
        {
            UnitButtonGroup.SetActive(false);
        }

        if (OtherButtonGroup.activeSelf)
        {
            OtherButtonGroup.SetActive(false);
        }
    }

    /// <summary>
    /// Deactivates only the sub-menu group for the current type. Types without a sub-menu change
    /// nothing.
    /// </summary>
    private void footerButtonDisable()
    {
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();

        switch (FooterMenuRuntime.CurrentType)
        {
            case FooterMenuUtility.FooterType.TypeQuest:
                if (QuestButtonGroup.activeSelf)
                {
                    QuestButtonGroup.SetActive(false);
                }
                break;
            case FooterMenuUtility.FooterType.TypeUnit:
                if (UnitButtonGroup.activeSelf)
                {
                    UnitButtonGroup.SetActive(false);
                }
                break;
            case FooterMenuUtility.FooterType.TypeOther:
                if (OtherButtonGroup.activeSelf)
                {
                    OtherButtonGroup.SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// Disables every UICamera on an active object under PrefabRoot's parent, including the
    /// footer's own camera, and records each one. Cameras that were already disabled are recorded
    /// too, so ActiveCameraAll turns those on as well.
    /// </summary>
    public void InactiveCameraAll()
    {
        activeCameras.Clear();
        GameObject netUICilck = PrefabRoot.transform.parent.gameObject;

        if (netUICilck != null)
        {
            UICamera[] cameras = netUICilck.GetComponentsInChildren<UICamera>();
            foreach (UICamera camera in cameras)
            {
                camera.enabled = false;
                activeCameras.Add(camera);
            }
        }
    }

    /// <summary>
    /// Re-enables the cameras recorded by the latest InactiveCameraAll. The list is not cleared, so
    /// a second call enables the same cameras again.
    /// </summary>
    public void ActiveCameraAll()
    {
        foreach (UICamera camera in activeCameras)
        {
            camera.enabled = true;
        }
    }

    /// <summary>
    /// Invite is enabled only when a MenuDataModel exists, inviteEnabled is true, and the android
    /// validVersion string compares at or after "1.2.1". The comparison is culture-sensitive string
    /// order, not a numeric version comparison.
    /// </summary>
    public bool IsInviteEnabled()
    {
        MenuDataModel model = Singleton<DataBase>.Instance.GetModel<MenuDataModel>();

        if (model != null && model.inviteEnabled == true)
        {
            if ("1.2.1".CompareTo(model.inviteConfig.validVersion.android) <= 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Serial depends only on MenuDataModel.serialEnabledAndroid, and it is off when no model is
    /// stored.
    /// </summary>
    public bool IsSerialEnabled()
    {
        MenuDataModel model = Singleton<DataBase>.Instance.GetModel<MenuDataModel>();

        if (model != null && model.serialEnabledAndroid == true)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs switchPageAction, but first saves a party edit that is still pending: a PvP party edit
    /// takes priority over a normal one, and only one save is started per switch. When the flagged
    /// editor controller cannot be found, the action runs without saving.
    /// </summary>
    private void switchPage()
    {
        // needSaveParty is static, so the flag can still be set after the editor page's controller
        // has gone. The FindObjectOfType checks cover that case.
        if (PvpPartyEditPageController.needSaveParty == true)
        {
            PvpPartyEditPageController pvpController = FindObjectOfType(typeof(PvpPartyEditPageController)) as PvpPartyEditPageController;
            if (pvpController)
            {
                pvpController.SaveParty(OnReceiveAttackPartyInfo, OnReceiveDefensePartyInfo);
            }
            else
            {
                switchPageAction();
            }
        }
        else if (PartyEditPageController.needSaveParty == true)
        {
            PartyEditPageController controller = FindObjectOfType(typeof(PartyEditPageController)) as PartyEditPageController;
            if (controller)
            {
                controller.SaveParty(OnReceivePartiesInfo);
            }
            else
            {
                switchPageAction();
            }
        }
        else
        {
            switchPageAction();
        }
    }

    /// <summary>
    /// The needSaveParty flag and the stored PartyModel array change only on success. On failure a
    /// warning is logged and the flag stays set, so the next switch tries to save again.
    /// </summary>
    private void OnReceivePartiesInfo(PartyRes res)
    {
        if (res.header.IsSuccess())
        {
            PartyEditPageController.needSaveParty = false;

            Singleton<DataBase>.Instance.SetModel<PartyModel[]>(res.partyList);
        }
        else
        {
            Debug.LogWarning("party save error: [" + res.header.status + "]" + res.header.errorMessage);
        }

        // The page switch continues whether or not the save succeeded.
        switchPageAction();
    }

    /// <summary>
    /// On success this clears the shared PvP needSaveParty flag; on failure it only logs a warning.
    /// </summary>
    private void OnReceiveAttackPartyInfo(PvpAttackPartyRes res)
    {
        if (res.header.IsSuccess())
        {
            PvpPartyEditPageController.needSaveParty = false;
        }
        else
        {
            Debug.LogWarning("pvp attack party save error: [" + res.header.status + "]" + res.header.errorMessage);
        }

        // Invoked as the attack-save callback, and it continues the deferred page switch in either
        // case.
        switchPageAction();
    }

    /// <summary>
    /// Handles the defense-party save result the same way as the attack callback, through the same
    /// static flag.
    /// </summary>
    private void OnReceiveDefensePartyInfo(PvpDefensePartyRes res)
    {
        if (res.header.IsSuccess())
        {
            PvpPartyEditPageController.needSaveParty = false;
        }
        else
        {
            Debug.LogWarning("pvp defense party save error: [" + res.header.status + "]" + res.header.errorMessage);
        }

        switchPageAction();
    }
}
