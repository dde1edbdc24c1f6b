/*
 * Drives the Normal, Hard and Hell difficulty tabs of the quest selection page. It moves a
 * highlight image under the chosen tab and asks QuestSelectionPageController to rebuild its quest
 * lists for that level. Awake finds the parent controller first, because setLevelEnabled needs it
 * to decide whether Hard and Hell are locked, and only unlocked tabs get click handlers. Every
 * selection path goes through setSelectedLevel, which ignores a request for the level already
 * shown.
 */
using UnityEngine;

public class QuestUIGridController : UIControllerBase
{
    public enum Sort
    {
        Normal = 0,
        Hard = 1,
        Hell = 2,
    }

    public GameObject questLvSelectImg;
    public GameObject normalButton;
    public GameObject hardButton;
    public GameObject hellButton;
    public GameObject SubQuestUIGrid;
    public GameObject lockIonHard;
    public GameObject lockIonHell;
    public UILabel hardLabel;
    public UILabel hellLabel;
        
    private Vector3 pos;
    public float speed;
    private QuestSelectionPageController parentController;
    public Sort st;
    private EquestDifficultyLevel selectedLevel;
    private QuestDataModel[] questDataModel;
    private bool hardEnabled;
    private bool hellEnabled;
    private float lvSelectPositionY = 180f;
    private float posNumX = 1f;

    /// <summary>
    /// Local positions the highlight image tweens to, one per tab. All share y 180; only x changes
    /// (48, 211, 378).
    /// </summary>
    private Vector3 normalImgPosi = new Vector3(48f,180f, 0f);
    private Vector3 headImgPosi = new Vector3(211f, 180f, 0f);
    private Vector3 hellImgPosi = new Vector3(378f, 180f, 0f);
        
    private void Awake()
    {
        // The parent is found by scene object name, so an object with that name must exist when
        // Awake runs, and every later call uses parentController.
        parentController = GameObject.Find("QuestSelectionPageController").GetComponent<QuestSelectionPageController>();
        // Starting at Normal means a first click on the Normal tab is ignored by setSelectedLevel.
        selectedLevel = EquestDifficultyLevel.Normal;
        if (normalButton != null)
        {
            RegistUIButton(normalButton, "OnNormalButtonClick", UIButtonMessage.Trigger.OnClick);
        }
        setLevelEnabled();
    }

    /// <summary>
    /// Moves the highlight with a fixed 0.1 s tween instead of speed, and leaves st and the quest
    /// lists untouched. The call is dropped when the level is already selected.
    /// </summary>
    public void setSort(EquestDifficultyLevel level)
    {
        if (!setSelectedLevel(level))
        {
            return;
        }
        switch (level)
        {
            case EquestDifficultyLevel.Normal:
                TweenPosition.Begin(questLvSelectImg, 0.1f, normalImgPosi);
                break;
            case EquestDifficultyLevel.Hard:
                TweenPosition.Begin(questLvSelectImg, 0.1f, headImgPosi);
                break;
            case EquestDifficultyLevel.Hell:
                TweenPosition.Begin(questLvSelectImg, 0.1f, hellImgPosi);
                break;
        }
    }

    /// <summary>
    /// 노말 이미지  클릭시 상단 내용물 바꾸고 하단의 리스트도 바꿀 이벤트 
    /// </summary>
    public void OnNormalButtonClick()
    {
        if (!setSelectedLevel(EquestDifficultyLevel.Normal))
        {
            return;
        }
        st = Sort.Normal;
        TweenPosition.Begin(questLvSelectImg, speed, normalImgPosi);
        // The lists are rebuilt only after the level actually changed, so a repeated click costs
        // no rebuild.
        updateQuestList(EquestDifficultyLevel.Normal);
    }

    /// <summary>
    /// 하드 이미지  클릭시 상단 내용물 바꾸고 하단의 리스트도 바꿀 이벤트 
    /// </summary>
    public void OnHardButtonClick()
    {
        if (!setSelectedLevel(EquestDifficultyLevel.Hard))
        {
            return;
        }
        st = Sort.Hard;
        TweenPosition.Begin(questLvSelectImg, speed, headImgPosi);
        updateQuestList(EquestDifficultyLevel.Hard);
    }

    /// <summary>
    /// 헬 이미지  클릭시 상단 내용물 바꾸고 하단의 리스트도 바꿀 이벤트 
    /// </summary>
    public void OnHellButtonClick()
    {
        if (!setSelectedLevel(EquestDifficultyLevel.Hell))
        {
            return;
        }
        st = Sort.Hell;
        TweenPosition.Begin(questLvSelectImg, speed, hellImgPosi);
        updateQuestList(EquestDifficultyLevel.Hell);
    }

    /// <summary>
    /// 난이도 사용 가능 여부를 확인하는 함수
    /// </summary>
    public void setLevelEnabled()
    {
        hardEnabled = parentController.checkQuestLevelEnabled(EquestDifficultyLevel.Hard);
        // A locked tab loses its BoxCollider, so it gets no clicks, and shows the lock icon with a
        // gray label. An unlocked tab gets its collider back, its handler registered and a white
        // label.
        if (!hardEnabled)
        {
            hardButton.GetComponent<BoxCollider>().enabled = false;
            hardLabel.color = Color.gray;
            lockIonHard.SetActive(true);
        }
        else
        {
            hardButton.GetComponent<BoxCollider>().enabled = true;
            if (hardButton != null)
            {
                RegistUIButton(hardButton, "OnHardButtonClick", UIButtonMessage.Trigger.OnClick);
            }
            lockIonHard.SetActive(false);
            hardLabel.color = Color.white;
        }
        hellEnabled = parentController.checkQuestLevelEnabled(EquestDifficultyLevel.Hell);
        if (!hellEnabled)
        {
            hellButton.GetComponent<BoxCollider>().enabled = false;
            hellLabel.color = Color.gray;
            lockIonHell.SetActive(true);
        }
        else
        {
            hellButton.GetComponent<BoxCollider>().enabled = true;
            if (hellButton != null)
            {
                RegistUIButton(hellButton, "OnHellButtonClick", UIButtonMessage.Trigger.OnClick);
            }
            lockIonHell.SetActive(false);
            hellLabel.color = Color.white;
        }
    }
        
    /// <summary>
    /// 난이도에 따른 리스트 update용
    /// </summary>
    private void updateQuestList(EquestDifficultyLevel level)
    {
        // The level is handed to the parent before CreateQuest, so the rebuild runs with the new
        // level; the sub-quest steps follow the main quest selection.
        parentController.setSelectedDifficultyLevel(level);
        parentController.CreateQuest();
        parentController.OnQuestSelected();
        parentController.CreateSubQuest();
        parentController.SetSubScrollDraggable();
    }

    /// <summary>
    /// Both tests and sets the level: it returns false and changes nothing when level equals the
    /// current one, otherwise it stores level and returns true. Example: with Hard selected, a Hard
    /// click returns false, and a Hell click stores Hell and returns true.
    /// </summary>
    private bool setSelectedLevel(EquestDifficultyLevel level)
    {
        Debug.Log("selectedLevel :" + selectedLevel);
        if (selectedLevel == level)
        {
            return false;
        }
        else
        {
            selectedLevel = level;
        }
        return true;
    }
}
