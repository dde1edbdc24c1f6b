/*
 * Ties a unit's invincible state to the battle's fever events. Fever start ends any bad status,
 * raises attack from the value captured at Init, fills the skill count and shows the status icon.
 * Fever finish restores the attack and the skill label. The unitContext.invincibleMode flag guards
 * both handlers, so a repeated start or finish does nothing.
 */
using UnityEngine;

public class InvincibleFeverMode : InvincibleMode
{
    UISprite _atcIconSprite;
    UISprite _statusIconSprite;
    InvisibleUIWidget _statusIconUiWidget;
    UITweener _statusIconTween;
    string _countMaxStr;
    int _originAttack;

    public override void Init(BattleUnitBase unit)
    {
        GameObject statusIcon = unit.unitContext.thumbnail.badStatusIcon;
        _statusIconSprite = statusIcon.GetComponent<UISprite>();
        _statusIconUiWidget = statusIcon.GetComponent<InvisibleUIWidget>();
        _statusIconTween = statusIcon.GetComponent<UITweener>();
        _countMaxStr = unit.unitContext.thumbnail.SkillCountMaxStr;
        // Captured once at Init, so every fever boost is computed from this value rather than
        // compounding. For example, 101 with factor 1.5 gives CeilToInt(151.5) = 152 each time.
        _originAttack = unit.unitContext.parameter.attack;
        base.Init(unit);
    }

    protected override void SetEvent()
    {
        unit.battleContext.battleFeverComponent.OnStartFever += OnStartInvincible;
        unit.battleContext.battleFeverComponent.OnFinishFever += OnFinishInvincible;
    }

    protected override void UnsetEvent()
    {
        unit.battleContext.battleFeverComponent.OnStartFever -= OnStartInvincible;
        unit.battleContext.battleFeverComponent.OnFinishFever -= OnFinishInvincible;
    }

    protected override void OnStartInvincible()
    {
        base.OnStartInvincible();
        if (unit.unitContext.invincibleMode) {
            return;
        }
        // The fever display reuses the thumbnail's bad status icon, so any running bad status is
        // ended first.
        if (unit.unitContext.parameter.badStatus != null) {
            unit.unitContext.parameter.badStatus.ForceFinish();
        }
        unit.unitContext.invincibleMode = true;
        float fmodeAtcIncreaseFactor = unit.battleContext.startData.setting.ftModeAttackIncreaseFactor;
        unit.unitContext.parameter.attack = Mathf.CeilToInt(_originAttack * fmodeAtcIncreaseFactor);
        unit.unitContext.ForceUpdateSkillCount(unit.unitContext.GetSkillCountMax);
        unit.unitContext.thumbnail.skillCountLabel.text = "*";
        _statusIconSprite.spriteName = "icon07";
        _statusIconUiWidget.Visible();
        _statusIconTween.enabled = true;
	}

    protected override void OnFinishInvincible()
    {
        base.OnFinishInvincible();
        if (!unit.unitContext.invincibleMode) {
            return;
        }
        unit.unitContext.invincibleMode = false;
        // Attack returns to the Init value, discarding any change made to it during the fever.
        unit.unitContext.parameter.attack = _originAttack;
        unit.unitContext.thumbnail.skillCountLabel.text = _countMaxStr;
        _statusIconUiWidget.Invisible();
        _statusIconTween.enabled = false;
    }
}
