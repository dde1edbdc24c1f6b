/*
 * Shows the next unclaimed distance reward during a competition battle, plus the one after it, and
 * steps through them as the battle reports distance. Init drops tiers whose first item was already
 * obtained, draws the label and icons, and subscribes UpdateUI only when a tier remains. When a
 * tier's distance is reached, UpdateUI starts the get animation and moves to the next tier once
 * the animation has stopped. Past the last tier it unsubscribes and hides itself.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 次の賞典情報コントローラー
/// </summary>
public class EventQuestNextRewardInfoController : MonoBehaviour
{
    /// <summary>
    /// Holds the unclaimed tiers in model order; _crntIndex points at the tier being approached.
    /// </summary>
    List<CompetitionQuestTargetDistanceModel> uniqueDistanceModel = new List<CompetitionQuestTargetDistanceModel>();

    public BattleContext battleContext
    {
        get;
        set;
    }

    public CompetitionQuestTargetDistanceModel[] model
    {
        get;
        set;
    }

    public UILabel distanceLabel;
    public GameObject itemIconContainer;
    public GameObject itemIconBase;
    public Animation itemGetAnim;
    public GameObject nextItemContainer;
    
    int _crntIndex;
    /// <summary>
    /// True from the start of a get animation until the move to the next tier, so the animation
    /// starts once per tier.
    /// </summary>
    bool _itemGetAnimPlaying;

    Vector3 _baseItemPos;
    Vector3 _baseItemScale;


    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        if (model == null)
        {
            return;
        }

        // まだ取っていない報酬を格納
        foreach (CompetitionQuestTargetDistanceModel m in model)
        {
            if (m.distanceItem[0].wasObtained)
            {
                continue;
            }
            uniqueDistanceModel.Add(m);
        }
        SetLabels();
        SetTexture();
        SetNextTexture();

        // 次の賞典のコントローラを初期化
        if (uniqueDistanceModel.Count > 0)
        {
            battleContext.OnUpdateNextRewardInfo += this.UpdateUI;
            gameObject.SetActive(true);
        }

        // The icon container's starting position and scale are saved so they can be restored after
        // each get animation.
        _baseItemPos = itemIconContainer.transform.position;
        _baseItemScale = itemIconContainer.transform.localScale;
    }

    /// <summary>
    /// 更新
    /// </summary>
    public void UpdateUI(int distance)
    {
        // Example with tiers at 100 and 250: at 80 the label reads 20 m. At 100 the animation
        // starts and the label shows 150 m to the next tier. A later call, made once the animation
        // has stopped, advances _crntIndex to the 250 tier.
        if (uniqueDistanceModel[_crntIndex].distance <= distance)
        {
            
            if (!_itemGetAnimPlaying)
            {
                //獲得アニメ開始
                itemGetAnim.Play();
                _itemGetAnimPlaying = true;

                //獲得した賞典を非表示に
                GameObject item = itemIconContainer.transform.GetChild(0).gameObject;
                TweenAlpha.Begin(item, 1f, 0.0f);
            }
            //表示を変更
            if (_crntIndex < uniqueDistanceModel.Count - 1)
            {
                distanceLabel.text = "[ffd11b]" + (uniqueDistanceModel[_crntIndex+1].distance - distance).ToString() + "[-] m";
                // Advancing waits until the animation has stopped, so calls made while it plays
                // only refresh the distance label.
                if (!itemGetAnim.isPlaying)
                {
                    //Nextの報酬情報を次の位置へ
                    itemIconContainer.transform.position = _baseItemPos;
                    itemIconContainer.transform.localScale = _baseItemScale;
                    _crntIndex++;
                    SetTexture();
                    SetNextTexture();
                    _itemGetAnimPlaying = false;
                }
            }
        
            // 一番最後の賞典
            else{
                // On the last tier, reaching its distance unsubscribes and hides the panel in the
                // same call.
                battleContext.OnUpdateNextRewardInfo -= this.UpdateUI;
                gameObject.SetActive(false);
            }
        }
        else
        {
            distanceLabel.text = "[ffd11b]"  +  (uniqueDistanceModel[_crntIndex].distance - distance).ToString() + "[-] m";
        }
    }

    public void SetLabels()
    {
        if (uniqueDistanceModel.Count <= 0)
        {
            return;
        }
        distanceLabel.text = "[ffd11b]"  + uniqueDistanceModel[_crntIndex].distance.ToString() + "[-] m";
    }

    /// <summary>
    /// テクスチャを貼る
    /// </summary>
    public void SetTexture()
    {
        // Old icons are removed before a new one is added. Destroy takes effect at the end of the
        // frame, so the container briefly holds both.
        foreach(Transform o in itemIconContainer.transform)
        {
            Destroy(o.gameObject);
        }

        if (uniqueDistanceModel.Count <= 0)
        {
            return;
        }

        GameObject go = NGUITools.AddChild(itemIconContainer, itemIconBase);
        ItemIconController ctrlr = go.GetComponent<ItemIconController>();
        ctrlr.CategoryId = uniqueDistanceModel[_crntIndex].distanceItem[0].itemType;
        ctrlr.ObjectId = uniqueDistanceModel[_crntIndex].distanceItem[0].itemId;
        ctrlr.CardImg = uniqueDistanceModel[_crntIndex].distanceItem[0].unitImg;
        // The current icon's sprite and texture are raised by 10 depth so they draw above widgets
        // at lower depth.
        ctrlr.ItemSprite.depth += 10;
        ctrlr.ItemTexture.depth += 10;
        ctrlr.Init();
    }

    /// <summary>
    /// 次の賞典のテクスチャを貼る
    /// </summary>
    public void SetNextTexture()
    {
        foreach (Transform o in nextItemContainer.transform)
        {
            Destroy(o.gameObject);
        }

        if (uniqueDistanceModel.Count <= 0)
        {
            return;
        }

        // When the current tier is the last, no next icon is drawn; with 3 tiers and _crntIndex 2,
        // nextItemContainer stays empty.
        if (_crntIndex + 1 > uniqueDistanceModel.Count - 1)
        {
            return;
        }

        GameObject go = NGUITools.AddChild(nextItemContainer, itemIconBase);
        ItemIconController ctrlr = go.GetComponent<ItemIconController>();
        ctrlr.CategoryId = uniqueDistanceModel[_crntIndex+1].distanceItem[0].itemType;
        ctrlr.ObjectId = uniqueDistanceModel[_crntIndex+1].distanceItem[0].itemId;
        ctrlr.CardImg = uniqueDistanceModel[_crntIndex+1].distanceItem[0].unitImg;
        ctrlr.Init();
    }
}
