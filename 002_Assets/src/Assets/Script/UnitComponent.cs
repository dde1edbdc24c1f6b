/*
 * Gathers a unit's presentation effects and drives them. Start initialises each assigned effect
 * with the unit or battle context and creates a disabled DropItemLoader child. For player units in
 * Competition or Joint battles it also attaches InvincibleFeverMode. The ultra skill start and
 * stop calls activate and deactivate the ultra skill and camera effect objects and start or finish
 * the self and target effects. PrepareApply binds effects found among the children and puts each
 * into its ready state.
 */
using UnityEngine;

public class UnitComponent : UnitBaseBehaviour
{
    public CameraEffect cameraEffect;
    public ShakeCameraEffect shakeCameraEffect;
    public BattleUnitEffect selfEffect;
    public BattleUnitEffect targetEffect;
    public UltraSkillEffect ultraSkillEffect;
    public FlyEffect flyEffect;

    DropItemLoader _itemLoader;
    
    public DropItemLoader itemLoader
    {
        get {
            return _itemLoader;
        }
    }

    void Start()
    {
        // Without a unit, nothing is initialised and no loader is created, so itemLoader stays
        // null and the enable and disable calls do nothing.
        if (unit == null) {
            return;
        }

        if (selfEffect != null) {
            selfEffect.Init(unit);
        }

        if (targetEffect != null) {
            targetEffect.Init(context);
        }

        if (cameraEffect != null) {
            cameraEffect.mainCamera = context.mainCamera;
        }

        if (shakeCameraEffect != null) {
            shakeCameraEffect.Init(context);
        }

        if (ultraSkillEffect != null) {
            ultraSkillEffect.Init(unit);
        }

        if (flyEffect != null) {
            flyEffect.Init(unit);
        }

        _itemLoader = GameObjectUtility.AddChild<DropItemLoader>("Item Loader", gameObject);
        _itemLoader.Init(unit);
        // The loader stays off until EnableItemLoader; being disabled at creation also defers its
        // Unity Start until it is first enabled.
        _itemLoader.enabled = false;

        if (unit.unitContext.parameter.type == UnitType.Player) {
            if (context.battleType == BattleType.Competition || context.battleType == BattleType.Joint) {
                unit.gameObject.AddComponent<InvincibleFeverMode>().Init(unit);
            }
        }
    }

    public void EnableItemLoader()
    {
        if (_itemLoader == null) {
            return;
        }
        _itemLoader.enabled = true;
    }

    public void DisableItemLoader()
    {
        if (_itemLoader == null) {
            return;
        }
        _itemLoader.enabled = false;
    }

    public void StartSelfEffect()
    {
        selfEffect.Start();
    }

    public void StopSelfEffect()
    {
        selfEffect.Finish();
    }

    public void StartUltraSkillEffect(BattleUnitBase target)
    {
        // The target is set before activation because the ultra skill effect reads it in OnEnable.
        ultraSkillEffect.targetUnit = target;
        ultraSkillEffect.gameObject.SetActive(true);
        cameraEffect.gameObject.SetActive(true);
        // The flag passed is true only when this unit is of type PvpEnemy.
        selfEffect.Start(unitContext.parameter.type == UnitType.PvpEnemy);
        // The target effect runs only when both it and a target exist.
        if (targetEffect == null || target == null) {
           return;
        }
        targetEffect.Start(target, unitContext.parameter.type == UnitType.PvpEnemy);
    }

    public void StopUltraSkillEffect()
    {
        ultraSkillEffect.gameObject.SetActive(false);
        cameraEffect.gameObject.SetActive(false);
        selfEffect.Finish();
        if (targetEffect == null) {
            return;
        }
        targetEffect.Finish();
    }

    #region public methods

    /// <summary>
    /// 発動準備.
    /// </summary>
    public void PrepareApply()
    {
        // GetComponentInChildren skips inactive objects, so this object is activated first so that
        // its children can be found.
        gameObject.SetActive(true);

        // A component found in the children replaces the field's assigned value; when none is
        // found, the field keeps what it had.
        CameraEffect camera = GetComponentInChildren<CameraEffect>();
        if (camera != null) {
            cameraEffect = camera;
            camera.PrepareApply();
        }

        ShakeCameraEffect shake = GetComponentInChildren<ShakeCameraEffect>();
        if (shake != null) {
            shakeCameraEffect = shake;
            shake.PrepareApply();
        }

        if (selfEffect != null) {
            selfEffect.PrepareApply();
        }

        if (targetEffect != null) {
            targetEffect.PrepareApply();
        }

        UltraSkillEffect ultra = GetComponentInChildren<UltraSkillEffect>();
        if (ultra != null) {
            ultraSkillEffect = ultra;
            ultra.PrepareApply();
        }

        FlyEffect fly = GetComponentInChildren<FlyEffect>();
        if (fly != null) {
            flyEffect = fly;
            fly.PrepareApply();
        }
    }

    #endregion
}
