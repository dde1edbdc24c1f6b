/*
 * Shows the leader unit's attribute experience gain as one step of the quest result screen. Start
 * reads the pentagram effect from the database and fills the level label and bar of each
 * non-leader attribute. It draws the leader's slot with its before-battle values.
 * OnFinishOpenAnimation then runs a chain of iTween segments through OnUpdateExp and
 * OnCompleteExp, one segment per level gained, and each level step also starts
 * DelayActivateObject. The _isPlayingAnimation flag is shared by all of these: a click while it is
 * set snaps to the final values, and a click after it advances.
 */
using UnityEngine;
using Daldatra;
using System.Collections;
using System.Collections.Generic;

public class QuestResultPentagramController : QuestResultStepController
{
	public UITweener panelTween;
	public UILabel contentLabel;
	public UILabel contentLabel2;
	public UILabel[] attributeLevelLabel;
	public UISlider[] attributeExpSlider;

	public GameObject[] LVup;
	public GameObject[] LVupElement;
	public GameObject QuickSkip;


	public float animIntervalSec = 1f;

	private PentagramEffectModel _pentagramEffect;
	private PentagramAttributeModel _leaderAttribute;
	private int _leaderAttributeIndex;
	private int _currentAttributeLevel;
	/// <summary>
	/// Set at the end of Start and cleared when the leader bar reaches its final value or the
	/// finish is forced. Tween callbacks check it, so any still pending after a forced finish
	/// change nothing.
	/// </summary>
	private bool _isPlayingAnimation;

	void Awake()
	{
		// The quick-skip button is optional; when assigned, its click goes to OnQuickSkipClicked.
		if( QuickSkip != null )
			RegistUIButton( QuickSkip, "OnQuickSkipClicked" );
	}
	public void OnQuickSkipClicked()
	{
		Singleton<SoundManager>.Instance.StopSE();
		// The result page keeps the quick-skip state that both IsSkip methods here read through
		// GetQuickSkipState, so later steps skip too; DontRequireReceiver keeps the call from
		// failing when nothing handles it.
		resultPageController.SendMessage("SetQuickSkipState", true, SendMessageOptions.DontRequireReceiver);
		GoNext();
	}

	private void Start()
	{
		var db = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
		_pentagramEffect = db.pentagramEffect;

		contentLabel.text = string.Empty;
		contentLabel2.text = string.Empty;
		SetContentExp();
		SetContentLevel();

		// Attribute values 1 to 5 map to array slots 0 to 4, and a value outside that range
		// returns from Start at once. The leader entry is only captured here; its slot is drawn
		// below from the before-battle values.
		foreach(PentagramAttributeModel attr in _pentagramEffect.pentagramAttribute)
		{
			if(attr.attribute < 1 || attr.attribute > 5)
				return;
			if( attr.attribute == _pentagramEffect.leaderUnitAttribute )
			{
				_leaderAttribute = attr;
				continue;
			}

			attributeLevelLabel[attr.attribute-1].text = "" + attr.attributeLevel;
			// Fill is exp/(exp+nextExp), so exp 30 and next 70 give 0.3; a negative exp or next
			// value is drawn as a full bar.
			if(attr.attributeExp < 0 || attr.attributeNextExp < 0)
				attributeExpSlider[attr.attribute-1].value = 1f;
			else
				attributeExpSlider[attr.attribute-1].value = (float)attr.attributeExp/((float)attr.attributeExp+(float)attr.attributeNextExp);
		}

		_leaderAttributeIndex = _pentagramEffect.leaderUnitAttribute - 1;
		// Starts at the before-battle level and rises one step per finished segment in
		// OnCompleteExp until it equals the leader's final level.
		_currentAttributeLevel = _pentagramEffect.beforeAttributeLevel;
		attributeLevelLabel[_leaderAttributeIndex].text = "" + _currentAttributeLevel;
		if(_leaderAttribute.attributeExp < 0 || _leaderAttribute.attributeNextExp < 0)
			attributeExpSlider[_leaderAttributeIndex].value = 1f;
		else
			attributeExpSlider[_leaderAttributeIndex].value = (float)_pentagramEffect.beforeAttributeExp / ((float)_pentagramEffect.beforeAttributeExp + (float)_pentagramEffect.beforeAttributeNextExp);

		_isPlayingAnimation = true;
	}

	private void SetContentExp()
	{
		if(_pentagramEffect.gainAttributeExp <= 0)
			return;

		string attr = GetAttributeString((UnitBattleAttribute)_pentagramEffect.leaderUnitAttribute);

		contentLabel.text += string.Format(Localization.getText("text_leader_unit_up"), System.Environment.NewLine, attr, _pentagramEffect.gainAttributeExp);
	}

	private void SetContentLevel()
	{
	}

	/// <summary>
	/// Returns the localized title of one of the five attributes, or an empty string for any other
	/// value.
	/// </summary>
	private string GetAttributeString(UnitBattleAttribute a)
	{
		string attributeString = string.Empty;
		switch(a)
		{
		case UnitBattleAttribute.Fire:
			attributeString = Localization.getText("text_title_fire");
			break;
		case UnitBattleAttribute.Water:
			attributeString = Localization.getText("text_title_water"); 
			break;
		case UnitBattleAttribute.Wind:
			attributeString = Localization.getText("text_title_wind"); 
			break;
		case UnitBattleAttribute.Light:
			attributeString = Localization.getText("text_title_light"); 
			break;
		case UnitBattleAttribute.Dark:
			attributeString = Localization.getText("text_title_dark"); 
			break;
		}

		return attributeString;
	}

	/// <summary>
	/// Skipped once quick skip is on, while the tutorial does not yet allow the pentagram, and in
	/// PvP battles.
	/// </summary>
	public override bool IsSkip()
	{
		if( resultPageController.GetQuickSkipState() )
            return true;

        if(!TutorialManager.CanOpenPentagram())
            return true;

		var battleSelect = BattleSelectedModel.Get();
        if(battleSelect.battleType == BattleType.Pvp)
			return true;

		return false;
	}

	public override void OnClick()
	{
		if (_isPlayingAnimation) 
		{
			ForceFinishAnimation();
		}
		else
		{
			// The NGUI camera's event mask is narrowed to the LAYER_NONE bit before moving on.
			resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			GoNext();
		}
	}

	public void OnFinishOpenAnimation()
	{
		// With a negative exp or next value the bar is already full from Start, so no segment
		// runs; the flag clears and the 2D popup and default layers receive input again.
		if(_leaderAttribute.attributeExp < 0 || _leaderAttribute.attributeNextExp < 0)
		{
			_isPlayingAnimation = false;
            resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT);
			return;
		}
		else if (!_isPlayingAnimation)
		{
			return;
		}

		// A level-up animates from the before fraction to full and OnCompleteExp continues from
		// there; otherwise one segment goes straight to the final fraction.
		if(_pentagramEffect.beforeAttributeLevel < _leaderAttribute.attributeLevel)
			StartExpAnimation((float)_pentagramEffect.beforeAttributeExp/((float)_pentagramEffect.beforeAttributeExp + (float)_pentagramEffect.beforeAttributeNextExp), 1f);
		else
			StartExpAnimation((float)_pentagramEffect.beforeAttributeExp/((float)_pentagramEffect.beforeAttributeExp + (float)_pentagramEffect.beforeAttributeNextExp), (float)_leaderAttribute.attributeExp/((float)_leaderAttribute.attributeExp + (float)_leaderAttribute.attributeNextExp));
	}

	private void StartExpAnimation(float from, float to)
	{
		if (!_isPlayingAnimation)
			return;

		string animName = "pentagramExpAnimation";
		// Stopping a running tween with the same name keeps two segments from driving the slider
		// at once.
		iTween.StopByName(animName);

		Hashtable ht = new Hashtable();
		ht["name"] = animName;
		ht["from"] = from;
		ht["to"] = to;
		ht["time"] = 1f;
		// iTween calls these methods by name on this GameObject.
		ht["onupdate"] = "OnUpdateExp";
		ht["oncomplete"] = "OnCompleteExp";

		iTween.ValueTo(gameObject, ht);
	}

	void OnUpdateExp(float value)
	{
		if (!_isPlayingAnimation)
			return;

		attributeExpSlider[_leaderAttributeIndex].value = value;
	}

	void OnCompleteExp()
	{
		if (!_isPlayingAnimation)
			return;

		// Trace for before level 3 and final level 5: the first segment ends full, the level
		// becomes 4 and 0 to 1 runs, then the level becomes 5 and 0 to the final fraction runs,
		// and the next call ends the animation. DelayActivateObject starts at both level steps, so
		// its message is appended twice.
		if(_currentAttributeLevel == _leaderAttribute.attributeLevel)
		{
			attributeExpSlider[_leaderAttributeIndex].value = (float)_leaderAttribute.attributeExp/((float)_leaderAttribute.attributeExp+(float)_leaderAttribute.attributeNextExp);
			_isPlayingAnimation = false;
            resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT);
			return;
		}
		else
		{
			_currentAttributeLevel ++;
			attributeLevelLabel[_leaderAttributeIndex].text = "" + _currentAttributeLevel;
			if(_currentAttributeLevel < _leaderAttribute.attributeLevel)
				StartExpAnimation(0f, 1f);
			else
				StartExpAnimation(0f, (float)_leaderAttribute.attributeExp/((float)_leaderAttribute.attributeExp + (float)_leaderAttribute.attributeNextExp));
		}
		StartCoroutine("DelayActivateObject");
	}
	/// <summary>
	/// Reveals the leader attribute's level-up objects one after the other, animIntervalSec apart,
	/// then appends the AP gain message.
	/// </summary>
	IEnumerator DelayActivateObject()
	{
		var attr = GetAttributeString((UnitBattleAttribute)_pentagramEffect.leaderUnitAttribute);

		LVupElement[_pentagramEffect.leaderUnitAttribute - 1].SetActive(true);
		yield return new WaitForSeconds(animIntervalSec);
		LVup[_pentagramEffect.leaderUnitAttribute -1].SetActive(true);
		yield return new WaitForSeconds (animIntervalSec);
		contentLabel2.text += string.Format(Localization.getText("msg_attribute_ap_up"), System.Environment.NewLine, attr, _pentagramEffect.gainAp);
		contentLabel2.enabled = true;
	}

	private void ForceFinishAnimation()
	{
		panelTween.enabled = false;
		// Sampling the tween at its end with finished set shows the panel fully open at once.
		panelTween.Sample(1f, true);

		iTween.Stop(gameObject);
		_isPlayingAnimation = false;
        resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT);

		// The bar and label jump to the final values unless exp or next is negative, since Start
		// already drew a full bar in that case.
		if(_leaderAttribute.attributeExp < 0 || _leaderAttribute.attributeNextExp < 0)
			return;

		attributeExpSlider[_leaderAttributeIndex].value = (float)_leaderAttribute.attributeExp/((float)_leaderAttribute.attributeExp+(float)_leaderAttribute.attributeNextExp);
		attributeLevelLabel[_leaderAttributeIndex].text = "" + _leaderAttribute.attributeLevel;
	}
}
