/*
 * Shows a unit's level, cost, attack, defense, HP, attribute and one selectable name line on NGUI
 * labels, read from an assigned PartyUnitModel. Init fills the labels once, on the first Update
 * after _init is false, and can be called again to redraw. Partner units can have their stats
 * rescaled to a leader's level by CorrectUnitStatus, which writes the results back into the model.
 * UpdateCorrectStatus and UpdateOriginStatus then switch the display between those values in red
 * and the model's origin values in yellow, flipping model.isCorrected so the next Init knows which
 * state to draw.
 */
using UnityEngine;
using System;

public class UnitStatusBaseController  : MonoBehaviour {
    /* Inspector Setting */
    public UILabel ATKNum;
    public UILabel DEFNum;
    public UILabel HPNum;
    public UILabel LvNum;
    public UILabel CostNum;
    public UILabel UnitAtrribute;
    public UILabel Name ;
    public PartyUnitModel model;

    /// <summary>
    /// Public so other code can set it back to false, which makes the next Update call Init again.
    /// </summary>
    public bool _init = false;

    /// <summary>
    /// Order matters: SetNameType and RefreshNameType wrap the index over all five names, and
    /// SetName has no case for UseSkill, so that value leaves the label unchanged.
    /// </summary>
    public enum ShowNameType {
        Name,
        LimitBreakLevel,
        TeamName,
        JobName,
        UseSkill,
    }

    public ShowNameType showType = ShowNameType.Name;
    /// <summary>
    /// Indexed by model.attribute minus one, so attribute 1 maps to the first entry and 5 to the
    /// last.
    /// </summary>
    string[] attributeString = new string[] { Daldatra.Localization.getText("text_title_fire"),
                                              Daldatra.Localization.getText("text_1730"),
                                              Daldatra.Localization.getText("text_1731"),
                                              Daldatra.Localization.getText("text_1732"),
                                              Daldatra.Localization.getText("text_1733") };
	
	// Update is called once per frame
	void Update () 
    {
        // Lazy setup, so a model assigned after the component is created is still drawn on the
        // next frame.
        if (!_init)
            Init();
	}

    public void Init() {
        // The flag is set before drawing, so a later exception in Init does not make every frame
        // retry.
        _init = true;

        // Blanks every value label first, so with a null model the panel shows nothing rather than
        // the previous unit's stats.
        Clear();
        if (model != null)
        {
            ATKNum.text = model.attack + "";
            DEFNum.text = model.defense + "";
            HPNum.text = model.hp + "";
            LvNum.text = model.unitLevel + "";
            CostNum.text = model.deckCost + "";            

            // The same numbers are written again, but painted red and flagged as corrected,
            // keeping a redraw consistent with an earlier CorrectUnitStatus.
            if (model.isPartnerUnit == 1 && model.isCorrected)
            {
                UpdateCorrectStatus();
            }

            //attribute
            if (model.attribute > 0)
            {
                UnitAtrribute.text = attributeString[model.attribute - 1];
            }
            else
            {
                UnitAtrribute.text = string.Empty;
            }

            //if harvest,change attack to refill
            var atrribute = transform.Find("Status/Label_ATK");
            // Both branches set the text so a reused panel is switched back after showing a
            // battleType 4 unit.
            if (atrribute != null)
            {
                if (model.battleType == 4)
                {
                    atrribute.gameObject.GetComponent<UILabel>().text = Daldatra.Localization.getText("text_refill_level");
                }
                else
                {
                    atrribute.gameObject.GetComponent<UILabel>().text = Daldatra.Localization.getText("text_attack_level");
                }
            }

            SetName();
        }
    }

    public void SetName()
    {
        // A missing model or jobName clears the name line for every display type, not only
        // JobName.
        if (model == null || model.jobName == null)
        {
            if (Name != null) {
                Name.text = string.Empty;
            }
            return;
        }
        if (Name == null) {
            return;
        }
        switch (showType)
        {
            case ShowNameType.Name:
                Name.text = string.Format("[8CCE15]{0}[-]", model.shortName);
                break;
            case ShowNameType.LimitBreakLevel:
                // A non-empty jobName is required before the limit break level is shown; otherwise
                // the line is blank.
                Name.text = model.jobName.Length > 0 ? string.Format(Daldatra.Localization.getText("text_13_685"), model.limitBreakLevel) : string.Empty;
                break;
            case ShowNameType.TeamName:
                Name.text = string.Format("[FFFFFF]{0}[-]", model.teamName);
                break;
            case ShowNameType.JobName:
                Name.text = string.Format("[FFFFFF]{0}[-]", model.jobName);
                break;
        }
    }

    public void SetNameType(ShowNameType showType_)
    {
        // Wraps the index into 0..4, so a value of 5 becomes Name and -1 becomes UseSkill.
        showType = (ShowNameType)NGUIMath.RepeatIndex((int)showType_, Enum.GetNames(typeof(ShowNameType)).Length);
        SetName();
    }

    public void RefreshNameType() {
        // Advances one step per call: Name, LimitBreakLevel, TeamName, JobName, UseSkill, then
        // back to Name.
        showType = (ShowNameType)NGUIMath.RepeatIndex(((int)showType + 1), Enum.GetNames(typeof(ShowNameType)).Length);
        SetName();
    }

    public void UpdateCorrectStatus() {
        LvNum.text = model.unitLevel.ToString();
        ATKNum.text = model.attack.ToString();
        DEFNum.text = model.defense.ToString();
        HPNum.text = model.hp.ToString();
        // CostNum text is not rewritten here, only recoloured, because the correction does not
        // change deck cost.
        LvNum.color = Color.red;
        CostNum.color = Color.red;
        ATKNum.color = Color.red;
        DEFNum.color = Color.red;
        HPNum.color = Color.red;
        // Setting the flag lets Init redraw in red later; UpdateOriginStatus clears it again.
        model.isCorrected = true;
    }

    public void UpdateOriginStatus() {
        LvNum.text = model.originUnitLevel.ToString();
        ATKNum.text = model.originAttack.ToString();
        DEFNum.text = model.originDefense.ToString();
        HPNum.text = model.originHp.ToString();
        LvNum.color = Color.yellow;
        CostNum.color = Color.yellow;
        ATKNum.color = Color.yellow;
        DEFNum.color = Color.yellow;
        HPNum.color = Color.yellow;
        model.isCorrected = false;
    }

    /// <summary>
    /// Colours are left as they are; only UpdateCorrectStatus and UpdateOriginStatus change them.
    /// </summary>
    void Clear()
    {
        ATKNum.text = string.Empty;
        DEFNum.text = string.Empty;
        HPNum.text = string.Empty;
        LvNum.text = string.Empty;
        CostNum.text = string.Empty;
        UnitAtrribute.text = string.Empty;
    }

    #region 味方ユニットのレベル補正
    /// <summary>
    /// Overwrites the model's level, attack, defense and HP in place, and does not touch any label,
    /// so call Init or UpdateCorrectStatus afterwards to show the new values.
    /// </summary>
    public void CorrectUnitStatus(int leaderUnitLevel) {
        model.unitLevel = leaderUnitLevel;
        model.attack = CorrectPartnerUnitAttackState(leaderUnitLevel,
                                               model.unitStatusMst.defaultAttack,
                                               model.unitStatusMst.maxAttack,
                                               model.unitStatusMst.addAttack,
                                               model.unitStatusMst.growthLimitLevel,
                                               model.unitStatusMst.growthFactor,
                                               model.limitBreakLevel);

        model.defense = CorrectPartnerUnitDefenseState(leaderUnitLevel,
                                                        model.unitStatusMst.defaultDefense,
                                                        model.unitStatusMst.maxDefense,
                                                        model.unitStatusMst.addDefense,
                                                        model.unitStatusMst.growthLimitLevel,
                                                        model.unitStatusMst.growthFactor,
                                                        model.limitBreakLevel);

        model.hp = CorrectPartnerUnitHpState(leaderUnitLevel,
                                                model.unitStatusMst.defaultHp,
                                                model.unitStatusMst.maxHp,
                                                model.unitStatusMst.addHp,
                                                model.unitStatusMst.growthLimitLevel,
                                                model.unitStatusMst.growthFactor,
                                                model.limitBreakLevel);
    }
    
    /// <summary>
    /// 味方ユニット攻撃力補正
    /// </summary>
    /// <param name="leaderUnitLevel">リーダーユニットのレベル</param>
    /// <param name="defaultAttack">初期攻撃力</param>
    /// <param name="maxAttack">最大攻撃力</param>
    /// <param name="addAttack">限界突破での増加量</param>
    /// <param name="limitLevel">レベルキャップ</param>
    /// <param name="factor">上昇増加率</param>
    /// <param name="limitBreakLevel">限界突破段階</param>
    /// <returns></returns>
    int CorrectPartnerUnitAttackState(int leaderUnitLevel, int defaultAttack, int maxAttack, int addAttack, int limitLevel, double factor, int limitBreakLevel)
    {
        // CalcCorrectStatus has already floored the value, so the int cast does not lose any
        // further fraction for non-negative results.
        var status = (float)CalcCorrectStatus(defaultAttack, maxAttack, addAttack, leaderUnitLevel, limitLevel, factor, limitBreakLevel);
        return (int)status;
    }

    /// <summary>
    /// 味方ユニット防御力補正
    /// </summary>
    /// <param name="leaderUnitLevel">リーダーユニットのレベル</param>
    /// <param name="defaultDefense">初期防御力</param>
    /// <param name="maxDefense">最大防御力</param>
    /// <param name="addDefense">限界突破での増加量</param>
    /// <param name="limitLevel">レベルキャップ</param>
    /// <param name="factor">上昇増加率</param>
    /// <param name="limitBreakLevel">限界突破段階</param>
    /// <returns></returns>
    int CorrectPartnerUnitDefenseState(int leaderUnitLevel, int defaultDefense, int maxDefense, int addDefense, int limitLevel, double factor, int limitBreakLevel)
    {
        var status = (float)CalcCorrectStatus(defaultDefense, maxDefense, addDefense, leaderUnitLevel, limitLevel, factor, limitBreakLevel);
        return (int)status;
    }

    /// <summary>
    /// 味方ユニット体力補正
    /// </summary>
    /// <param name="leaderUnitLevel">リーダーユニットのレベル</param>
    /// <param name="defaultHp">初期体力</param>
    /// <param name="maxHp">最大体力</param>
    /// <param name="addHp">限界突破での増加量</param>
    /// <param name="limitLevel">レベルキャップ</param>
    /// <param name="factor">上昇増加率</param>
    /// <param name="limitBreakLevel">限界突破段階</param>
    /// <returns></returns>
    int CorrectPartnerUnitHpState(int leaderUnitLevel, int defaultHp, int maxHp, int addHp, int limitLevel, double factor, int limitBreakLevel)
    {
        var status = (float)CalcCorrectStatus(defaultHp, maxHp, addHp, leaderUnitLevel, limitLevel, factor, limitBreakLevel);
        return (int)status;
    }

    /// <summary>
    /// 補正値算出
    /// </summary>
    /// <param name="minStatus">初期値</param>
    /// <param name="maxStatus">最大値</param>
    /// <param name="addStatus">限界突破で増加する値</param>
    /// <param name="currentLevel">現在レベルの値</param>
    /// <param name="limitLevel">限界レベル</param>
    /// <param name="factor">増加能力</param>
    /// <returns></returns>
    float CalcCorrectStatus(int minStatus, int maxStatus, int addStatus, int currentLevel, int limitLevel, double factor, int limitBreakLevel)
    {
        // Interpolates from minStatus at level 1 to maxStatus at limitLevel along a power curve,
        // then adds addStatus for each limit break step. For example, min 100, max 1000, add 50,
        // level 50, limit 99, factor 1 and limitBreakLevel 2 give 900 × (49/98) + 100 + 100 = 650.
        // At level 1 the curve term is 0 for any positive factor, so the result is minStatus plus
        // the limit break bonus.
        var status = (float)(maxStatus - minStatus) * Mathf.Pow(((float)currentLevel - 1f) / ((float)limitLevel - 1f), (float)factor) + (float)minStatus + (float)(addStatus * limitBreakLevel);
        return Mathf.Floor(status);
    }
    #endregion
}
