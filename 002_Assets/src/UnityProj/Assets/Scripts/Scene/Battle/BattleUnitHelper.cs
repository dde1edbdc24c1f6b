/*
 * Handles one battle unit's target search, facing, animator state, damage and bad-status
 * resolution, and item-drop lotteries. OnEnable caches the unit, its battle and unit contexts, the
 * AI settings, the stage and the Animator, and every later method reads those caches. The Search
 * methods start from the army sets that the battle context returns. They filter by side of travel,
 * air or ground, or facing, then pass the rest to one of two pickers: nearest on the x/z plane, or
 * lowest HP ratio. This helper sits on the unit being hit. DealDamage runs CalculateDamage,
 * applies attacker and receiver effects, updates HP, then shows text and writes notices and battle
 * records.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/*
  ユニットヘルパー
  バトルユニットのユーティリティ処理をまとめたヘルパークラスです。
 */
public class BattleUnitHelper : MonoBehaviour {

    private BattleUnitBase _unit;                       // バトルユニット
    private BattleContext _battleContext;               // バトルコンテキスト
    private BattleUnitContext _unitContext;             // ユニットコンテキスト
    private Animator _animator;                         // アニメーター
    private AISetting _setting;                         // AI設定
    private float time;                                 // 時間
    private BattleStage _battleStage;                   // バトルステージ
                                                        // 属性効果マップ
    private static float[,] attributeFactorMap = new float[,]{
        { 1f, 1f,   1f,   1f,   1f, 1f },
        { 1f, 1f, .5f,   2f,   1f, 1f },
        { 1f,  2f,  1f, .5f,   1f, 1f },
        { 1f, .5f,  2f,  1f,   1f, 1f },
        { 1f,  1f,  1f,  1f,   1f, 2f },
        { 1f,  1f,  1f,  1f,   2f, 1f }
    };

    /*
      Enable
      有効化された際に呼び出されます。
     */
    void OnEnable() {
        // Must run before any other member, because they all read these caches. The contexts come
        // from the BattleUnitBase on the same GameObject, so that component needs its
        // battleContext and unitContext set by the time this one is enabled. The AI settings and
        // the stage are then reached through the battle context.
        _unit = GetComponent<BattleUnitBase>();          // バトルユニットを取得する
        _battleContext = _unit.battleContext;            // バトルコンテキストを取得する
        _setting = _battleContext.setting.AI;            // AI設定を取得する
        _unitContext = _unit.unitContext;                // ユニットコンテキストを取得する
        _animator = GetComponent<Animator>();            // アニメーターを取得する
        _battleStage = _battleContext.stage;             // バトルステージを取得する
    }

    /*
      ニアバトルユニット取得
      ユニットの一覧の中から一番近いユニットを検索して返します。
     */
    public BattleUnitBase GetNearestUnit(IEnumerable<BattleUnitBase> units) {
        // Starts with no unit and the largest float, so an empty collection, or one holding only
        // this unit, returns null.
        BattleUnitBase nearestUnit = null;
        float nearestDistance = float.MaxValue;
        // 2D化のため
        Vector2 selfCenter = new Vector2(_unit.center.x, transform.position.z);

        // Distance is squared, with no square root, which keeps the same order as true distance.
        // It pairs center.x with the transform's z and ignores height. Example: with self at
        // (0,0), a unit at (3,4) scores 25 and one at (1,1) scores 2, so the second is picked.
        foreach (BattleUnitBase unit in units) {
            // 自分
            if (unit == _unit) { continue; }
                // 2D化のため
                Vector2 unitCenter = new Vector2(unit.center.x, unit.transform.position.z);
                // ユニットの中心点と自分の中心点の距離
                float distance = (selfCenter - unitCenter).sqrMagnitude;

                // 記録されている距離より現在の距離が小さかったらユニットを更新する
                if (nearestDistance >= distance) {
                    // Because the comparison uses >=, a later unit at an equal distance replaces
                    // an earlier one. Ties therefore go to the last unit the collection
                    // enumerates.
                    nearestDistance = distance;
                    nearestUnit = unit;
                }
            }

            // ニアユニットを返す
            return nearestUnit;
    }

    /*
      HPが最も低いユニットを取得
      ユニットの一覧の中からHP (残りの割合ではない)が
      一番低いユニットを返します。
      該当するユニットがない場合は、nullを返します。
     */
    public BattleUnitBase GetLowestHpUnit(IEnumerable<BattleUnitBase> units) {
        // Units are compared by current hp over initial hp, not raw HP. For example, 30/100 = 0.3
        // loses to 50/200 = 0.25, even though 50 is the larger raw value.
        BattleUnitBase heldUnit = null;
        // The starting bar of 1 lets the first unit at full HP be taken when nothing lower has
        // been seen. Later units replace the held one only with a strictly lower ratio, so on ties
        // the first enumerated unit is kept.
        float heldUnitHpRate = 1f;

        foreach (BattleUnitBase unit in units) {
            // 現在のHPの割合を取得する
            float unitHpRate = (float)unit.unitContext.parameter.hp / (float)unit.unitContext.initialParameter.hp;

            // 記録されているユニットの方がHPの割合が低い場合
            if (unitHpRate > heldUnitHpRate) { continue; }
            // HPの割合が同じで、記録されているユニットが存在する場合
            if (unitHpRate == heldUnitHpRate && heldUnit != null) { continue; }

            // 記録する
            heldUnit = unit;
            heldUnitHpRate = unitHpRate;
        }

        // 記録されているユニットを返す
        return heldUnit;
    }

    /*
      相手のニアユニット取得
      自分以外の相手軍で、一番近いユニットを取得します。
     */
    public BattleUnitBase SearchNearestInOthers() {
        // 相手軍のニアユニットを返す
        return GetNearestUnit(GetOhters());
    }


    /*
      相手のHPが最低のユニットを取得
      自分以外の相手軍で、HPが最低のユニットを取得します。
     */
    public BattleUnitBase SearchLowestHpInOthers() {
        // 相手軍でHPの最も低いユニットを返す
        return GetLowestHpUnit(GetOhters());
    }

    /*
      強制進行方向の相手のニアユニット取得
      自分以外の相手軍で、
      このユニットの進行方向に存在して
      一番近いユニットを取得します。
     */
    public BattleUnitBase SearchRegularDirectionNearestInOthers() {
        List<BattleUnitBase> units = new List<BattleUnitBase>();

        // 自分の中心位置を記録する
        float selfCenterX = _unit.center.x;
        // 進行方向です 敵なら-1 味方なら1を入れる
        float direction = _unitContext.parameter.type == UnitType.Player? 1f: -1f;

        // Keeps opponents on the side this unit travels toward: players go toward +x and any other
        // type toward -x. A product of 0 passes, so units at exactly the same x are kept. Example:
        // a player at x=2 keeps an enemy at 5 (1×3) and drops one at 0 (1×−2).
        foreach (BattleUnitBase unit in GetOhters()) {
            // 進行方向でないのなら処理終了
            if (direction * (unit.center.x - selfCenterX) < 0f) { continue; }
            units.Add(unit);
        }
        // 進行方向の相手のニアユニットを返す
        return GetNearestUnit(units);
    }

    /*
      強制進行方向の地上にいる相手のニアユニット取得
      自分以外の相手軍で、
      このユニットの進行方向に存在して
      地上にいて一番近いユニットを取得します。
     */
    public BattleUnitBase SearchRegularDirectionOnGroundNearestInOthers(bool searchLowestHp = false) {
        // Ground-only variant. With searchLowestHp set, the pick is by HP ratio instead of
        // distance.
        return SearchRegularDirectionNearestInOthers(false, searchLowestHp);
    }

    /*
      強制方向の空中にいる相手のニアユニット取得
      自分以外の相手軍で、
      このユニットの進行方向に存在して
      空中にいて一番近いユニットを取得します。
     */
    public BattleUnitBase SearchRegularDirectionInAirNearestInOthers(bool searchLowestHp = false) {
        return SearchRegularDirectionNearestInOthers(true, searchLowestHp);
    }

    /*
      強制方向の対空した相手のニアユニット取得
      自分以外の相手軍で、
      このユニットの進行方向に存在して
      一番近いユニットを取得します。
     */
    private BattleUnitBase SearchRegularDirectionNearestInOthers(bool isAir, bool searchLowestHp) {
        // Uses the same side-of-travel filter as the parameterless overload, plus a match on each
        // unit's isAir flag. The surviving list goes to GetLowestHpUnit or GetNearestUnit, so an
        // empty list gives null.
        List<BattleUnitBase> units = new List<BattleUnitBase>();

        // 自分の中心位置を記録する
        float selfCenterX = _unit.center.x;
        // 進行方向です 敵なら-1 味方なら1を入れる
        float direction = _unitContext.parameter.type == UnitType.Player? 1f: -1f;

        foreach (BattleUnitBase unit in GetOhters()) {
            // 進行方向でないのなら処理終了
            if (direction * (unit.center.x - selfCenterX) < 0f) { continue; }
            if (unit.unitContext.parameter.isAir != isAir) { continue; }
            units.Add(unit);
        }
        // 進行方向の相手のニアユニットを返す
        if (searchLowestHp)
            return GetLowestHpUnit(units);
        else
            return GetNearestUnit(units);
    }
    
    /*
      対地のニアユニット取得
      自分以外の相手軍で、
      地上の一番近いユニットを取得します。
     */
    public BattleUnitBase SearchOnGroundNearestInOthers() {
        return SearchNearestInOthers(false);
    }

    /*
      対空のニアユニット取得
      自分以外の相手軍で、
      空中の一番近いユニットを取得します。
     */
    public BattleUnitBase SearchInAirNearestInOthers() {
        return SearchNearestInOthers(true);
    }

    /*
      対空した相手のニアユニット取得
      自分以外の相手軍で、
      一番近いユニットを取得します。
     */
    private BattleUnitBase SearchNearestInOthers(bool isAir) {
        // There is no direction filter here: opponents on either side are candidates as long as
        // their isAir flag matches.
        List<BattleUnitBase> units = new List<BattleUnitBase>();

        foreach (BattleUnitBase unit in GetOhters()) {
            if (unit.unitContext.parameter.isAir != isAir) { continue; }
            units.Add(unit);
        }
        // 対空した相手のニアユニットを返す
        return GetNearestUnit(units);
    }
    
    /*
      前方の対地した相手のニアユニット取得
      自分以外の相手軍で、
      スケールによって判断される進行方向の地上にいるユニットのみのうち、
      一番近いユニットを取得します。
     */
    public BattleUnitBase SearchFowardOnGroundNearestInOthers() {
        return SearchFowardNearestInOthers(false);
    }

    /*
      前方の対空した相手のニアユニット取得
      自分以外の相手軍で、
      スケールによって判断される進行方向の空中にいるユニットのみのうち、
      一番近いユニットを取得します。
     */
    public BattleUnitBase SearchFowardInAirNearestInOthers() {
        return SearchFowardNearestInOthers(true);
    }
    
    /*
      前方の対空した相手のニアユニット取得
      自分以外の相手軍で、
      スケールによって判断される進行方向のユニットのみのうち、
      一番近いユニットを取得します。
     */
    private BattleUnitBase SearchFowardNearestInOthers(bool isAir) {
        // Forward comes from the sign of this object's world scale x, so it follows where the unit
        // is currently turned by LookAtUnit or LookAtRegular, not its army. Units at the same x
        // still pass.
        List<BattleUnitBase> units = new List<BattleUnitBase>();

        // 自分の中心位置を記録する
        float selfCenterX = _unit.center.x;
        // 進行方向です スケールの符号から求める
        float direction = Mathf.Sign(transform.lossyScale.x);

        foreach (BattleUnitBase unit in GetOhters()) {
            // 進行方向でないのなら処理終了
            if (direction * (unit.center.x - selfCenterX) < 0f) { continue; }
            if (unit.unitContext.parameter.isAir != isAir) { continue; }
            units.Add(unit);
        }
        // 進行方向の相手のニアユニットを返す
        return GetNearestUnit(units);
    }

    /*
      自分側のニアユニット取得
      味方軍で、一番近いユニットを取得します。
     */
    public BattleUnitBase SearchNearestInOurs() {
        // ニアユニットを返す
        return GetNearestUnit(GetOurs());
    }

    /*
      自分側のHPが最低のユニット取得
      味方軍で、HPが最低のユニットを取得します。
     */
    public BattleUnitBase SearchLowestHpInOurs() {
        // HPの最も低いユニットを返す
        return GetLowestHpUnit(GetOurs());
    }
    
    /*
      自分側の先頭ユニット取得
      味方軍で、先頭ユニットを取得します。
     */
    public BattleUnitBase SearchHeadInOurs(bool isWithoutMe=true) {
        // 補正値 -1ならマイナス方向に進む 1ならプラス方向に進む
        float factor = _unitContext.parameter.type == UnitType.Player? 1f: -1f;
        // The head is the unit furthest along its army's travel. Multiplying x by +1 for players
        // or −1 otherwise turns both cases into one maximum search. Example: players at x 1, 4 and
        // 3 give 4. Ties go to the last enumerated unit, since only a strictly smaller value is
        // skipped. Passing false includes this unit itself, as CanBack does.
        BattleUnitBase headUnit = null;
        float lastHeadX = float.MinValue;
        // 味方ユニットを探索する
        foreach (BattleUnitBase unit in GetOurs()) {
            // 自分自信を入れられたらスキップ
            if (isWithoutMe && unit == _unit) { continue; }
            float headX = factor * unit.center.x;
            //　前回の値より大きくなかったら
            if (headX < lastHeadX) { continue; }
            // 結果に入れる
            headUnit = unit;
            // 前回値
            lastHeadX = headX;
        }
        return headUnit;
    }
    
    /*
      相手側の先頭ユニット取得
      相手軍で、先頭ユニットを取得します。
     */
    public BattleUnitBase SearchHeadInOthers() {
        // 補正値 -1ならマイナス方向に進む 1ならプラス方向に進む
        float factor = _unitContext.parameter.type == UnitType.Player? -1f: 1f;
        // The factor is reversed from SearchHeadInOurs. For a player, the opposing head is the
        // opponent with the smallest x; for any other type it is the one with the largest x.
        BattleUnitBase headUnit = null;
        float lastHeadX = float.MinValue;
        // 相手のユニットを探索する
        foreach (BattleUnitBase unit in GetOhters()) {
            float headX = factor * unit.center.x;
            //　前回の値より大きくなかったら
            if (headX < lastHeadX) { continue; }
            // 結果に入れる
            headUnit = unit;
            // 前回値
            lastHeadX = headX;
        }
        return headUnit;
    }

    /*
      相手側の最後尾のユニット取得
      相手軍で、最後尾のユニットを取得します。
     */
    public BattleUnitBase SearchTailInOthers() {
        // 補正値 -1ならマイナス方向に進む 1ならプラス方向に進む
        float factor = _unitContext.parameter.type == UnitType.Player? -1f: 1f;
        // Mirror of SearchHeadInOthers: it starts from float.MaxValue and keeps the minimum of
        // factor·x. For a player, the tail is therefore the opponent with the largest x. An empty
        // army gives null.
        BattleUnitBase tailUnit = null;
        float lastTailX = float.MaxValue;
        // 相手のユニットを探索する
        foreach (BattleUnitBase unit in GetOhters()) {
            float tailX = factor * unit.center.x;
            //　前回の値より小さくなかったら
            if (tailX > lastTailX) { continue; }
            // 結果に入れる
            tailUnit = unit;
            // 前回値
            lastTailX = tailX;
        }
        return tailUnit;
    }

    /*
      強制方向なターゲットユニットの探索
      強制方向に応じて取得します。
     */
    public BattleUnitBase SearchTargetUnitPreferInAir(bool searchLowestHp = false) {
        // Searches air targets first and searches the ground only when no air target is ahead. The
        // searchLowestHp flag is passed to both searches.
        BattleUnitBase targetUnit = SearchRegularDirectionInAirNearestInOthers(searchLowestHp);
        if (targetUnit == null) {                                            // ターゲットが見つからない場合
            targetUnit = SearchRegularDirectionOnGroundNearestInOthers(searchLowestHp);   // 地上からターゲットを探し直す
        }
        return targetUnit;
    }

    /*
      強制方向なターゲットユニットの探索
      強制方向に応じて取得します。
     */
    public BattleUnitBase SearchTargetUnitPreferOnGround(bool searchLowestHp = false) {
        // Searches ground targets first and falls back to air when none is found.
        BattleUnitBase targetUnit = SearchRegularDirectionOnGroundNearestInOthers(searchLowestHp);
        if (targetUnit == null) {                                           // ターゲットが見つからない場合
            targetUnit = SearchRegularDirectionInAirNearestInOthers(searchLowestHp);    // 空中からターゲットを探し直す
        }
        return targetUnit;
    }

    /*
      地上のみの強制方向なターゲットユニットの探索
      強制方向に応じて取得します。
     */
    public BattleUnitBase SearchTargetUnitOnlyOnGround(bool searchLowestHp = false) {
        return SearchRegularDirectionOnGroundNearestInOthers(searchLowestHp);
    }

    /// <summary>
    /// Returns the nearest opponent on the side of travel, whether in the air or on the ground,
    /// with no HP option.
    /// </summary>
    public BattleUnitBase SearchTargetNearest() {
        return SearchRegularDirectionNearestInOthers();
    }

    /*
      味方ユニット一覧取得
      自身の軍に所属するユニットの一覧を取得します。
     */
    public HashSet<BattleUnitBase> GetOurs() {
        // ユニットの一覧を返す
        return _battleContext.GetOursUnits(_unitContext.parameter.type);
    }

    /*
      相手ユニット一覧取得
      自身以外の軍に所属するユニットの一覧を取得します。
     */
    public HashSet<BattleUnitBase> GetOhters() {
        // ユニットの一覧を返す
        return _battleContext.GetOthersUnits(_unitContext.parameter.type);
    }

    /*
      ユニットを向く
      指定したユニットの方を向きます。
     */
    public void LookAtUnit(BattleUnitBase unit) {
        // Mathf.Sign returns 1 for zero, so a target at the same x makes this unit face +x. Scale
        // y and z are reset to 1.
        float symbol = Mathf.Sign(unit.center.x - _unit.center.x);
        transform.localScale = new Vector3(symbol * 1f, 1f, 1f);
    }

    /*
      強制進行方向を向く
      このユニットの強制進行方向の向きに合わせます。
     */
    public void LookAtRegular() {
        // Faces by army instead of by target: players face +x and others −x. This is the same rule
        // the regular-direction searches use.
        float symbol = _unitContext.parameter.type == UnitType.Player? 1f: -1f;
        transform.localScale = new Vector3(symbol * 1f, 1f, 1f);
    }

    // 近接をしている相手を向く
    public void LookAtNearestOther() {
        // With no opponent, the current facing is left unchanged.
        BattleUnitBase nearestOther = SearchNearestInOthers();
        if (nearestOther == null) { return; }
        LookAtUnit(nearestOther);
    }

    /*
      アニメーター状態を変更する
      指定した状態にアニメーションの状態を変更します。
     */
    public void SetAnimatorState(UnitAnimatorState state) {
        // Triggers fire one-shot transitions, while the integer "state" holds the logical state
        // that GetAnimatorState reads back. ForceIdle and Appear are stored as Idle after their
        // trigger, so GetAnimatorState never returns them. States without a case only set the
        // integer.
        switch(state) {
            case UnitAnimatorState.Damage: {               // ダメージ
                _animator.SetTrigger("damage");
                break;
            }
            case UnitAnimatorState.ForceIdle: {            // 強制待機
                _animator.SetTrigger("idle");
                state = UnitAnimatorState.Idle;            // 待機に上書き
                break;
            }
            case UnitAnimatorState.Die: {                  // 死亡
                _animator.SetTrigger("die");
                break;
            }
            case UnitAnimatorState.Appear: {
                _animator.SetTrigger("appear");
                state = UnitAnimatorState.Idle;            //待機に上書き 
                break;
            }
        }
        _animator.SetInteger("state", (int)state);
    }

    /*
      ダメージで固まっているかチェック
      アニメーターパラメータを確認し、ダメージの途中であれば、trueを返します。
     */
    public bool IsPreserveDamageMotion() {
        // Reads the Animator parameter "damage", the same name SetAnimatorState fires as a trigger
        // for Damage.
        return _animator.GetBool("damage");
    }
    
    /*
      アニメーター状態を取得する
      現在のアニメーターの状態を返します。
     */
    public UnitAnimatorState GetAnimatorState() {
        return (UnitAnimatorState)_animator.GetInteger("state");
    }

    /*
      ダメージの状態かどうか
      ダメージを受けている最中かチェックします。
     */
     public bool IsDamageMotionState() {
         // Covers both Damage and DamageMotion. It reads the integer state, whereas
         // IsPreserveDamageMotion reads the "damage" parameter.
         UnitAnimatorState state = GetAnimatorState();
         return state == UnitAnimatorState.Damage || state == UnitAnimatorState.DamageMotion;
     }

    /*
      後ろに下がれる状態か返します。
      直前にいるユニットの進行方向と逆で、
      距離に所定値以内の場合は、trueとなります。
      ※ 現在は、入力によって直前のユニットを基準に判定するように
         なっていないので、verticalMoveSpeed は未使用となります。
     */
    public bool CanBack() {
        // 相手がいない場合
        if (GetOhters().Count == 0) { return false; }

        // With walls on, a player whose collider left edge is within wallColisionEpsilon of the
        // stage's left side cannot back off; other types are checked against the right side.
        // Example: center 1.0 and width 0.4 give a left edge of 0.8. With a left side at 0.5 and
        // epsilon 0.4, the limit is 0.9, so the result is false.
        if (_battleStage.enabledWall) {
            if (_unitContext.parameter.type == UnitType.Player) {
                // 左端を超えて、さらに後ろにいけないようにする
                float enemyLeftX = _unit.center.x - (_unit.boxCollider2D.size.x / 2);
                if (enemyLeftX < _battleStage.leftSidePosition.x + _setting.wallColisionEpsilon) { return false; }
            }
            else {
                // 右端を超えて、さらに後ろにいけないようにする
                float enemyRightX = _unit.center.x + (_unit.boxCollider2D.size.x / 2);
                // Past the wall checks, backing off is allowed only when this unit is within
                // canBackHeadDistance on x of its army's head, searched with this unit included.
                // If this unit is the head, the distance is 0, so the result is true whenever that
                // setting is positive.
                if (_battleStage.rightSidePosition.x - _setting.wallColisionEpsilon < enemyRightX) { return false; }
            }
        }

        // 先頭ユニットを取得する
        BattleUnitBase headUnit = _unit.helper.SearchHeadInOurs(false);

        // 先頭ユニットがいないのなら処理終了
        if (headUnit == null) { return false; }
        // 先頭ユニットとの距離が所定値以内なら
        return Mathf.Abs(headUnit.center.x - _unit.center.x) < _battleContext.setting.AI.canBackHeadDistance;
    }
    
    /*
      ダメージを与える
      このユニットが、指定したターゲットユニットにダメージを与えます。
     */
    public int DealDamage(AttackRangeTrigger trigger) {
        // trigger.unit is the attacker. A dead receiver takes no more damage unless overkill mode
        // is on, and with no opponents nothing is dealt. Both cases return 0 with no text, notices
        // or records.
        if (_unitContext.parameter.isDead && ! _unitContext.parameter.isOverkillMode) { return 0; }
        // 相手がいない場合は終了
        if (GetOhters().Count == 0) { return 0; }

        // ダメージデータを作る
        DamageData damageData = CalculateDamage(trigger);

        // 攻撃してきたユニット
        BattleUnitContext attackUnitContext = trigger.unit.unitContext;
        // Order matters: the attacker's effects adjust the raw result first, then this unit's
        // receiving effects adjust that. Debug fixed values then replace the total.
        damageData = attackUnitContext.ApplyDealDamageEffect(damageData, trigger, _unit);                           // 与えるダメージの計算
        damageData = _unitContext.ApplyDealedDamageEffect(damageData, trigger);              // 受けるダメージの計算
        // A receive-fixed debug value on this unit wins over the attacker's give-fixed value; only
        // one is applied.
        if (_unitContext.parameter.DebugStatus.ReceiveFixedDamage != null) {
            int fixedDamage = _unitContext.parameter.DebugStatus.ReceiveFixedDamage.GetValue();
            damageData.damage = fixedDamage;
        }
        else if (attackUnitContext.parameter.DebugStatus.GiveFixedDamage != null) {
            int fixedDamage = attackUnitContext.parameter.DebugStatus.GiveFixedDamage.GetValue();
            damageData.damage = fixedDamage;
        }

        // 計算したダメージを与える
        _unitContext.UpdateHp(-damageData.damage);

        // ダメージテキスト表示
        ShowDamageText(damageData);

        // ダメージを受ける事の通知
        _unitContext.NoticeDealedDamage();

        // ダメージを与える事の通知
        attackUnitContext.NoticeDealDamage();
        
        // 各データ等を記録する
        recordAttackData(trigger, damageData.damage);

        // The returned value is the one already subtracted from HP, shown and recorded.
        return damageData.damage;
    }
    
    /*
      攻撃による与えるダメージを計算します。
     */
    private DamageData CalculateDamage(AttackRangeTrigger trigger) {
        return CalculateDamage(trigger.unit, trigger.attackFactor, trigger.attackAttribute);
    }
    
    /*
      攻撃によるバトル情報等を記録する
     */
    private void recordAttackData(AttackRangeTrigger trigger, int damage) {

        // When the hit unit is an enemy, the attacker's attack type is stored as the last one. A
        // strictly larger hit sets a new maxDamage and starts the capture coroutine on this
        // component; equal hits do not. For any other side, the attacker is kept as the last enemy
        // to attack.
        if (_unit.unitContext.parameter.type == UnitType.Enemy) {
            _battleContext.endData.lastAttackType = trigger.unit.unitContext.parameter.attackType;
            if (damage > _battleContext.endData.maxDamage) {
                _battleContext.endData.maxDamage = damage;
                StartCoroutine(_battleContext.captureDamage(damage));
            }
        } else {
            _battleContext.endData.lastAttackEnemyUnit = trigger.unit;
        }
    }
    
    /*
      ダメージを計算します。
      バトルユニットに対して、指定した攻撃倍率と属性で与える
      ダメージを計算し、計算したダメージとダメージテキストの種類を
      返します。該当するデータがない場合はダメージ0となります。
     */
    public DamageData CalculateDamage(BattleUnitBase attacker, float attackFactor, UnitBattleAttribute attackAttribute) {
        // Despite its name, this holds this receiving unit's initial parameters. Its attribute
        // becomes the column index into attributeFactorMap.
        BattleUnitParameter attackerInitialParameter = _unitContext.initialParameter;   // ユニットの初期パラメータ
        BattleUnitRuntimeParameter unitParameter = _unitContext.parameter;              // ユニットのランタイムパラメータ
        BattleUnitRuntimeParameter attackerParameter = attacker.unitContext.parameter;  // 与えるユニットのランタイムパラメータ

        // STEP1：攻撃側の攻撃力 - 受ける側の防御力 を計算
        float attackerAttack = attacker.unitContext.GetEffectiveAttack(attackAttribute);        // 与えるダメージ
        float hit = _unitContext.GetEffectiveDefence(attackAttribute);                          // 受けるダメージ
        // Worked example with attack 100, attackFactor 1 and defence 50: base is 100×0.11 +
        // 100×0.11×1 = 22, cut is 50×0.22 = 11, and subtraction is 11. attackFactor appears again
        // in the final product, so it counts twice.
        float baseDamage = attackerAttack * 0.11f + attackerAttack * 0.11f * attackFactor;      // 基本ダメージ + 必殺ゲージに応じた攻撃力上昇
        float cut = hit * 0.22f;                                                                // 受けるダメージの計算
        float subtractionDamge = baseDamage - cut;                                              // 最終的な与えるダメージ

        // 値がマイナスの計算値はマイナスにならないように
        if (subtractionDamge <= _setting.damageMaxWhenValueIsMinus) {
            // Any result at or below damageMaxWhenValueIsMinus, negatives included, is replaced by
            // a random float between the min and max settings. Next, Random.Range with int
            // arguments excludes 12, so the spread is 1.0 or 1.1. The combo bonus uses this
            // receiving unit's combo count: combo 5 with comboDamageFactor 0.02 gives 1.1.
            subtractionDamge = UnityEngine.Random.Range(_setting.damageMinWhenValueIsMinus, _setting.damageMaxWhenValueIsMinus);
        }

        // STEP2：ダメージのブレ 計算(10 ~ 11)
        float fractural = UnityEngine.Random.Range(10, 12) / 10f;

        // STEP3：コンボボーナス計算 (ダメージ x コンボ補正値 x 属性補正)
        float combo = 1f + unitParameter.combo * _setting.comboDamageFactor;

        // STEP4：属性補正 x 相性補正
        float attributeFactor = attributeFactorMap[(int)attackAttribute, (int)attackerInitialParameter.attribute];

        // The map row is the attack's attribute and the column is this unit's attribute; the table
        // value only chooses the case. Above 1 (row 1, column 3 = 2) gives UpDamage with
        // attributeWeekFactor. Below 1 (row 1, column 2 = 0.5) gives DownDamage with
        // attributeStrongFactor. Exactly 1 keeps factor 1 and Normal text.
        DamageTextType textType;
        if (attributeFactor > 1) {               // 自分が弱点の場合
            textType = DamageTextType.UpDamage;
            attributeFactor = _setting.attributeWeekFactor;
        } else if (attributeFactor < 1) {        // 自分が有効の場合
            textType = DamageTextType.DownDamage;
            attributeFactor = _setting.attributeStrongFactor;
        } else {                                 // 普通の場合
            textType = DamageTextType.Normal;
        }

        // STEP 5－無：スキルによる補正倍率
        float skillDamageFactor = attacker.skillDamageFactor;

        // STEP 5－有：（攻撃側の攻撃力 / 100 x 回避率）
        float basedDamage = attackerAttack * _setting.baseDamageFactor;

        // STEP6：攻撃側の攻撃力
        float resultDamage = (subtractionDamge * fractural * skillDamageFactor * attackFactor) + basedDamage;
        // The sum (subtraction × spread × skill factor × attackFactor) + attack × baseDamageFactor
        // is bent by alpha·(x/alpha)^beta. With beta 1 it is unchanged; below 1, large hits are
        // flattened. Example: alpha 100, beta 0.5 and x 400 give 100×2 = 200.
        resultDamage = _setting.damageCoefficientAlpha * Mathf.Pow(resultDamage / _setting.damageCoefficientAlpha, _setting.damageCoefficientBeta);     // 係数での補正
        // Combo and attribute factors multiply after the curve, so they scale the curved value
        // linearly.
        resultDamage = resultDamage * combo * attributeFactor;
        
        // STEP7：クリティカル計算 (SetUpping)
        if (RandomUtility.IsHitPercent(attacker.unitContext.GetEffectiveCriticalProbability())) {
            // 確率発生なので検知できたら内部でクリティカルダメージと特殊ダメージを見てダメージ計算をします。
            float criticalDamageFactor = _battleContext.setting.AI.criticalDamageFactor+attacker.unitContext.parameter.criticalPowerUp / 100;
            // クリティカル倍率は基本倍率の2倍まで
            if (_battleContext.setting.AI.criticalDamageFactor * 2f < criticalDamageFactor) {
                // The critical multiplier is the setting plus the attacker's criticalPowerUp/100,
                // capped at twice the setting. Example: a setting of 1.5 with criticalPowerUp 200
                // gives 3.5, which is cut to 3.0.
                criticalDamageFactor = _battleContext.setting.AI.criticalDamageFactor * 2f;
            }
            resultDamage *= criticalDamageFactor;
            // A critical replaces any attribute-based text type with Critical.
            textType = DamageTextType.Critical;
        }

        // STEP8：対人戦補正計算
        if (_battleContext.battleType == BattleType.Pvp) {
            // PvP halves the total after any critical.
            resultDamage *= 0.5f;
        }

        // 現在戦闘で与えたダメージを与える
        attacker.unitContext.parameter.damageDealt += resultDamage;

        // The attacker's damageDealt grows by this value before DealDamage applies effects or
        // debug overrides, and also whenever CalculateDamage is called directly.
        return new DamageData(resultDamage, textType);
    }
    
    /*
      状態異常を与える
      指定した状態異常を与えます。既に状態異常の場合は、与えません。
     */
    public void DealBadStatus(AttackRangeTrigger trigger) {

        // Exits on None, on an existing status, or on protection. It then builds resistance and
        // hit chance, caps each at 1, and clamps their difference to 0–1 as the roll chance.
        BadStatus status = trigger.badStatus;
        if (status == BadStatus.None) { return; }

        // 既に状態異常の場合
        if (_unitContext.parameter.badStatus != null) { return; }

        // 状態異常無効化のスキルなどを使用している場合
        if (_unitContext.IsProtectBadStatus()) { return; }

        // 相手の耐性確認
        float targetResistance = BattlePageSetting.BadStatusSetting.resistanceFactors[(int)_unitContext.parameter.GetResistance(status)];
        // The per-status skill values are treated as percents: resistance gains
        // targetResistSkill/100 and the hit chance gains hitSkill/100. A status without a case
        // leaves both at 0.
        float targetResistSkill = 0;
        float hitSkill = 0;
        switch (status) {
            case BadStatus.Poison: {
                targetResistSkill = _unitContext.parameter.defBadStatusPoison;
                hitSkill = trigger.unit.unitContext.parameter.addBadStatusPoison;
                break;
            }
            case BadStatus.Paralysis: {
                targetResistSkill = _unitContext.parameter.defBadStatusPalsy;
                hitSkill = trigger.unit.unitContext.parameter.addBadStatusPalsy;
                break;
            }
            case BadStatus.Curse: {
                targetResistSkill = _unitContext.parameter.defBadStatusCurse;
                hitSkill = trigger.unit.unitContext.parameter.addBadStatusCurse;
                break;
            }
            case BadStatus.Petrifaction: {
                targetResistSkill = _unitContext.parameter.defBadStatusPetrifaction;
                hitSkill = trigger.unit.unitContext.parameter.addBadStatusPetrifaction;
                break;
            }
            case BadStatus.Blindness: {
                targetResistSkill = _unitContext.parameter.defBadStatusBlind;
                hitSkill = trigger.unit.unitContext.parameter.addBadStatusBlind;
                break;
            }
            case BadStatus.Silence: {
                targetResistSkill = _unitContext.parameter.defBadStatusSilent;
                hitSkill = trigger.unit.unitContext.parameter.addBadStatusSilent;
                break;
            }
        }
        // Example: resistance factor 0.2 plus defence skill 10 gives 0.3. It is capped at 1 before
        // this unit's resistance effects adjust it, so those effects can still move it.
        targetResistance += targetResistSkill / 100;
        if (targetResistance > 1f) {
            targetResistance = 1f;
        }

        targetResistance = _unitContext.ApplyBadStatusResistanceFactorEffect(targetResistance, status);     // 状態異常発生の影響を確率補正
        
        // 攻撃側の命中度合い
        float hit = trigger.badStatusProbability;
        // Example: trigger probability 0.5 plus attack skill 20 gives 0.7. It is capped at 1
        // before the attacker's probability effects adjust it.
        hit += hitSkill / 100;
        if (hit > 1f) {
            hit = 1f;
        }

        hit = trigger.unit.unitContext.ApplyBadStatusProbabilityEffect(hit, status);     // 状態異常発生の影響を確率補正

        // 最終的な命中確率
        float probability = Mathf.Clamp(hit - targetResistance, 0f, 1f);
        // Example: 0.7 − 0.3 = 0.4 is the chance passed to the roll; any negative difference
        // becomes 0.
        if ( ! RandomUtility.IsHitPercent(probability)) { return; }
        DealBadStatus(status, trigger.unit);
    }
    
    /*
      状態異常を相手から受ける設定をします。
      指定した状態異常のデバフ演出の再生、音の再生などを行います。
     */
    public void DealBadStatus(BadStatus badStatus, BattleUnitBase attacker) {
        // Relies on the single-argument overload having stored a status component, because the
        // attacker effect is applied to parameter.badStatus straight after. The trigger path has
        // already ruled out None.
        DealBadStatus(badStatus);
        _unitContext.parameter.badStatus.ApplyAttackerEffect(attacker);
    }
    
    /*
      状態異常を受ける設定をします。
      指定した状態異常のデバフ演出の再生、音の再生などを行います。
     */
    public void DealBadStatus(BadStatus badStatus) {
        // Adds a new status component to this GameObject and stores it as the unit's single
        // current status. No existing-status check is made here: DealBadStatus(trigger) returns
        // early when a status exists, and DealDebugBadStatus force-finishes it first. None matches
        // no case and changes nothing.
        switch (badStatus) {
            case BadStatus.Poison: {
                _unitContext.parameter.badStatus = gameObject.AddComponent<PoisonStatus>();
                break;
            }
            case BadStatus.Paralysis: {
                _unitContext.parameter.badStatus = gameObject.AddComponent<ParalysisStatus>();
                break;
            }
            case BadStatus.Curse: {
                _unitContext.parameter.badStatus = gameObject.AddComponent<CurseStatus>();
                break;
            }
            case BadStatus.Petrifaction: {
                _unitContext.parameter.badStatus = gameObject.AddComponent<PetrifactionStatus>();
                break;
            }
            case BadStatus.Blindness: {
                _unitContext.parameter.badStatus = gameObject.AddComponent<BlindnessStatus>();
                break;
            }
            case BadStatus.Silence: {
                _unitContext.parameter.badStatus = gameObject.AddComponent<SilenceStatus>();
                break;
            }
        }
    }
    
    /*
      デバッグ状態異常を受ける設定をします。
      指定した状態異常のデバフ演出の再生、音の再生などを行います。
     */
    public void DealDebugBadStatus(BadStatus badStatus) {
        if (_unitContext.parameter.badStatus != null) {
            _unitContext.parameter.badStatus.ForceFinish();
        }
        DealBadStatus(badStatus);
    }
    
    /*
      デバッグ状態をセットする
     */
    public void ApplyDebugStatus(DebugStatus debugStatus) {
        // Each case adds a component and stores it on the parameter's DebugStatus, where
        // ReleaseDebugStatus finds it. The two gauge cases also fill their gauge once, through
        // UpdateSkillCount or UpdateUltraSkillPower.
        switch (debugStatus) {
            case DebugStatus.Unrivaled: {
                _unitContext.parameter.DebugStatus.Unrivaled =
                gameObject.AddComponent<UnrivaledStatus>();
                break;
            }
            case DebugStatus.SkillGaugeMax: {
                    // ゲージを満タンにしておく
                    _unitContext.UpdateSkillCount(10);
                    _unitContext.parameter.DebugStatus.SkillGaugeMax =
                    gameObject.AddComponent<SkillGaugeMaxStatus>();
                    break;
                }
            case DebugStatus.SpecialGaugeMax: {
                    // ゲージを満タンにしておく
                    _unitContext.UpdateUltraSkillPower(10.0f);
                    // もし必殺ゲージ奥義を保持していない可能性がある場合は
                    // キャラをロードする際に現在の必殺スキルの段階をみれば判定できる
                    _unitContext.parameter.DebugStatus.SpecialGaugeMax =
                        gameObject.AddComponent<SpecialGaugeMaxStatus>();
                    break;
                }
            case DebugStatus.GiveHitInvalid: {
                    _unitContext.parameter.DebugStatus.GiveHitInvalid =
                        gameObject.AddComponent<GiveHitInvalidStatus>();
                    break;
                }
            case DebugStatus.ReceiveHitInvalid: {
                    _unitContext.parameter.DebugStatus.ReceiveHitInvalid =
                        gameObject.AddComponent<ReceiveHitInvalidStatus>();
                    break;
                }
        }
    }

    /*
      デバッグ状態をセットする
      整数値付き
     */
    public void ApplyDebugStatus(DebugStatus debugStatus, int fixedValue) {
        // The fixed-damage variants also store the integer. DealDamage later reads it with
        // GetValue and substitutes it for the computed damage.
        switch (debugStatus) {
            case DebugStatus.GiveFixedDamage: {
                _unitContext.parameter.DebugStatus.GiveFixedDamage =
                    gameObject.AddComponent<GiveFixedDamageStatus>();
                _unitContext.parameter.DebugStatus.GiveFixedDamage.SetValue(fixedValue);
                break;
            }
            case DebugStatus.ReceiveFixedDamage: {
                _unitContext.parameter.DebugStatus.ReceiveFixedDamage =
                    gameObject.AddComponent<ReceiveFixedDamageStatus>();
                _unitContext.parameter.DebugStatus.ReceiveFixedDamage.SetValue(fixedValue);
                break;
            }
        }
    }

    /*
      デバッグ状態を解除する
     */
    public void ReleaseDebugStatus(DebugStatus debugStatus) {
        // Ends the stored component with ForcingFinish. It expects the matching ApplyDebugStatus
        // call to have stored that component first.
        switch (debugStatus) {
            case DebugStatus.Unrivaled: {
                    _unitContext.parameter.DebugStatus.Unrivaled.ForcingFinish();
                    break;
                }
            case DebugStatus.SkillGaugeMax: {
                    _unitContext.parameter.DebugStatus.SkillGaugeMax.ForcingFinish();
                    break;
                }
            case DebugStatus.SpecialGaugeMax: {
                    _unitContext.parameter.DebugStatus.SpecialGaugeMax.ForcingFinish();
                    break;
                }
            case DebugStatus.GiveFixedDamage: {
                    _unitContext.parameter.DebugStatus.GiveFixedDamage.ForcingFinish();
                    break;
                }
            case DebugStatus.ReceiveFixedDamage: {
                    _unitContext.parameter.DebugStatus.ReceiveFixedDamage.ForcingFinish();
                    break;
                }
            case DebugStatus.GiveHitInvalid: {
                    _unitContext.parameter.DebugStatus.GiveHitInvalid.ForcingFinish();
                    break;
                }
            case DebugStatus.ReceiveHitInvalid: {
                    _unitContext.parameter.DebugStatus.ReceiveHitInvalid.ForcingFinish();
                    break;
                }
        }
    }
    
    /*
      ダメージドロップアイテムを抽選する
      アイテム情報をバトルコンテキストに保存します。
     */
    public void DrawDamageDropItem() {

        // パワー回復アイテムの抽選
        DrawDropPowerRecoveryItem();

        // オール必殺技ゲージ回復アイテムの抽選
        DrawDropAllPowerRecoveryItem();

        // HP回復アイテムの抽選
        DrawDropHpRecoveryItem();

        // フィーバータイム開始アイテムの抽選
        if (_battleContext.battleType == BattleType.Competition) {
            // The fever-item draw happens only in Competition battles; the other three draws run
            // in every battle type.
            DrawDropFeverTimeItem();
        }
    }

    /*
      敵死亡時ドロップアイテムを抽選する
      アイテム情報をバトルコンテキストに保存します。
     */
    public void DrawEnemyDeadDropItem() {

        // パワー回復アイテムを必ずドロップするようにする
        DropPowerRecoveryItem();

        // オール必殺技ゲージ回復アイテムの抽選
        DrawDropAllPowerRecoveryItem();

        // HP回復アイテムの抽選
        DrawDropHpRecoveryItem();

        // ユニット撃破報酬アイテムの抽選
        DrawKillRewardItem();
    }

    /*
      プレイヤー側のユニットが死亡した時のドロップアイテム処理
     */
    public void PlayerDeadDropItem() {
        // Unlike the lottery in DrawDropAllPowerRecoveryItem, a player-side death always adds one
        // all-power item.
        _unitContext.parameter.allPowerRecoveryItemCount += 1;
    }

    /*
      パワー回復アイテムを抽選します。
     */
    private void DrawDropPowerRecoveryItem() {

        // コンボ数が 0 の場合は処理終了
        if (_unitContext.parameter.combo == 0) { return; }
        // 抽選に外れた場合は処理終了
        if ( ! RandomUtility.IsHitPercent(_battleContext.runtimeSetting.powerItemDropProbability)) { return; }
        // ドロップさせる
        DropPowerRecoveryItem();
    }
    
    /*
      オール必殺技ゲージ回復アイテムを抽選します。
     */
    private void DrawDropAllPowerRecoveryItem() {

        // 抽選に外れた場合は処理終了
        if ( ! RandomUtility.IsHitPercent(_battleContext.runtimeSetting.allPowerItemDropProbability)) { return; }
        // ドロップさせる
        _unitContext.parameter.allPowerRecoveryItemCount += 1;
    }

    /*
      HP回復アイテムを抽選します。
     */
    private void DrawDropHpRecoveryItem() {

        // 抽選に外れた場合は処理終了
        if ( ! RandomUtility.IsHitPercent(_battleContext.runtimeSetting.hpItemDropProbability)) { return; }
        // ドロップさせる
        _unitContext.parameter.hpRecoveryItemCount++;
    }
    
    /*
      パワー回復アイテムをドロップさせる
     */
    private void DropPowerRecoveryItem() {
        // The amount is combo × powerItemDropComboFactor rounded up, then capped at
        // powerItemDropMax. Example: combo 7 with factor 0.5 gives 3.5, rounded to 4; with a max
        // of 3, it adds 3. Combo 0 adds nothing, which is what DrawEnemyDeadDropItem's
        // unconditional call gives at zero combo.
        DropItemSetting setting = _battleContext.setting.dropItem;
        // コンボ数に係数を掛けた値をドロップ量にする
        int dropCount = (int)Mathf.Ceil(_unitContext.parameter.combo * setting.powerItemDropComboFactor);

        // ステータスのドロップ数に追加します。ドロップ最大数の値に収めます
        _unitContext.parameter.powerRecoveryItemCount += Mathf.Min(setting.powerItemDropMax, dropCount);
    }

    /*
     * ブレイク時のパワー回復アイテムをドロップさせる
     */
    public void DropPowerRecoveryItemForBreak() {
        // Adds the fixed break amount from settings, independent of combo.
        DropItemSetting setting = _battleContext.setting.dropItem;
        _unitContext.parameter.powerRecoveryItemCount += setting.powerRecoveryBreak;
    }

    /*
      フィーバータイム開始アイテムを抽選します。
     */
    private void DrawDropFeverTimeItem() {

        // フィーバータイム中または、既に所持している場合は処理終了
        if (_unitContext.parameter.feverTimeItemCount > 0 || _battleContext.isFeverTime) { return; }
        // 抽選に外れた場合は処理終了
        if ( ! RandomUtility.IsHitPercent(_battleContext.runtimeSetting.feverTimeProbability)) { return; }

        // ドロップさせる
        DropAFeverItem();
    }
    
    /*
      フィーバータイム開始アイテムを1個ドロップさせる
     */
    private void DropAFeverItem() {
        // canDropFeverItem is one flag on the shared battle context. Clearing it stops every unit
        // in that context from dropping another fever item until it is set again.
        // DrawDropFeverTimeItem also refuses during fever time or while this unit already holds
        // one.
        if ( ! _battleContext.canDropFeverItem) { return; }
        // 抽選するの拒否
        _battleContext.canDropFeverItem = false;
        // 個数加算
        _unitContext.parameter.feverTimeItemCount += 1;
        Debug.Log("BattleUnitHelper Can Drop A FeverTime Item");
    }

    /*
      ユニット撃破報酬アイテムを抽選します。
     */
    private void DrawKillRewardItem() {

        // 称号ドロップアイテム情報を設定する
        ItemData[] dropItems;
        // The unit's own drop list wins; the battle's current list is used only when the unit's
        // list is null or empty.
        if (ArrayUtility.IsNullOrEmpty(_unitContext.initialParameter.dropItems)) {
            dropItems = _battleContext.currentDropItems;       // 現在のバトルのドロップアイテムを設定する
        } else {
            dropItems = _unitContext.initialParameter.dropItems;
        }

        // ドロップアイテムが設定されていない場合は終了
        if (dropItems == null) { return; }

        // ドロップ率の抽選
        float random = UnityEngine.Random.value;

        // ドロップするアイテム
        ItemData decideDropItem = null;

        // ランダムに抽選
        foreach(ItemData item in dropItems) {
            // Cumulative lottery: one random value walks the list, subtracting each rate it
            // passes. Example: rates 0.1 and 0.2 with random 0.25 give 0.15 after the first item;
            // 0.15 < 0.2, so the second drops. Already-obtained drop ids are skipped without using
            // up their rate. If the rates reached sum to no more than random, nothing drops.
            if(_battleContext.endData.getDropItems.ContainsKey(item.dropItemMstId)) {
                continue;
            }

            if (random < item.dropRate) {
                // ドロップ決定
                decideDropItem = item;
                break;
            } else {
                // 次回以降の抽選のためにドロップ率の減産
                random -= item.dropRate;
            }
        }

        if (decideDropItem == null) { return; }

        // ドロップ情報を記録
        _battleContext.endData.getDropItems[decideDropItem.dropItemMstId] = decideDropItem;
        // ドロップさせる
        _unitContext.parameter.killRewardItemCount ++;
    }
    
    /*
      ダメージテキストを表示します。
     */
    public void ShowDamageText(int damageValue, DamageTextType type) {

        // The enum value indexes damageTypeSettings directly, so the array order must follow
        // DamageTextType. The same setting drives both the popup and the sound.
        DamageTypeSetting damageTypeSetting = DamageTextSetting.damageTypeSettings[(int)type];

        // ダメージの表示演出を実行
         _unit.effect.ShowDamageText(damageValue, damageTypeSetting);

        // ダメージ音の再生
        _unit.sound.PlayDamageTypeSound(damageTypeSetting);
    }
    
    /*
      ダメージテキストを表示します。
     */
    public void ShowDamageText(DamageData damageData) {
        // Forwards the damage value and text type held in DamageData.
        ShowDamageText(damageData.damage, damageData.textType);
    }
    
    /*
      ダメージテキストを表示します。
     */
    public void ShowDamageText(DamageTextType type) {

        // Text-type-only variant: it shows the type's effect and sound with no number.
        DamageTypeSetting damageTypeSetting = DamageTextSetting.damageTypeSettings[(int)type];

        // ダメージの表示演出を実行
        _unit.effect.ShowDamageText(damageTypeSetting);

        // ダメージ音の再生
        _unit.sound.PlayDamageTypeSound(damageTypeSetting);
    }

    /*
      # Vector3のx軸における2点間の角度

      Unityには2点間の角度を調べる関数やメソッドがありますが
      何故か XZ 軸上の2点間の角度を調べるものしかありませんでした。

      @param {Vector3} from 点A
      @param {Vector3} to   点B
      @return {float} 角度
     */
     public float CalculateAngleOfXAxis(Vector3 from, Vector3 to) {
        // 2点間のベクトルを求める
        Vector3 diff = to - from ;
        // z is zeroed so only the x/y offset counts. Vector3.Angle is unsigned, and each branch
        // measures against the horizontal direction on the target's side, so the result lies
        // between 0 and 90 degrees. For example, (1,1) and (−1,1) both give 45.
        diff.z = 0;

        // ベクトル x の符号から角度を計算（範囲:-180～180）
        if (diff.x >= 0) {
            return Vector3.Angle(Vector3.right, diff);
        } else {
            return Vector3.Angle(diff, Vector3.left);
        }
     }

    /*
      ユニットを破棄
      ユニットの破棄の通知をし、オブジェクトを無効化します。
     */
    public void DestroyUnit() {
        // The destroy notice goes out while the GameObject is still active. SetActive(false) then
        // hides it and stops coroutines running on its components, such as a capture started by
        // recordAttackData.
        _unitContext.NoticeDestroy();             // 破棄の通知   
        gameObject.SetActive(false);              // オブジェクトの無効化    
    }

    /*
      強制進行方向にいるかどうか
      自分から見て、指定したユニットが進行方向にいればtrue派返します
    */
    public bool IsRegularDirectionForward(BattleUnitBase unit) {
        // 進行方向です 敵なら-1 味方なら1を入れる
        float direction = _unitContext.parameter.type == UnitType.Player? 1f: -1f;

        // The test is strictly greater than zero, so a unit at exactly the same x is not forward
        // here, although the regular-direction searches keep such units.
        return direction * (unit.center.x - _unit.center.x) > 0f;
    }

    /*
      ターゲットとして強制進行方向にいるユニットを取得する
      現在のターゲットが強制進行方向にいない場合は nyull となります。
     */
    public BattleUnitBase GetCurrentTargetUnitAtRegular() {

        // 現在のターゲットユニットを取得する
        BattleUnitBase targetUnit = _battleContext.currentTargetUnit;
        // Reads the target shared on the battle context, not one chosen by this helper.
        // GetCurrentTargetUnit returns the same value without the direction check.
        if (targetUnit == null) { return null; }

        // ターゲットが正面にいない場合は nullを返す
        if ( ! IsRegularDirectionForward(targetUnit)) { return null; }
        
        // ターゲットを返す
        return targetUnit;
    }

    /*
      ターゲットとしているユニットを取得する
     */
    public BattleUnitBase GetCurrentTargetUnit() {

        // 現在のターゲットユニットを取得する
        BattleUnitBase targetUnit = _battleContext.currentTargetUnit;
        
        //  nullを返す
        if (targetUnit == null) { return null; }

        // ターゲットを返す
        return targetUnit;
    }
}
