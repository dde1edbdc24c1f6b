/*
 * Shows story entries one chapter at a time, with left and right buttons to move between chapters.
 * OnEnable loads the chapter list and sets the upper bound before Start restores the last chapter
 * from a static index and builds the first page. Each page change clamps the index, updates the
 * title and button states, then rebuilds the grid after a short delay. A generation counter makes
 * sure only the latest rebuild runs. Clicking an unlocked entry fetches its dialogue lines, and a
 * non-empty result opens the conversation page.
 */
using UnityEngine;
using Daldatra;

public class MenuStoryPageController : UIControllerBase {

	public GameObject Left;
    public GameObject Right;
    public Color DisableColor; 

    public UILabel Title;
    public GameObject StoryGrid;
    public GameObject StoryBase;
    public UIScrollBar scrollBar;

    /// <summary>
    /// Current chapter, kept within min..max. max is replaced in OnEnable.
    /// </summary>
    public int index;
    public int min = 0;
    public int max = 10;
    private ChapterListModel StoryList;
    /// <summary>
    /// Counts GenStory calls so that delayed rebuilds started by earlier calls can recognise that
    /// they are stale.
    /// </summary>
    private int genCount;
    /// <summary>
    /// Static, so the chosen chapter survives this page being rebuilt and is restored in Start.
    /// </summary>
    public static int StaticIndex;
    /// <summary>
    /// Set true just before leaving for the conversation or intro page, and false when a fetched
    /// dialogue list is empty.
    /// </summary>
    public static bool IsShowingMenuStorySerif = false;

	void Awake()
    {
        if (Left != null)
        {
            RegistUIButton(Left, "GoPrevious", UIButtonMessage.Trigger.OnClick);
        }
        if (Right != null)
        {
            RegistUIButton(Right, "GoNext", UIButtonMessage.Trigger.OnClick);
        }
    }

    void Start()
    {
        index = StaticIndex;
        // Chapter 0 gets the intro title, and every other chapter gets its number formatted into
        // the title text.
        Title.text = (index == 0) ? Localization.getText("text_story_intro") : string.Format(Localization.getText("text_1553"), index);
        CheckOnOff();
        GenStory();
    }

    void OnEnable()
    {
        SetAtlasTexture(false);
        SetLabelText(false);
        StoryList = DataBase.Instance.GetModel<ChapterListModel>();
        // Highest valid chapter index, for example 5 chapters give max 4.
        max = StoryList.chapterHierarchyList.Length - 1;

        // Coming back from the conversation page restores the home background music, if that clip
        // is found.
        string backPage = PageRoot.PopHistory(false);
        if (backPage == "conversation_page") {
            AudioClip bgm = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "bgm_home");
            if (bgm != null) {
                SoundManager.Instance.PlayBGM(bgm, true);
            }
        }
    }

    public void GoNext()
    {
        // Clamping keeps the index at max if this runs at the last chapter, for example max 4
        // stays 4.
        index = Mathf.Clamp(index + 1, min, max);
        StaticIndex = index;
        Title.text = string.Format(Localization.getText("text_story_count"), index);
        CheckOnOff();
        GenStory();
    }

    public void GoPrevious()
    {
        index = Mathf.Clamp(index - 1, min, max);
        StaticIndex = index;
        Title.text = (index == 0) ? Localization.getText("text_story_intro") : string.Format(Localization.getText("text_1553"), index);
        CheckOnOff();
        GenStory();
    }

    public void CheckOnOff()
    {
        // A bound button is tinted with DisableColor and its collider is turned off, so it can't
        // be clicked.
        if (index >= max)
        {
           Right.GetComponent<UISprite>().color = DisableColor;
           Right.collider.enabled = false;
        }
        else
        {
            Right.GetComponent<UISprite>().color = Color.white;
            Right.collider.enabled = true;
        }
        if (index <= min)
        {
            Left.GetComponent<UISprite>().color = DisableColor;
            Left.collider.enabled = false;
        }
        else
        {
            Left.GetComponent<UISprite>().color = Color.white;
            Left.collider.enabled = true;
        }
    }

    public void GenStory()
    {
        // Clears the previous entries but keeps the hidden StoryBase template, which is cloned for
        // each new entry.
        foreach (Transform t in StoryGrid.transform)
        {
            if (t.gameObject != StoryBase)
            {
                Destroy(t.gameObject);
            }
        }
        StoryBase.SetActive(false);
        // With two clicks inside 0.2 seconds, the first callback holds gen 1 but sees genCount 2
        // and returns, so only the second one fills the grid.
        int gen = ++genCount;
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.2f, () =>
        {
            if (gen != genCount)
            {
                return;
            }
            if (index == 0)
            {
                // Chapter 0 starts with an extra intro entry before its stories.
                GameObject obj = NGUITools.AddChild(StoryGrid, StoryBase);
                obj.SetActive(true);
                UILabel label = obj.GetComponentInChildren<UILabel>();
                label.text = string.Format(Localization.getText("text_story_introduction"));
                obj.name = "00000";
                RegistUIButton(obj, "OnPlayIntro", UIButtonMessage.Trigger.OnClick);
            }
            // Skips building story entries if index is past the end of the chapter list.
            if (StoryList.chapterHierarchyList.Length >= index + 1)
            {
                for (var i = 0; i < StoryList.chapterHierarchyList[index].stories.Length; i++)
                {
                    GameObject obj = NGUITools.AddChild(StoryGrid, StoryBase);
                    obj.SetActive(true);
                    UILabel label = obj.GetComponentInChildren<UILabel>();
                    label.text = string.Format(Localization.getText("text_story_hierarchy"), StoryList.chapterHierarchyList[index].stories[i].subtitle, StoryList.chapterHierarchyList[index].stories[i].questName);
                    // The quest id is stored in the object name, and OnQuestButtonClicked reads it
                    // back from there.
                    obj.name = StoryList.chapterHierarchyList[index].stories[i].questId.ToString();
                    // Entries with any status other than 3 are greyed out, lose their press
                    // effects and get no click handler.
                    if (StoryList.chapterHierarchyList[index].stories[i].questStatus != 3)
                    {
                        obj.GetComponentInChildren<UISprite>().color = Color.gray;
                        obj.GetComponentInChildren<UILabel>().color = Color.gray;
                        obj.GetComponentInChildren<UIButtonScaleCurve>().enabled = false;
                        obj.GetComponentInChildren<UIButtonColorCurve>().enabled = false;
                    }
                    else
                    {
                        RegistUIButton(obj, "OnQuestButtonClicked", UIButtonMessage.Trigger.OnClick);
                    }
                }
            }

            // GenUIのリポジション（自動取得）は一番下に移動されてしまうので手動で実行
            StoryGrid.GetComponent<UIGrid>().repositionNow = true;

            if (scrollBar != null)
            {
                // Moves the scroll bar back to its starting position for the new page.
                scrollBar.value = 0;
            }
        });
    }

    public void OnQuestButtonClicked(GameObject Sender)
    {
        string questId = Sender.name;
        string req = "/quest/getQuestSerif?quest_id=" + questId;
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<SerifListRes>(req, OnReceiveSerifList);
        APIManager.Instance.StartConnection(api);
    }

    private void OnReceiveSerifList(SerifListRes res)
    {
        // The model is replaced before the length check, so an empty result still overwrites it.
        DataBase.Instance.SetModel<SerifListModel>(res.serifList);
        if (res.serifList.serifList.Length > 0)
        {
            IsShowingMenuStorySerif = true;
            PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new ConversationPagePretask());
            // Deactivates this page after starting the switch to the conversation page.
            PageLoader.Instance.SetPageActive("menu_story_page", false);

        }
        else
        {
            IsShowingMenuStorySerif = false;
        }
    }

    public void OnPlayIntro(GameObject Sender)
    {
        IsShowingMenuStorySerif = true;
        PageSwitchManager.Instance.SwitchPage("tutorial_opening_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new TutorialOpeningPagePretask());
        PageLoader.Instance.SetPageActive("menu_story_page", false);
    }
}
