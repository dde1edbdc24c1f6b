/*
 * Shows the next friend ahead of the player during a battle: name, ranking, distance and unit
 * icon. It moves on to the following friend as the battle reports distance. Init keeps only
 * entries with strictly rising distance and subscribes UpdateUI when any remain. Once the last
 * friend is passed, UpdateUI unsubscribes and hides the panel.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 次のユーザー情報コントローラー
/// </summary>
public class EventQuestNextUserInfoController : UIControllerBase
{
    List<FriendDistanceModel> uniqueDistanceModel = new List<FriendDistanceModel>();
    
    public BattleContext battleContext
    {
        get;
        set;
    }

    public FriendDistanceModel[] model
    {
        get;
        set;
    }

    public UILabel nameLabel;
    public UILabel rankingLabel;
    public UILabel distanceLabel;
    public UITexture unitTexture;
    
    int _crntIndex;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        if (model == null)
        {
            return;
        }
        // Each entry must exceed the last kept distance, starting from 0. Distances 0, 50, 50, 40,
        // 80 keep only 50 and 80.
        int lowerDistance = 0;
        foreach (FriendDistanceModel distanceModel in model)
        {
            // 自分に距離を加算前なので、自分と同じ距離の距離要素だけ取り除く
            if (lowerDistance >= distanceModel.distance)
            {
                continue;
            }

            uniqueDistanceModel.Add(distanceModel);
            lowerDistance = distanceModel.distance;
        }
        SetLabels();
        SetTexture();

        // 次のユーザー情報のコントローラを初期化
        if (uniqueDistanceModel.Count > 0)
        {
            battleContext.OnUpdateNextFriendInfo += this.UpdateUI;
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    public void UpdateUI(int distance)
    {
        // Reaching the current friend's distance advances to the next friend and redraws the
        // labels and icon. Otherwise only the remaining gap is shown: a friend at 120 with
        // distance 95 shows 25 m.
        if (uniqueDistanceModel[_crntIndex].distance <= distance)
        {
            if (_crntIndex < uniqueDistanceModel.Count - 1)
            {
                // 表示を変更
                _crntIndex++;
                SetLabels();
                SetTexture();
            }

            // 一番最後のユーザー情報であればコントローラを破棄
            else
            {
                battleContext.OnUpdateNextFriendInfo -= this.UpdateUI;
                gameObject.SetActive(false);
            }
        }
        else
        {
            distanceLabel.text = Daldatra.Localization.getText("text_13_673") + (uniqueDistanceModel[_crntIndex].distance - distance).ToString() + " m";
        }
    }

    public void SetLabels()
    {
        if (uniqueDistanceModel.Count <= 0)
        {
            return;
        }
        nameLabel.text = uniqueDistanceModel[_crntIndex].userName;
        rankingLabel.text = "NEXT " + uniqueDistanceModel[_crntIndex].ranking.ToString() + Daldatra.Localization.getText("text_13_674");
        distanceLabel.text = Daldatra.Localization.getText("text_13_675") + uniqueDistanceModel[_crntIndex].distance.ToString() + " m";
    }

    public void SetTexture()
    {
        if (uniqueDistanceModel.Count <= 0)
        {
            return;
        }

        // If no texture is found for the unit image, the previous texture stays.
        var unitTexture = TextureListModel.GetTextureModel("unit/icon", uniqueDistanceModel[_crntIndex].unitImg + ".png");
        
        if (unitTexture != null)
        {
            this.unitTexture.mainTexture = unitTexture.Texture;
        }
    }
}
