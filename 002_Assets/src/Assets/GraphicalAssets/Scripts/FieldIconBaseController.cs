/*
 * Drives one field icon, fed either a FieldSummaryModel or a SummonFieldSummaryModel. Assigning
 * IconModel or SummonIconModel copies the model's values into the public fields and sets the lock
 * state immediately. Init runs on the first Update after enabling; it fills the quest-count
 * bubble, loads the icon texture and registers a slot with any UIRotationPanelContent. A field
 * model wins over a summon model when both are set, and disabling resets the init flag so the icon
 * redraws when enabled again.
 */
using UnityEngine;

/// <summary>
/// フィールドアイコンのコントローラー
/// </summary>
public class FieldIconBaseController : UIControllerBase
{
    public UITexture Icon;
    public GameObject Bubble;
    public GameObject Lock;
    public UILabel LabelNum;
    public int QuestNum;
    public int FieldId;
    public bool IsEvent;
    public bool isCompetition;
    public bool isPvp;
    public string Info;

    /// <summary>
    /// 初期化判定
    /// </summary>
    private bool _init = false;

    /// <summary>
    /// FieldSummaryModelオブジェクト
    /// </summary>
    private FieldSummaryModel _model;

    /// <summary>
    /// SummonFieldSummaryModelオブジェクト
    /// </summary>
    private SummonFieldSummaryModel _summon_model;

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {
        // 最初のUpdateで初期化
        if (!_init)
        {
            // Deferring Init to Update picks up models assigned after the object is enabled but
            // before its next frame.
            Init();
        }
    }

    /// <summary>
    /// OnEnable
    /// </summary>
    void OnEnable()
    {
    
    }

    /// <summary>
    /// OnDisable
    /// </summary>
    void OnDisable()
    {
        // Resetting the flag makes the icon redraw on its first Update after re-enabling.
        _init = false;
    }

    public void Init()
    {        
        //フィールドモデルがある場合
        if (_model != null)
        {
            //クエスト数のセット
            setNum(_model.questNum, _model.available);

            //画像をセット
            if (!string.IsNullOrEmpty(_model.img))
            {
                // Field textures come from the field list and summon textures from summon/field. A
                // missing texture leaves the current one in place.
                var texture = TextureListModel.GetTextureModel("field", _model.img + ".png");
                
                if (texture != null)
                {
                    Icon.mainTexture = texture.Texture;
                }
            }

            UIRotationPanelContent uiRot = gameObject.GetComponent<UIRotationPanelContent>();
            if (uiRot != null)
            {
                // The rotation slot is fieldId minus one, so field 3 takes slot 2.
                uiRot.Init(_model.fieldId - 1);
            }
        }
            //召喚モデルがある場合
        else if (_summon_model != null)
        {
            //クエスト数のセット
            setNum(_summon_model.questNum, _summon_model.available);

            //画像をセット
            if (!string.IsNullOrEmpty(_summon_model.img))
            {
                var texture = TextureListModel.GetTextureModel("summon/field", _summon_model.img + ".png");

                if (texture != null)
                {
                    Icon.mainTexture = texture.Texture;
                }
            }
            
            UIRotationPanelContent uiRot = gameObject.GetComponent<UIRotationPanelContent>();
            if (uiRot != null)
            {
                uiRot.Init(_summon_model.fieldId - 1);
            }
        }

        //初期化終了
        _init = true;
    }

    /// <summary>
    /// フキダシにクエスト数をセット
    /// </summary>
    private void setNum(int num, bool available = true)
    {
        //数のセット
        LabelNum.text = num.ToString();

        //0より大きく、開放済みならフキダシ表示
        if (num > 0 && available)
        {
            // A locked field with 3 quests still sets the label to 3 but hides the bubble. Zero
            // quests hide it too.
            Bubble.SetActive(true);
        }
        else
        {
            Bubble.SetActive(false);
        }
    }

    /// <summary>
    /// 左側のアイテムをセット
    /// </summary>
    public void SetPreviousItem(GameObject item)
    {
        UIRotationPanelContent uiRot = gameObject.GetComponent<UIRotationPanelContent>();
        if (uiRot != null)
        {
            // Without a UIRotationPanelContent, the neighbour link is not stored.
            uiRot.PreviousItem = item;
        }
    }

    /// <summary>
    /// 右側のアイテムをセット
    /// </summary>
    public void SetNextItem(GameObject item)
    {
        UIRotationPanelContent uiRot = gameObject.GetComponent<UIRotationPanelContent>();
        if (uiRot != null)
        {
            uiRot.NextItem = item;
        }
    }

    /// <summary>
    /// フィールドモデルアクセサ
    /// </summary>
    public FieldSummaryModel IconModel
    {
        get
        {
            return _model;
        }
        set
        {
			//モデルの各値をセット
            QuestNum = value.questNum;
            FieldId = value.fieldId;
            IsEvent = value.isEvent;
            isCompetition = value.isCompetition;
            isPvp = value.isPvp;
            Info = value.info;

            //開放状態をセット
            UIRotationPanelContent uiRot = gameObject.GetComponent<UIRotationPanelContent>();
            // Lock state is applied only when a UIRotationPanelContent is present. Open fields get
            // full colour and can rotate; locked fields are dimmed to half brightness and show the
            // lock.
            if (uiRot != null)
            {
                //開放済み
                if (value.available)
                {
                    Lock.SetActive(false);
                    Icon.color = new Color(1,1,1,1);
                    uiRot.active = true;
                }
                    //開放されていない
                else
                {
                    Lock.SetActive(true);
                    Icon.color = new Color(0.5f,0.5f,0.5f,1);
                    uiRot.active = false;
                }
            }

            // The model is stored after the display state is set, and Init reads it on the next
            // frame.
            _model = value;
        }
    }

    /// <summary>
    /// 召喚モデルアクセサ
    /// </summary>
    public SummonFieldSummaryModel SummonIconModel
    {
        get
        {
            return _summon_model;
        }
        set
        {
			//モデルの各値をセット
            QuestNum = value.questNum;
            FieldId = value.fieldId;
            IsEvent = value.isEvent;
            isCompetition = value.isCompetition;
            isPvp = value.isPvp;
            Info = value.info;

			//開放状態をセット
            UIRotationPanelContent uiRot = gameObject.GetComponent<UIRotationPanelContent>();
            // Lock handling matches IconModel. Setting this does not clear _model, which Init
            // checks first.
            if (uiRot != null)
            {
				//開放済み
                if (value.available)
                {
                    Lock.SetActive(false);
                    Icon.color = new Color(1, 1, 1, 1);
                    uiRot.active = true;
                }
					//開放されていない
                else
                {
                    Lock.SetActive(true);
                    Icon.color = new Color(0.5f,0.5f,0.5f,1);
                    uiRot.active = false;
                }
            }

            _summon_model = value;
        }
    }

}
