/*
 * Shows a unit's hit points on a slider, coloured and iconed by its battle attribute. After
 * initialisation it listens for HP changes and tweens the shown value from the last displayed HP
 * to the current one, rounding each step and setting the slider as a fraction of initial HP. If
 * the object is inactive when HP changes, the tween waits for the next Update. Outside UI mode it
 * keeps the bar upright and unmirrored, and hides it when a tween ends at zero HP.
 */
using UnityEngine;
using System.Collections;

public class HpBar : UnitBaseBehaviour
{
    public UISlider slider;
    public UISprite barSprite;
    public UISprite attributeSprite;
    public bool uiMode;

    private int _viewHp;
    private HpBarSetting _setting;
    private bool _isDelayTween;
    private string _animeName;

    void Start()
    {
        // The per-instance name lets Stop, OnDisable and StartTween cancel only this bar's tween.
        _animeName = GetInstanceID() + ":updateHp";
    }

    protected override void OnInit()
    {
        _setting = context.setting.hpBar;
        unitContext.OnChangeHp += OnChangeHp;

        HpBarAttributeSetting attrSetting;
        switch (unitContext.initialParameter.attribute)
        {
            case UnitBattleAttribute.Fire: attrSetting = _setting.fire; break;
            case UnitBattleAttribute.Water: attrSetting = _setting.water; break;
            case UnitBattleAttribute.Wind: attrSetting = _setting.wind; break;
            case UnitBattleAttribute.Light: attrSetting = _setting.light; break;
            case UnitBattleAttribute.Dark: attrSetting = _setting.dark; break;
            case UnitBattleAttribute.None:
            default: attrSetting = _setting.none; break;
        }

        barSprite.color = attrSetting.color;
        attributeSprite.spriteName = attrSetting.iconSpriteName;

        UpdateHp(unitContext.parameter.hp);
    }

    void Update()
    {
        if(_isDelayTween)
        {
            StartTween();
        }

        if (uiMode) return;

        var rotation = transform.rotation.eulerAngles;
        rotation.z = 0;
        transform.rotation = Quaternion.Euler(rotation);
        // Flipping local x when the world x scale is negative makes the combined scale positive
        // again, so a mirrored parent does not mirror the bar.
        if (transform.lossyScale.x < 0)
        {
            var scale = transform.localScale;
            scale.x *= -1;
            transform.localScale = scale;
        }
    }

    public void Stop()
    {
        if (unitContext != null) unitContext.OnChangeHp -= OnChangeHp;
        iTween.StopByName(_animeName);
    }

    void OnDisable()
    {
        iTween.StopByName(_animeName);
    }

    private void OnChangeHp()
    {
        if (!gameObject.activeInHierarchy)
        {
            _isDelayTween = true;
            return;
        }

        StartTween();
    }

    private void StartTween()
    {
        _isDelayTween = false;
        iTween.StopByName(_animeName);
        Hashtable ht = new Hashtable();
        ht["name"] = _animeName;
        ht["from"] = (float)_viewHp;
        ht["to"] = (float)unitContext.parameter.hp;
        ht["time"] = _setting.hpTweenTime;
        // iTween calls these methods by name on this game object, so renaming them breaks the
        // tween.
        ht["onupdate"] = "UpdateHpTween";
        ht["oncomplete"] = "OnCompleteHpTween";
        iTween.ValueTo(gameObject, ht);
    }

    private void UpdateHp(int hp)
    {
        _viewHp = hp;
        // Example: 30 HP of an initial 120 gives a slider value of 0.25.
        float hpProportion = (float)hp / (float)unitContext.initialParameter.hp;
        slider.value = hpProportion;
    }

    private void UpdateHpTween(float hp)
    {
        UpdateHp(Mathf.RoundToInt(hp));
    }

    private void OnCompleteHpTween()
    {
        if (uiMode) return;
        gameObject.SetActive(_viewHp > 0);
    }
}
