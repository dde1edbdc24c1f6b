/*
 * Shows one unit on the PvP quest result screen. Init spawns the unit's model under pivot and
 * fills the skill and damage labels and the attribute icon. It also sets the bar to full and green
 * while working out the target HP ratio and color. animateHp then tweens the bar from full toward
 * that target, setFinalHp jumps straight to it, and the voice methods pass through to the model's
 * UnitVoice.
 */
using UnityEngine;
using System.Collections;

public class QuestResultPvpUnitController : MonoBehaviour {
    public GameObject pivot;
    public GameObject skillUseCount;
    public UILabel skillLabel;
    public UILabel ultraSkillLabel;
    public UILabel damageLabel;
    public UISlider hpSlider;
    public UISprite barSprite;
    public UISprite attributeIcon;

    private GameObject _player;
    private float _toHp;
    private Color _toColor;
    private string _tweenName;
    private string _tweenColorName;
    private float _tweenTime = 0.25f;

    public void Init(PartyUnitDetailModel partyUnit, BattleUnitRuntimeParameter parameter)
    {
        // Tween names include the instance ID, so StopByName affects only this unit's tweens when
        // several units are on screen.
        _tweenName = base.GetInstanceID() + ":updateHp";
        _tweenColorName = base.GetInstanceID() + ":updateHpColor";

        GameObject pfDetailedUnit = AssetbundleListModel.getAssetBundle<GameObject>(partyUnit.category, partyUnit.name);
        if (pfDetailedUnit != null)
        {
            Transform tr = pivot.transform;
            _player = GameObjectUtility.AddChild(pivot, pfDetailedUnit, tr);
            GameObjectUtility.Reset(_player);
            UIControllerUtility.SimplifyUnitObject(_player, true);
        }

        // Values are wrapped in NGUI color markup. The damage uses the n0 format, so 12345 shows
        // with group separators and no decimals.
        skillLabel.text = "[ffd11b]" + parameter.superSkillCount + "[-]";
        ultraSkillLabel.text = "[ffd11b]" + parameter.esotericSkillCount + "[-]";
        damageLabel.text = "[ffd11b]" + parameter.damageDealt.ToString("n0") + "[-]";

        // Any attribute value outside the five cases shows type_none.
        switch ((UnitBattleAttribute)partyUnit.attribute)
        {
            case UnitBattleAttribute.Fire:
                attributeIcon.spriteName = "type_fire";
                break;
            case UnitBattleAttribute.Water:
                attributeIcon.spriteName = "type_water";
                break;
            case UnitBattleAttribute.Wind:
                attributeIcon.spriteName = "type_wind";
                break;
            case UnitBattleAttribute.Light:
                attributeIcon.spriteName = "type_light";
                break;
            case UnitBattleAttribute.Dark:
                attributeIcon.spriteName = "type_dark";
                break;
            default:
                attributeIcon.spriteName = "type_none";
                break;
        }

        hpSlider.value = 1.0f;
        barSprite.color = Color.green;
        // Multiplying by 1.0f makes this a float division: 450 of 1000 HP gives 0.45, which falls
        // in the yellow band. Above 0.7 is green, above 0.3 is yellow, and 0.3 or less is red.
        _toHp = 1.0f * parameter.hp / partyUnit.hp;
        if (_toHp > 0.7f)
        {
            _toColor = Color.green;
        }
        else if (_toHp > 0.3f)
        {
            _toColor = Color.yellow;
        }
        else
        {
            _toColor = Color.red;
        }
    }

    /// <summary>
    /// Stops both tweens so they no longer drive the bar while the object is disabled.
    /// </summary>
    void OnDisable()
    {
        iTween.StopByName(_tweenName);
        iTween.StopByName(_tweenColorName);
    }

    /// <summary>
    /// Starts each tween only when its value is not already at the target, so a unit left at full
    /// HP keeps its bar still.
    /// </summary>
    public void animateHp()
    {
        if (hpSlider.value != _toHp)
        {
            StartTween();
        }
        if (barSprite.color != _toColor)
        {
            StartColorTween();
        }
    }

    /// <summary>
    /// Stops any running tween and snaps the slider and the color to their targets.
    /// </summary>
    public void setFinalHp()
    {
        iTween.StopByName(_tweenName);
        iTween.StopByName(_tweenColorName);
        hpSlider.value = _toHp;
        barSprite.color = _toColor;
    }

    public void PlayWinVoice()
    {
        if (_player != null && _player.GetComponentInChildren<UnitVoice>() != null)
        {
            _player.GetComponentInChildren<UnitVoice>().PlayWinVoice();
        }
    }

    public void StopWinVoice()
    {
        if (_player != null && _player.GetComponentInChildren<UnitVoice>() != null)
        {
            _player.GetComponentInChildren<UnitVoice>().StopWinVoice();
        }
    }

    /// <summary>
    /// Returns false when there is no model or the model has no UnitVoice.
    /// </summary>
    public bool VoiceIsPlaying()
    {
        if (_player != null && _player.GetComponentInChildren<UnitVoice>() != null)
        {
            return _player.GetComponentInChildren<UnitVoice>().IsPlaying();
        }

        return false;
    }

    private void StartTween()
    {
        iTween.StopByName(_tweenName);

        // Always starts from 1.0, matching the full bar that Init sets, not from the slider's
        // current value.
        Hashtable args = new Hashtable();
        args["name"] = _tweenName;
        args["from"] = 1.0f;
        args["to"] = _toHp;
        args["time"] = _tweenTime;
        // iTween calls onupdate by method name on this gameObject at each step, so UpdateViewHp
        // must keep that name.
        args["onupdate"] = "UpdateViewHp";

        iTween.ValueTo(gameObject, args);
    }

    private void StartColorTween()
    {
        iTween.StopByName(_tweenColorName);

        Hashtable args = new Hashtable();
        args["name"] = _tweenColorName;
        // The color tween runs a factor from 0 to 1, which UpdateViewColor uses to blend from
        // green to the target color.
        args["from"] = 0.0f;
        args["to"] = 1.0f;
        args["time"] = _tweenTime;
        args["onupdate"] = "UpdateViewColor";

        iTween.ValueTo(gameObject, args);
    }
    
    private void UpdateViewHp(float hp)
    {
        hpSlider.value = hp;
    }

    private void UpdateViewColor(float value)
    {
        // Blends from green, not from the current color. At 0.5 with a red target, the bar is
        // halfway between green and red.
        barSprite.color = Color.Lerp(Color.green, _toColor, value);
    }
}
