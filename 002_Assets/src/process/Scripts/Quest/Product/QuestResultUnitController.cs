/*
 * Shows one unit's card on the quest result screen: skill-use counts, a background that depends on
 * whether the unit is a partner, the unit model found in the battle party, and an exp bar that
 * animates from the level before the quest to the level after it. Init must run first, because it
 * stores the model that every other method reads. StartAnimation then starts a chain in which each
 * one-second tween fills the bar for one level, and its completion handler raises _currentLevel
 * and starts the next tween until unitLevel is reached, then calls the stored callback.
 * ForceFinishAnimation stops the chain and jumps straight to the final state. A negative beforeExp
 * or beforeLevel means there is nothing to animate, so the card shows the final level with a full
 * bar.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class QuestResultUnitController : MonoBehaviour
{
    public GameObject pivot;
    public UILabel levelLabel;
    public UISprite background;
    public GameObject skillUseCount;
    public UILabel skillLabel;
    public UILabel ultraSkillLabel;
    public UISlider expSlider;
    public GameObject upIcon;
    public UILabel upExpLabel;

    public UILabel maxLabel;

    private UnitEffectModel _model = null;
    private Int32 _currentLevel = 0;
    private Boolean _isPlayingAnimation = false;
    private System.Action _onFinishAnimation = null;
    private GameObject _player = null;
    /// <summary>
    /// Set only while scanning non-null party entries, so it stays false when battle.partyUnit
    /// holds none.
    /// </summary>
    private Boolean _isEmpty = false;

    public Boolean IsEmpty() { return this._isEmpty; }
    public int GetUnitMasterId()
    {

        // Reads the model stored by Init, so calling this before Init throws a
        // NullReferenceException.
        return _model.unitMstId;

    }

    public void Init(BattleDataModel battle, UnitEffectModel unit)
    {
        _model = unit;
        // The [ffd11b]...[-] pair is NGUI colour markup, which colours only the count.
        this.skillLabel.text = "[ffd11b]"+_model.superSkillCount+ "[-]";
        this.ultraSkillLabel.text = "[ffd11b]" + _model.esotericSkillCount + "[-]";
        // 自分か助っ人かでデザイン変える
        this.background.spriteName = unit.isPartnerUnit ? "02lv_bg_friend" : "02lv_bg";
        // このユーザのユニットモデルを表示する
        GameObject unitObj = null;
        foreach (PartyUnitDetailModel party in battle.partyUnit)
        {
            if (party == null) continue;
            // Gets the same value on every non-null entry: true when the unit has master id 0.
            this._isEmpty = unit.unitMstId==0;
            // Both the master id and the data id must match, so two copies of the same unit are
            // told apart by their data id.
            if (unit.unitMstId == party.unitMstId && unit.unitDataId == party.unitDataId)
            {
                unitObj = AssetbundleListModel.getAssetBundle<GameObject>(party.category, party.name, false);
                break;
            }
        }
        // ユニットを表示
        if (unitObj != null)
        {
            Transform childTransform = this.pivot.transform;
            // The model is parented under pivot, reset, and simplified for display.
            this._player = GameObjectUtility.AddChild(this.pivot, unitObj, childTransform);
            GameObjectUtility.Reset(_player);
            UIControllerUtility.SimplifyUnitObject(_player, true);
        }
        // A negative before value means there is no earlier state to show, so the final level is
        // shown at once.
        if (unit.beforeExp < 0 || unit.beforeLevel < 0)
        {
            if (_model.unitLevel==_model.unitLevelMax)
            {
                maxLabel.enabled = true;
            }
            // For level 12 of 50, this renders a coloured "12" with "/50" on the next line.
            this.levelLabel.text = "[ffd11b]" + unit.unitLevel + "[-]\n/" + unit.unitLevelMax;
            this.expSlider.value = 1.0f;
        }
        else
        {
            // 現在のレベルとユニットの画像は固定 
            this.levelLabel.text = "[ffd11b]" + _model.beforeLevel + "[-]\n/" + _model.unitLevelMax;
            _currentLevel = _model.beforeLevel;
            // _currentLevel must be set first, because ComputeExpPt measures progress within that
            // level.
            this.expSlider.value = this.ComputeExpPt(unit, 0);
        }
    }

    /// <summary>
    /// Returns the fraction of _currentLevel's exp span that beforeExpRaw plus exp reaches. For
    /// example, with table values of 100 at level 5 and 300 at level 6, beforeExpRaw 150 and exp
    /// 100: need = 200, have = 150, result 0.75. The result is not clamped, so it can exceed 1 when
    /// exp passes the next level.
    /// </summary>
    private float ComputeExpPt(UnitEffectModel unit, int exp)
    {
        Int32 level = this._currentLevel + 1;
        Int32 next = GetExpByRankLevel(unit.unitLevelRank, level);
        Int32 current = GetExpByRankLevel(unit.unitLevelRank,  _currentLevel);
        Int32 need = next - current;
        Int32 have = unit.beforeExpRaw + exp - current;
        float pt =  (float)have / (float)need;
        return pt;
    }

    private Int32 GetExpByRankLevel(int rank, int level)
    {
        // When the level table is not loaded this returns 0, so both ends of the span become 0.
        LevelMstListModel levelModel = Singleton<DataBase>.Instance.GetModel<LevelMstListModel>();
        if (levelModel != null)
        {
            return levelModel.GetExpByRankLevel(rank, level);
        }
        return 0;
    }

    public void StartAnimation(System.Action callback)
    {
        // The skill counts are revealed even for units that skip the animation.
        this.skillUseCount.SetActive(true);
        if (_model.beforeExp < 0 || _model.beforeLevel < 0)
        {
            // The callback is not stored on this path, so it is never invoked for such units.
            return;
        }
        this._onFinishAnimation = callback;
        this._isPlayingAnimation = true;
        this.InitExpSlider();
    }

    // 報酬画面でのカードの音声再生
    public void PlayWinVoice()
    {
        // Each voice method is a no-op when no model was loaded or the model has no UnitVoice
        // child.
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

    public Boolean VoiceIsPlaying()
    {
        if (_player != null && _player.GetComponentInChildren<UnitVoice>() != null)
        {
            return _player.GetComponentInChildren<UnitVoice>().IsPlaying();
        }
        return false;
    }

    private void InitExpSlider()
    {
        // Restarts from the pre-quest level, so a repeated StartAnimation replays from the
        // beginning.
        this._currentLevel = _model.beforeLevel;
        this.levelLabel.text = "[ffd11b]" + _currentLevel + "[-]\n/" + _model.unitLevelMax;
        if (this._currentLevel == this._model.unitLevelMax)
        {
            maxLabel.enabled = true;
        }
        // When a level-up follows, the first tween only fills the current level to the end;
        // OncomplateExpSlider carries on from there.
        if (_model.beforeLevel < _model.unitLevel)
        {
            this.ChangeExpSlider(ComputeExpPt(_model, 0), 1.0f);
        }
        else
        {
            this.ChangeExpSlider(ComputeExpPt(_model, 0), ComputeExpPt(_model, _model.unitGainExp));
        }
    }

    private void ChangeExpSlider(float startValue, float endValue)
    {
        // After ForceFinishAnimation clears the flag, no new tween is started.
        if (!this._isPlayingAnimation) { return; }
		// The unit data id in the tween name keeps the bars of several cards from cancelling each
		// other's tweens through StopByName.
		string tweenName = "ChangeUnitExpSlider"+_model.unitDataId;
        iTween.StopByName(tweenName);
        Hashtable hash = new Hashtable();
        hash["name"] = tweenName;
		hash["from"] = startValue;
		hash["to"] = endValue;
        hash["time"] = 1f;
        // iTween invokes these handlers by method name, so renaming either method silently breaks
        // the chain.
        hash["onupdate"] = "OnupdateExpSlider";
        hash["oncomplete"] = "OncomplateExpSlider";
        iTween.ValueTo(gameObject, hash);
    }

    private void OnupdateExpSlider(float value)
    {
        if (!this._isPlayingAnimation) { return; }

        this.expSlider.value = value;
    }

    /// <summary>
    /// Traces a gain from level 5 to 7: the tween at 5 fills to 1.0, completion raises the level to
    /// 6 and tweens 0 to 1, completion raises it to 7 and tweens 0 to the final fraction, and the
    /// next completion takes the final branch.
    /// </summary>
    private void OncomplateExpSlider()
    {
        if (!this._isPlayingAnimation) { return; }

        if (this._currentLevel == this._model.unitLevel)
        {
            // final
            if (this._currentLevel == this._model.unitLevelMax)
            {
                maxLabel.enabled = true;
                this.expSlider.value = 1.0f;
            }
            else
            {
                this.expSlider.value = ComputeExpPt(_model, _model.unitGainExp);
            }
            // The "+exp" text appears only when no level was gained; level-ups show upIcon
            // instead.
            if (this._model.beforeLevel==this._model.unitLevel)
            {
                this.upExpLabel.text = String.Format("+{0}", _model.unitGainExp);
                upExpLabel.gameObject.SetActive(true);
            }
            // 終了
            if (this._onFinishAnimation != null)
            {
                // Reached once per chain, when _currentLevel catches up with unitLevel.
                this._onFinishAnimation();
            }
            return;
        }

        this._currentLevel++;

        // Label更新
        this.levelLabel.text = "[ffd11b]" + _currentLevel + "[-]\n/" + _model.unitLevelMax;
        // 各UI表示更新
        this.upIcon.SetActive(true);


        if (this._currentLevel < this._model.unitLevel)
        {
            this.ChangeExpSlider(0f, 1f);
        }
        else
        {
            this.ChangeExpSlider(0f, ComputeExpPt(_model, _model.unitGainExp));
        }
    }

    public void ForceFinishAnimation()
    {
        // Stops every iTween on this object, not only the exp tween.
        iTween.Stop(gameObject);
        if (_model.unitLevel == _model.unitLevelMax)
        {
            maxLabel.enabled = true;
            this.expSlider.value = 1.0f;
        }
        else
        {

        // Moves _currentLevel to the final level so ComputeExpPt measures inside the new level.
        this._currentLevel = _model.unitLevel;
        this.expSlider.value = ComputeExpPt(_model, _model.unitGainExp);
        }
        this.skillUseCount.SetActive(true);

        this.levelLabel.text = "[ffd11b]" + _model.unitLevel + "[-]\n/" + _model.unitLevelMax;
        if (_model.beforeLevel == _model.unitLevel)
        {
            this.upExpLabel.text = String.Format("+{0}", _model.unitGainExp);
            upExpLabel.gameObject.SetActive(true);
        }
        else
        {
            this.upIcon.SetActive(true);
        }
        // Cleared last so that any late update or completion callback does nothing; the stored
        // callback is not called here.
        this._isPlayingAnimation = false;
    }

}
