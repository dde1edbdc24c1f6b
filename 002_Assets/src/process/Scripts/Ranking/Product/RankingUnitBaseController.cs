/*
 * Fills one row of a ranking list from rankerData, which the owner assigns before calling Init,
 * and raises OnClicked with that same data when the row is clicked.
 */
using UnityEngine;
using UI;


public class RankingUnitBaseController : UIControllerBase
{

    public GameObject rankSpriteObj;
    public UISprite rankSprite;

    public GameObject rankLabelObj;
    public UILabel rankLabel;

    public UISprite userRankSprite;
    public UILabel nameLabel;
    public UILabel comboLabel;
    public UILabel scoreLabel;
    public UILabel loginTimeLabel;
    public UILabel userRankLabel;
    public UITexture unitTexture;

    public RankingListModel rankerData {
        get;
        set;
    }
    /// <summary>
    /// Raised with the current rankerData, which can still be null if Init reported it missing.
    /// </summary>
    public event System.Action<RankingListModel> OnClicked;

    void Awake()
    {
        // UIControllerBase wires the row's button to OnUnitClicked by method name.
        RegistUIButton(gameObject, "OnUnitClicked");
    }
    void OnUnitClicked()
    {
        if (OnClicked != null)
        {
            OnClicked(rankerData);
        }
    }

    public void Init()
    {
        if (rankerData != null)
        {
            // Ranks up to 5 use a sprite, so ranking 3 selects "img_rank03"; a row without
            // rankSpriteObj always falls back to the number label.
            if (rankSpriteObj != null && rankerData.ranking <= 5)
            {
                string spriteName = "img_rank0" + rankerData.ranking.ToString();
                rankSprite.spriteName = spriteName;
                rankSpriteObj.SetActive(true);
            }
            else
            {
                rankLabel.text = rankerData.ranking.ToString();
                rankLabelObj.SetActive(true);
            }
            // The label text is set on both paths, but its object is only activated on the else
            // path.
            rankLabel.text = rankerData.ranking.ToString();
            nameLabel.text = rankerData.userName;
            scoreLabel.text = rankerData.score.ToString();
            userRankSprite.spriteName = "icon_rank_" + rankerData.rank;
            comboLabel.text = rankerData.combo.ToString();
            DrawTexture();
        }
        else
        {
            Debug.LogWarning("Not found unitData.");
        }
    }

    private void DrawTexture()
    {
        if (unitTexture != null)
        {
            // The icon is looked up under "unit/icon" by the ranker's unitImg plus ".png".
            TextureModel unitTextureModel = TextureListModel.GetTextureModel("unit/icon", rankerData.unitImg + ".png", true);
            unitTexture.mainTexture = unitTextureModel.Texture;
            unitTexture.enabled = true;
        }
    }
}
