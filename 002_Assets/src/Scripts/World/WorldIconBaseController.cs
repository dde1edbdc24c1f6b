/*
 * Drives one world-map icon from a FieldSummaryModel. Assigning IconModel stores the summary,
 * records its quest count and field id, and shows the lock overlay and a grey tint when the field
 * is unavailable. Init, which runs on every enable, then renames the icon, updates the quest
 * bubble and loads the field texture. Init does nothing until a model has been assigned.
 */
using UnityEngine;

public class WorldIconBaseController : UIControllerBase {
    public UITexture WorldIcon;
    public GameObject WorldBubble;
    public GameObject WorldLock;
    public UILabel WorldLabelNum;
    public GameObject WorldIconButton;

    public int QuestNum;
    public int FieldId;

    FieldSummaryModel FieldSummary;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnEnable(){
        Init();
    }

    public void Init(){
        if(FieldSummary != null){
            WorldIcon.name = "world"+FieldId;
            // Passing availability through means a locked field never shows the bubble, even when
            // its count is positive.
            SetQuestNum(FieldSummary.questNum, FieldSummary.available);
            var model = TextureListModel.GetTextureModel("field", FieldSummary.img + ".png", true);
            // If the texture is not found, the previous texture is left in place.
            if(model != null){
                WorldIcon.mainTexture = model.Texture;
            }
        }
    }

    public void SetQuestNum(int num, bool available = true){
        WorldLabelNum.text = num.ToString();
        // Zero or a negative count hides the bubble, though the number label is still written.
        if(num > 0 && available){
            WorldBubble.SetActive(true);
        }else{
            WorldBubble.SetActive(false);
        }
    }

    public void SetPosition(int dispNum = 0){
        // Icons are spaced 200 units apart on x, so a dispNum of 3 places the icon at 600.
        WorldIcon.transform.localPosition = new Vector3(dispNum*200, 0, 0);
    }

    public FieldSummaryModel IconModel{
        get{ return FieldSummary;}
        set{
            QuestNum = value.questNum;
            FieldId = value.fieldId;
            if (value.available) {
                WorldLock.SetActive(false);
                WorldIcon.color = Color.white;
            } else {
                WorldLock.SetActive(true);
                WorldIcon.color = Color.gray;
            }
            FieldSummary = value;
        }
    }
}
