/*
 * Stages an ultra skill around the activation of its game object. Enabling sets time scale 1,
 * freezes everyone except the caster and optional target, forces the target idle and closes the
 * camera in on the caster; disabling undoes this and settles the target's overkill state. While
 * the object is active, Update polls the public startCutin and finishOtherWorld flags to enter and
 * leave the other world. There the cut-in is spawned, everyone else is hidden and the otherworldly
 * effects are switched on. targetUnit must be set before activation because OnEnable reads it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UltraSkillEffect : MonoBehaviour
{
    public GameObject cutinPrefab;
    public Sprite cutinImage;
    public Sprite skillNameImage;

    public string skillName;
    public string skillSubName;

	/// <summary>
	/// カットインを出すかどうか.
	/// </summary>
    public bool startCutin;
    public bool finishOtherWorld;
    public GameObject[] otherWorldlyEffects;
    BattleUnitBase _unit;
    BattleContext _battleContext;
    BattleUnitBase _targetUnit;
    public BattleUnitBase targetUnit
    {
        set {
            _targetUnit = value;
        }
    }
    GameObject _cutinObject;
    BattleCamera _mainCamera;
    /// <summary>
    /// True between StartCutin and FinishOtherWorld. A second StartCutin without an exit in between
    /// returns at once, as does FinishOtherWorld when not inside.
    /// </summary>
    bool _inOtherWorld;
    public event System.Action OnFinishCutin;

    public void Init(BattleUnitBase unit)
    {
        _unit = unit;
        _battleContext = _unit.battleContext;
        _mainCamera = _battleContext.mainCamera;
    }

    void Update()
    {
        if (startCutin) {
            StartCutin();
        }
        if (finishOtherWorld) {
            FinishOtherWorld();
        }
    }

    void OnEnable()
    {
        Singleton<TimeManager>.Instance.SetTimeScale(1, false);
        HashSet<BattleUnitBase> exceptionUnits = new HashSet<BattleUnitBase>() { _unit };
        if (_targetUnit != null) {
            // Overkill is armed only when the target is an enemy and the last enemy unit; its
            // overkillTime is reset to 0 here and given a value in OnDisable.
            if (_targetUnit.unitContext.parameter.type == UnitType.Enemy && 
		        _battleContext.GetOursUnits(UnitType.Enemy).Count == 1) {
		        _targetUnit.unitContext.parameter.overkillMode = true;
                _targetUnit.unitContext.parameter.overkillTime = 0;
	        }
            exceptionUnits.Add(_targetUnit);
            // The target is exempt from the freeze but held idle by its brain until OnDisable
            // releases it.
            _targetUnit.brain.EnableForceIdle();
        }
        _battleContext.StopEveryoneBut(exceptionUnits);
        _battleContext.mainCamera.SetTargetUnit(_unit);
        _battleContext.mainCamera.closeUp = true;
    }

    /// <summary>
    /// カットイン.
    /// </summary>
    public void StartCutin()
    {
        if (_inOtherWorld) {
            return;
        }
        _inOtherWorld = true;
        _cutinObject = GameObjectUtility.AddChild(_battleContext.surfaceEffectCamera, cutinPrefab);
        var cutinEffect = _cutinObject.GetComponent<CutinEffect>();
        cutinEffect.skillName.sprite = skillNameImage;

        // When skillName is empty both labels are left untouched. The sub label shows only
        // alongside a main name, and without a sub name its parent is lifted to NoSubHeight.
        if (!string.IsNullOrEmpty(skillName)) {
            cutinEffect.skillLabel.text = Daldatra.Localization.getText(skillName);
            if (!string.IsNullOrEmpty(skillSubName)) {
                cutinEffect.skillSubLabel.text = Daldatra.Localization.getText(skillSubName);
                cutinEffect.skillSubLabel.gameObject.SetActive(true);
                cutinEffect.skillSubLabel.transform.parent.transform.localPosition = Vector3.zero;
            } else {
                cutinEffect.skillSubLabel.gameObject.SetActive(false);
                cutinEffect.skillSubLabel.transform.parent.transform.localPosition = new Vector3(0, cutinEffect.NoSubHeight, 0);
            }
        }

        HashSet<BattleUnitBase> exceptionUnits = new HashSet<BattleUnitBase>() { _unit };
        if (_targetUnit != null) {
            exceptionUnits.Add(_targetUnit);
        }
        // Caster and target stay visible in the other world while every other unit is hidden.
        _battleContext.HideEveryoneBut(exceptionUnits);
        _battleContext.NoticeMoveAnotherWorld();

        foreach (GameObject effect in otherWorldlyEffects) {
            effect.SetActive(true);
        }
    }

    void FinishOtherWorld()
    {
        if (!_inOtherWorld) {
            return;
        }
        _inOtherWorld = false;
        _battleContext.ShowEveryone();
        _battleContext.ResumeEveryone();
        _battleContext.NoticeComeBackAnoterWorld();

        foreach (GameObject effect in otherWorldlyEffects) {
            effect.SetActive(false);
        }
    }

    /// <summary>
    /// スキル発動の瞬間にコール.
    /// </summary>
    public void OnStartMotion()
    {
        // At the moment of the skill the close-up ends, and when there is a target the camera
        // frames both units.
        _mainCamera.closeUp = false;

        if (_targetUnit == null) {
            return;
        }

        _mainCamera.SetTargetUnit(_unit, _targetUnit);
    }

    void OnDisable()
    {
        // Leaving the other world here covers a deactivation before finishOtherWorld was set;
        // otherwise the call returns at once.
        FinishOtherWorld();
        Singleton<TimeManager>.Instance.ResetPlaySpeed();

        if (_targetUnit != null) {
            if (_targetUnit.unitContext.parameter.type == UnitType.Enemy &&
                    _targetUnit.unitContext.parameter.overkillMode) {
                // A target killed during the skill keeps overkill with a deadline of now plus
                // overkillDelay; a surviving target loses overkill mode.
                if (_targetUnit.unitContext.parameter.hp == 0) {
                    _targetUnit.unitContext.parameter.overkillTime = Time.time + _targetUnit.unitContext.parameter.overkillDelay;
                } else {
                    _targetUnit.unitContext.parameter.overkillMode = false;
                }
            }
            _targetUnit.brain.DisableForceIdle();
	        // With the target cleared, the next activation runs without one unless targetUnit is
	        // set again.
	        _targetUnit = null;
        }
        _mainCamera.UnsetTargetUnit(_unit);
        _mainCamera.closeUp = false;
        _mainCamera.enableFreeMove = false;
        Destroy(_cutinObject);
        _cutinObject = null;
    }

    #region public methods

    /// <summary>
    /// 発動準備.
    /// </summary>
    public void PrepareApply()
    {
        // The object is made inactive while the component stays enabled, so the next
        // SetActive(true) fires OnEnable.
        gameObject.SetActive(false);
        enabled = true;
    }

    #endregion
}
