/*
 * Turns pending item counters on the unit's runtime parameters into spawned pickup objects every
 * frame. Update drains the power, HP and kill-reward counters, and the fever counter too in
 * Competition battles. Each recovery drain first asks the battle context for candidate units, and
 * if there are none it leaves its counter as it is for a later frame. Every spawn goes through
 * CreateClone, which places the object at the unit's body centre under the play area. Recovery
 * items then get a random candidate as target, an item type, a point value and a random horizontal
 * launch velocity.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropItemLoader : UnitBaseBehaviour
{
    BattleUnitRuntimeParameter _parameter;
    DropItemSetting _setting;
    BattlePageRuntimeSetting _runtimeSetting;
    BoxCollider2D _bodyRect;

    /// <summary>
    /// Candidate list from the drain in progress; CloneRecoveryItem picks its random target from
    /// it, so it must be filled before each recovery clone.
    /// </summary>
    List<BattleUnit> _candidates;

    #region Init

    void Start()
    {
        _setting = context.setting.dropItem;
        // Without a drop item setting the whole object is switched off, which also stops Update
        // from draining any counter.
        if (_setting == null) {
            gameObject.SetActive(false);
            return;
        }
        _runtimeSetting = context.runtimeSetting;
        _parameter = unitContext.parameter;
        _bodyRect = unit.boxCollider2D;
    }

    #endregion

    #region private methods

    void Update()
    {
        LoadPowerRecoveryItem();
        LoadHpRecoveryItem();
        LoadKillRewardItem();
        if (context.battleType == BattleType.Competition) {
            LoadFeverTimeItem();
        }
    }

    void LoadPowerRecoveryItem()
    {
        // Both counters at zero means nothing to spawn, so the candidate query is skipped.
        if (_parameter.allPowerRecoveryItemCount == 0 && _parameter.powerRecoveryItemCount == 0) {
            return;
        }

        // The flag is true only for a player-type unit in a Pvp battle.
        _candidates = context.GetPowerRecoveryCandidates(context.battleType == BattleType.Pvp && _parameter.type == UnitType.Player);
        // With no candidates the counters are kept, so these items spawn on a later frame once
        // candidates exist.
        if (_candidates.Count == 0) {
            return;
        }

        while (_parameter.allPowerRecoveryItemCount > 0) {
            CloneRecoveryItem(_setting.powerCompleteItemPrefab, RecoveryItemRangeTrigger.RecoveryItemType.Power, 1);
            _parameter.allPowerRecoveryItemCount--;
        }

        bool isExplode = false;
        // The flag is fixed for the whole batch: 50 or more pending normal items all burst
        // outward, and fewer all use the plain velocity.
        if (_parameter.powerRecoveryItemCount >= 50) {
            isExplode = true;
        }

        while (_parameter.powerRecoveryItemCount > 0) {
            CloneRecoveryItem(_setting.powerNormalItemPrefab, RecoveryItemRangeTrigger.RecoveryItemType.Power, _runtimeSetting.powerItemRecoveryFactor, isExplode);
            _parameter.powerRecoveryItemCount--;
        }
    }

    void LoadHpRecoveryItem()
    {
        if (_parameter.hpRecoveryItemCount == 0) {
            return;
        }

        _candidates = context.GetHpRecoveryCandidates(context.battleType == BattleType.Pvp && _parameter.type == UnitType.Player);
        if (_candidates.Count == 0) {
            return;
        }

        while (_parameter.hpRecoveryItemCount > 0) {
            CloneRecoveryItem(_setting.hpItemPrefab, RecoveryItemRangeTrigger.RecoveryItemType.Hp, _runtimeSetting.hpItemRecoveryFactor);
            _parameter.hpRecoveryItemCount--;
        }
    }

    void LoadFeverTimeItem()
    {
        if (_parameter.feverTimeItemCount == 0) {
            return;
        }

        _candidates = context.GetFeverTimeCandidates();
        if (_candidates.Count == 0) {
            return;
        }

        while (_parameter.feverTimeItemCount > 0) {
			Debug.Log("LoadFeverTimeItem Drop A FeverTime Item");
			CloneRecoveryItem(_setting.feverTimeItemPrefab, RecoveryItemRangeTrigger.RecoveryItemType.Fever, 1);
			_parameter.feverTimeItemCount--;
        }
    }

    void CloneRecoveryItem(GameObject prefab, RecoveryItemRangeTrigger.RecoveryItemType itemType, float point, bool explode = false)
    {
        GameObject clone = CreateClone(prefab);
        RecoveryItem item = clone.GetComponent<RecoveryItem>();
        item.Init(context);
        // Random.Range with int bounds excludes the upper bound, so three candidates give index 0,
        // 1 or 2.
        item.target = _candidates[UnityEngine.Random.Range(0, _candidates.Count)];
        item.trigger.itemType = itemType;
        item.trigger.point = point;
        Vector3 velocity = CalculationInitialVelocity();
        // Exploding items get a sideways push of up to 3 either way along x and an upward push of
        // 4 to 10, added to the horizontal launch velocity.
        if (explode) {
            velocity += UnityEngine.Random.Range(-3f, 3f) * Vector3.left + UnityEngine.Random.Range(4f, 10f) * Vector3.up;
        }
        item.velocity = velocity;
    }

    void LoadKillRewardItem()
    {
        // Kill rewards need no target, so they spawn whenever the counter is above zero.
        while (_parameter.killRewardItemCount > 0) {
            CloneKillRewardItem();
            _parameter.killRewardItemCount--;
        }
    }

    void CloneKillRewardItem()
    {
        GameObject clone = CreateClone(_setting.killRewardItemPrefab);
        KillRewardItem item = clone.GetComponent<KillRewardItem>();
        item.Init(context);
        item.velocity = CalculationInitialVelocity();
    }

    GameObject CreateClone(GameObject prefab)
    {
        GameObject clone = GameObjectUtility.AddChild(unit.gameObject, prefab);
        Transform root = clone.transform;
        // The position is set while the clone is still a child of the unit, and then the parent
        // changes to the play area. The Transform.parent setter keeps the world position, so the
        // item starts at the unit's body centre height but no longer follows the unit.
        root.localPosition = new Vector3(0, _bodyRect.center.y, 0);
        root.parent = context.playArea.transform;
        root.rotation = Quaternion.identity;
        if (_setting.useLookAt) {
            LookAt lookAt = clone.AddComponent<LookAt>();
            lookAt.target = context.mainCamera.transform;
        }
        return clone;
    }

    Vector3 CalculationInitialVelocity()
    {
        // A random yaw about the up axis turns forward into a horizontal direction of length
        // initialVelocity. For example, Random.value 0.25 gives 90 degrees, so the result is
        // Vector3.right * initialVelocity.
        Quaternion q = Quaternion.AngleAxis(UnityEngine.Random.value * 360, Vector3.up);
        return q * Vector3.forward * _setting.initialVelocity;
    }

    #endregion

    #region public methods

    public void ForceLoadFullPowerRecoveryItem(BattleUnit target)
    {
        // Unity runs Start only once the component is first enabled, and UnitComponent creates
        // this loader disabled, so Start is called here by hand while the setting is still
        // unloaded.
        if (_setting == null) {
            Start();
        }
        // The list becomes just the given unit so the full power item aims at it; the next drain
        // in Update overwrites it again.
        _candidates = new List<BattleUnit>() { target };
        CloneRecoveryItem(_setting.powerCompleteItemPrefab, RecoveryItemRangeTrigger.RecoveryItemType.Power, 1);
    }

    #endregion
}
