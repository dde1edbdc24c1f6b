/*
 * Fills one PvP reward row from RewardList. It shows a rank or a rank range, and up to three
 * reward icons with counts, built from ItemIconBase under Item1 to Item3. RankText collects every
 * shown reward as a "name x quantity" line.
 */
using UnityEngine;

public class PvpRewardListBaseController : PvpRewardBaseController {
    public PvpRewardDataModel RewardList = null;

    void Awake()
    {
    }
    /// <summary>
    /// Runs on each enable, before the Update that calls Init.
    /// </summary>
    void OnEnable()
    {
        SetAtlasTexture(false);
    }
    /**
     * 表示用にモデルを使って初期化する（モデルを再設定した場合はInitを呼ばないと反映されない）
     */
    public override void Init()
    {
        _init = true;
        if (RewardList != null)
        {
            // For example, ranks 11 to 20 show "11", "~" and "20". A single rank 3 blanks the
            // start and end labels and shows "3" in the dash label.
            if (RewardList.rankStart != RewardList.rankEnd)
            {
                RankDash.text = "~";
                RankStart.text = RewardList.rankStart + string.Empty;
                RankEnd.text = RewardList.rankEnd + string.Empty;
            }
            else
            {
                RankStart.text = string.Empty;
                RankEnd.text = string.Empty;
                RankDash.text = RewardList.rankStart + string.Empty;
            }
            // Counts are blanked first so that slots without a reward show nothing.
            ItemCount1.text = string.Empty;
            ItemCount2.text = string.Empty;
            ItemCount3.text = string.Empty;
            // Only indexes 0 to 2 have a case, so rewards past the third are skipped. An empty
            // list leaves all counts blank and RankText unchanged.
            for (int i=0; i<RewardList.rewardList.Length; i++)
            {
                
                switch (i)
                {
                    case 0:
                        GameObject item1 = NGUITools.AddChild(this.Item1, this.ItemIconBase);
                        ItemIconController sc1 = item1.GetComponent<ItemIconController>();
                        sc1.CategoryId = RewardList.rewardList[i].dataType;
                        sc1.ObjectId = RewardList.rewardList[i].dataId;
                        sc1.CardImg = RewardList.rewardList[i].name;
                        // The icon texture and sprite are sized 80 wide by 78 high before the
                        // icon's Init runs.
                        sc1.ItemTexture.height = 78;
                        sc1.ItemTexture.width = 80;
                        sc1.ItemSprite.height = 78;
                        sc1.ItemSprite.width = 80;
                        sc1.Init();
                        ItemCount1.text = "x" + RewardList.rewardList[i].quantity;
                        // The first reward replaces RankText and later ones append on new lines,
                        // giving "A x 5" then "B x 100" for two rewards.
                        RankText.text = RewardList.rewardList[i].name + " x " + RewardList.rewardList[i].quantity;
                        break;
                    case 1:
                        GameObject item2 = NGUITools.AddChild(this.Item2, this.ItemIconBase);
                        ItemIconController sc2 = item2.GetComponent<ItemIconController>();
                        sc2.CategoryId = RewardList.rewardList[i].dataType;
                        sc2.ObjectId = RewardList.rewardList[i].dataId;
                        sc2.CardImg = RewardList.rewardList[i].name;
                        sc2.ItemTexture.height = 78;
                        sc2.ItemTexture.width = 80;
                        sc2.ItemSprite.height = 78;
                        sc2.ItemSprite.width = 80;
                        sc2.Init();
                        ItemCount2.text = "x" + RewardList.rewardList[i].quantity;
                        RankText.text += System.Environment.NewLine + RewardList.rewardList[i].name + " x " + RewardList.rewardList[i].quantity;
                        break;
                    case 2:
                        GameObject item3 = NGUITools.AddChild(this.Item3, this.ItemIconBase);
                        ItemIconController sc3 = item3.GetComponent<ItemIconController>();
                        sc3.CategoryId = RewardList.rewardList[i].dataType;
                        sc3.ObjectId = RewardList.rewardList[i].dataId;
                        sc3.CardImg = RewardList.rewardList[i].name;
                        sc3.ItemTexture.height = 78;
                        sc3.ItemTexture.width = 80;
                        sc3.ItemSprite.height = 78;
                        sc3.ItemSprite.width = 80;
                        sc3.Init();
                        ItemCount3.text = "x" + RewardList.rewardList[i].quantity;
                        RankText.text += System.Environment.NewLine + RewardList.rewardList[i].name + " x " + RewardList.rewardList[i].quantity;
                        break;
                }

            }
        }
    }
}
