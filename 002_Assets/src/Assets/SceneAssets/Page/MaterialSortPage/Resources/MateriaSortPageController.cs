/*
 * Controls a sort overlay with two centring scroll grids, the battle-type one filled from
 * MateriaSortDataModel. OnEnable builds that grid, limits camera input to the popup layer, and one
 * frame later recentres both grids on indices saved in PlayerPrefs. Back and search both play the
 * closing animation and, after its length, switch to the page popped from history. Search also
 * saves the centred indices and broadcasts them to the page's parent. OnDisable returns input and
 * the footer to their normal layers.
 */
using UnityEngine;
using System.Collections;

public class MateriaSortPageController : UIControllerBase
{
    public GameObject Page;

    public Camera NGUICamera;
    public GameObject SortGroup;
    public string animation_on_name;
    public string animation_off_name;

    public GameObject BackButton;
    public GameObject SearchButton;

    public GameObject GridItem;
    public UIGrid UIGridBattleType;
    public UIGrid UIGridSortType;

    /// <summary>
    /// PlayerPrefs keys written by OnSearchButtonClicked and read by
    /// PositionFixForLatestSelectedItem.
    /// </summary>
    public const string searchKeySortType = "materia_sort_page.sortType";
    public const string searchKeyBattleType = "materia_sort_page.battleType";

    public UILabel newestDateLabel;
    public UILabel oldestDateLabel;

    /// <summary>
    /// Both buttons are registered once per object lifetime, not on each enable.
    /// </summary>
    void Awake()
    {
        if (BackButton != null)
        {
            RegistUIButton(BackButton, "OnBackButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
        }

        if (SearchButton != null)
        {
            RegistUIButton(SearchButton, "OnSearchButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        SetAtlasTexture(false);

        SetLabelText(false);

        RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnBackButtonClicked);

        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
        }

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

        // When the indicator flag is set, the date labels get localized text and their parents are
        // set to unit scale.
        var sortIndicatorModel = Singleton<DataBase>.Instance.GetModel<MateriaSortIndicatorModel>();

        if (sortIndicatorModel != null && sortIndicatorModel.materiaSortIndicator)
        {
            newestDateLabel.text = Daldatra.Localization.getText("text_15_1727");
            oldestDateLabel.text = Daldatra.Localization.getText("text_15_1728");

            (newestDateLabel.transform.parent).gameObject.transform.localScale = new Vector3(1, 1, 1);
            (oldestDateLabel.transform.parent).gameObject.transform.localScale = new Vector3(1, 1, 1);
        }

        // Old items are deactivated and destroyed before refilling, so entries do not pile up
        // across repeated enables.
        if (UIGridBattleType != null)
        {
            foreach (Transform child in UIGridBattleType.transform)
            {
                var go = child.gameObject;
                go.SetActive(false);
                Destroy(go);
            }

            var sortDatas = Singleton<DataBase>.Instance.GetModel<MateriaSortDataModel>().sortInfoList;

            foreach (var sortData in sortDatas)
            {
                var go = CreateScrollItem(UIGridBattleType);
                var label = go.GetComponentInChildren<UILabel>();
                label.text = sortData.labelText;
                // The name is built from the type string twice.
                go.name = sortData.type + "Item_" + sortData.type;
            }

            UIGridBattleType.repositionNow = true;
        }

        this.StartCoroutine(PositionFixForLatestSelectedItem());
    }

    public GameObject CreateScrollItem(UIGrid parent)
    {
        return NGUITools.AddChild(parent.gameObject, GridItem);
    }

    // Recenter on Selected Sort Types
    private IEnumerator PositionFixForLatestSelectedItem()
    {
        // Waits one frame: items destroyed in OnEnable are still enumerated until the frame ends,
        // and the grids need a layout pass before recentring.
        yield return null;
        // A negative stored index skips recentring.
        if (PlayerPrefs.HasKey(searchKeySortType))
        {
            var registedIdx = PlayerPrefs.GetInt(searchKeySortType);
            if (registedIdx >= 0)
            {
                foreach (Transform t in UIGridSortType.transform)
                {
                    // Parses the object name after its first six characters; int.Parse throws if
                    // that part is not a number.
                    var goIdx = int.Parse(t.gameObject.name.Substring(6));
                    if (registedIdx == goIdx)
                    {
                        UIGridSortType.GetComponent<CustomUICenterOnChild>().Recenter(t);
                    }
                }
            }
        }
        if (PlayerPrefs.HasKey(searchKeyBattleType))
        {
            var registedIdx = PlayerPrefs.GetInt(searchKeyBattleType);
            if (registedIdx >= 0)
            {
                foreach (Transform t in UIGridBattleType.transform)
                {
                    var goIdx = int.Parse(t.gameObject.name.Substring(6));
                    if (registedIdx == goIdx)
                    {
                        UIGridBattleType.GetComponent<CustomUICenterOnChild>().Recenter(t);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Restores back input and the footer layer changed in OnEnable.
    /// </summary>
    void OnDisable()
    {
        LayerManager.EnableBackInput(Config.LAYER_DEFAULT);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Acts only if SortGroup has a state named animation_off_name. It plays that clip, pops
    /// history, waits for the clip's length, switches to that page with no effect, and pops history
    /// again when the switch completes.
    /// </summary>
    public void OnBackButtonClicked()
    {
        foreach (AnimationState state in SortGroup.animation)
        {
            if (state.name == animation_off_name)
            {
                SortGroup.animation.Play(animation_off_name);

                if (Singleton<CoroutineUtility>.Instance != null)
                {
                    var page = PageRoot.PopHistory();

                    if (!string.IsNullOrEmpty(page))
                    {
                        Singleton<CoroutineUtility>.Instance.WaitAndExecute(state.length, () =>
                        {
                            Singleton<PageSwitchManager>.Instance.SwitchPage(page, PageSwitchManager.Effect.None,
                                                                             PageSwitchManager.LoadType.Normal, null, () =>
                                {
                                    PageRoot.PopHistory();
                                }
                            );
                        });
                    }
                }

                break;
            }
        }
    }

    // 実行処理
    public void OnSearchButtonClicked()
    {
        // An empty event mask blocks all input while the overlay closes;
        // MateriaSalePageController.OnSaleButtonClicked ignores taps while the mask has this
        // value.
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
        }

        foreach (AnimationState state in SortGroup.animation)
        {
            if (state.name == animation_off_name)
            {
                SortGroup.animation.Play(animation_off_name);

                if (Singleton<CoroutineUtility>.Instance != null)
                {
                    var page = PageRoot.PopHistory();
                    if (!string.IsNullOrEmpty(page))
                    {
                        Singleton<CoroutineUtility>.Instance.WaitAndExecute(state.length, () =>
                        {
                            Singleton<PageSwitchManager>.Instance.SwitchPage(page, PageSwitchManager.Effect.None,
                                                                             PageSwitchManager.LoadType.Normal, null, () =>
                                {
                                    PageRoot.PopHistory();
                                }
                            );

                            // type comes from the battle grid and subType from the sort grid. Each
                            // is stored under its matching key, and the broadcast array is ordered
                            // [type, subType].
                            int type = getSelectedBattleType(true);
                            int subType = getSelectedBattleType(false);

                            PlayerPrefs.SetInt(searchKeySortType, subType);
                            PlayerPrefs.SetInt(searchKeyBattleType, type);
                            PlayerPrefs.Save();

                            int[] types = new int[]
                            {
                                type, subType
                            };


                            var sortIndicatorModel = Singleton<DataBase>.Instance.GetModel<MateriaSortIndicatorModel>();

                            if (sortIndicatorModel != null && sortIndicatorModel.materiaSortIndicator)
                            {
                                // The indicator flag picks the message name. DontRequireReceiver
                                // keeps the broadcast from raising an error when nothing handles
                                // it.
                                Page.transform.parent.BroadcastMessage("ExecuteSortMessage", types, SendMessageOptions.DontRequireReceiver);
                            }
                            else
                            {
                                Page.transform.parent.BroadcastMessage("ExecuteFriendSortMessage", types, SendMessageOptions.DontRequireReceiver);
                            }
                        }
                       );
                    }
                }

                break;
            }
        }
    }

    /// <summary>
    /// true reads the battle grid, false reads the sort grid. Example: a centred object whose name
    /// has "12" after the first six characters returns 12. A non-numeric tail logs a warning and
    /// returns 0.
    /// </summary>
    private int getSelectedBattleType(bool battleType)
    {
        int type;

        string typeString = "";

        if (battleType) typeString = UIGridBattleType.GetComponent<CustomUICenterOnChild>().centeredObject.gameObject.name.Substring(6);
        else typeString = UIGridSortType.GetComponent<CustomUICenterOnChild>().centeredObject.gameObject.name.Substring(6);

        bool b = int.TryParse(typeString, out type);
        if (!b)
        {
            Debug.LogWarning("getSelectedBattleType : " + type + " unvalid game object name");
            type = 0;
        }

        return type;
    }
}
