/*
 * Shows the player's rank-up on the quest result screen. Start fills each before/after label pair
 * from the BattleEffectModel in DataBase and turns on the rank-up animation for the current
 * language. Clicks stay blocked until EnableClick runs one second later. IsSkip keeps this step
 * only when the level went up, quick skip is off and the battle is neither Pvp nor Tower. OnClick
 * and the optional quick-skip button both end in GoNext, and the quick-skip path also sets the
 * flag that IsSkip reads.
 */
using UnityEngine;

/// <summary>
/// クエスト完了リザルト画面でのランクアップ演出を制御する.
/// </summary>
public class QuestResultRankUpController : QuestResultStepController
{
    /// <summary>
    /// 現在ランク数値テキスト.
    /// </summary>
    public UILabel rankLabel;
    /// <summary>
    /// 新ランク数値テキスト.
    /// </summary>
    public UILabel rankNewLabel;
    /// <summary>
    /// 現在最大スタミナ数値テキスト.
    /// </summary>
    public UILabel staminaMaxLabel;
    /// <summary>
    /// 新最大スタミナ数値テキスト.
    /// </summary>
    public UILabel staminaMaxNewLabel;
    /// <summary>
    /// 現在カードセットコスト数値テキスト.
    /// </summary>
    public UILabel partyCostLabel;
    /// <summary>
    /// 新カードセットコスト数値テキスト.
    /// </summary>
    public UILabel partyCostNewLabel;
    /// <summary>
    /// 現在最大フレンド数数値テキスト.
    /// </summary>
    public UILabel friendMaxLabel;
    /// <summary>
    /// 新最大フレンド数数値テキスト.
    /// </summary>
    public UILabel friendMaxNewLabel;
    /// <summary>
    /// 現在AP数値テキスト.
    /// </summary>
    public UILabel apLabel;
    /// <summary>
    /// 新AP数値テキスト.
    /// </summary>
    public UILabel apNewLabel;
    /// <summary>
    /// 現在スタミナ数値テキスト.
    /// </summary>
    public UILabel staminaLabel;
    /// <summary>
    /// 新スタミナ数値テキスト.
    /// </summary>
    public UILabel staminaNewLabel;
    /// <summary>
    /// 上昇数値表示時のテキスト色.
    /// </summary>
    public Color upValueColor;
    /// <summary>
    /// Optional button. Awake wires it to OnQuickSkipClicked only when it is assigned in the scene.
    /// </summary>
    public GameObject QuickSkip;
    /// <summary>
    /// Three language variants of the rank-up animation. Start activates exactly one of them.
    /// </summary>
    public GameObject rankupAnimEn;
    public GameObject rankupAnimDe;
    public GameObject rankupAnimFr;

    void Awake()
    {
        if (QuickSkip != null)
        {
            RegistUIButton(QuickSkip, "OnQuickSkipClicked", UIButtonMessage.Trigger.OnClick);
        }
    }
    /// <summary>
    /// Stops any playing sound effect and raises the quick-skip flag on the result page before
    /// leaving. Because IsSkip checks that flag first, this step is skipped whenever the flag is
    /// still set.
    /// </summary>
    public void OnQuickSkipClicked()
    {
        Singleton<SoundManager>.Instance.StopSE();

        // DontRequireReceiver means no error is raised if resultPageController has no
        // SetQuickSkipState handler.
        resultPageController.SendMessage("SetQuickSkipState", true, SendMessageOptions.DontRequireReceiver);
        GoNext();
    }

    void Start()
    {
        // ランク演出データセット
        BattleEffectModel result = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
        // B is the player's state before the battle and A is the state after it. Every label pair
        // below shows B on the left and A on the right.
        PlayerEffectModel effectDataB = result.playerBefore;
        PlayerEffectModel effectDataA = result.playerAfter;

        rankLabel.text         = "" + effectDataB.level;
        rankNewLabel.text      = "" + effectDataA.level;
        // A new value gets upValueColor only when it is strictly greater than the old one. For
        // example, level 9 to 10 is coloured, while 10 to 10 stays white. The same rule repeats
        // for each pair below.
        rankNewLabel.color     = effectDataB.level < effectDataA.level ? upValueColor : Color.white;

        staminaMaxLabel.text   = "" + effectDataB.staminaMax;
        staminaMaxNewLabel.text  = "" + effectDataA.staminaMax;
        staminaMaxNewLabel.color = effectDataB.staminaMax < effectDataA.staminaMax ? upValueColor : Color.white;

        partyCostLabel.text         = "" + effectDataB.deckCost;
        partyCostNewLabel.text      = "" + effectDataA.deckCost;
        partyCostNewLabel.color     = effectDataB.deckCost < effectDataA.deckCost ? upValueColor : Color.white;

        friendMaxLabel.text         = "" + effectDataB.maxFriend;
        friendMaxNewLabel.text      = "" + effectDataA.maxFriend;
        friendMaxNewLabel.color     = effectDataB.maxFriend < effectDataA.maxFriend ? upValueColor : Color.white;

        apLabel.text         = "" + effectDataB.ap;
        apNewLabel.text      = "" + effectDataA.ap;
        apNewLabel.color     = effectDataB.ap < effectDataA.ap ? upValueColor : Color.white;

        staminaLabel.text    = "" + effectDataB.stamina;
        staminaNewLabel.text = "" + effectDataA.staminaMax; // スタミナは最大値で表示
        staminaNewLabel.color = effectDataB.staminaMax < effectDataA.staminaMax ? upValueColor : Color.white; // スタミナ上昇表示は最大値ベース

        // すぐ遷移するとEnableClickが呼ばれないので、遅らせて呼ぶ
        Invoke("EnableClick", 1.0f);

        // Only "de" and "fr" get their own animation. Any other code, including unknown ones,
        // falls back to the English object.
        switch(Daldatra.Localization.getLanguageCode())
        {
            case "en":
                rankupAnimEn.SetActive(true);
                break;
            case "de":
                rankupAnimDe.SetActive(true);
                break;
            case "fr":
                rankupAnimFr.SetActive(true);
                break;
            default:
                rankupAnimEn.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// このリザルトをスキップするか.
    /// </summary>
    /// <returns>スキップする場合はtrue.</returns>
    public override bool IsSkip()
    {
        // クイックスキップフラグがあったらスキップ.
        if (this.resultPageController.GetQuickSkipState())
        {
            // The quick-skip flag wins over every other condition.
            return true;
        }

        // マルチPVP、もしくは塔攻略戦は表示しない
        BattleSelectedModel battleData = BattleSelectedModel.Get();
        // Pvp and Tower battles never show this step, whatever the level change.
        if (battleData.battleType == BattleType.Pvp ||
            battleData.battleType == BattleType.Tower )
        {
            return true;
        }

        BattleEffectModel result = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();

        // プレイヤー効果演出のデータ
        PlayerEffectModel playerDataB = result.playerBefore;
        PlayerEffectModel playerDataA = result.playerAfter;

        // This is the only path that returns false. The step is shown only after a strict level
        // increase, for example 24 to 25.
        if( playerDataA.level > playerDataB.level )
        {
            return false;
        }

        // ランクアップしていないならこの演出を表示しない.
        return true;
    }

    public override void OnClick()
    {
        // ランクアップ演出のみ
        BattleEffectModel result = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();

        // ランク演出データセット
        PlayerEffectModel effectDataB = result.playerBefore;
        PlayerEffectModel effectDataA = result.playerAfter;
        // Analytics events fire only when the level actually rose and landed exactly on 50 or 100.
        // A level that jumps past 50 without equalling it logs nothing.
        if (effectDataA.level > effectDataB.level)
        {
            if (effectDataA.level == 50)
            {
                FlurryManager.Instance.LogEvent("Reach level 50");
            }
            else if (effectDataA.level == 100)
            {
                FlurryManager.Instance.LogEvent("Reach level 100");
            }
        }
        // 演出中は触れないようにする
        resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

        // 次へ進む
        GoNext();
    }

    /// <summary>
    /// Restores input to the 2D popup and default layers after Start's one-second delay or after
    /// the block set in OnClick. Until it runs, the mask set by OnClick keeps the camera from
    /// delivering any clicks.
    /// </summary>
    public void EnableClick()
    {
        // クリック可能にする
        resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT);
    }

}
