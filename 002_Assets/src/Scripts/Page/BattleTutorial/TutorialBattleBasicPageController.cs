/*
 * Drives the basic battle tutorial overlay by ppt_id. Init pairs each id in _step with the panel
 * at the same index in Steps. StartTutorialStep stores the id in TutorialManager, shows its panel,
 * and tells the BattleBasicTutorial component to stop, prepare a skill or resume. Taps advance to
 * the next id in _step, and touch is switched on and off through the UICamera event mask.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class TutorialBattleBasicPageController : UIControllerBase
{
	public GameObject SkipButton;

	public GameObject TouchButton;

	public Camera uiCamera;
	public GameObject[] Steps;

	
	public UITexture[] PrinceTextures;

	private BattleBasicTutorial _tutorialComponent;

	private Dictionary<int, GameObject> _stepDic = new Dictionary<int, GameObject>();
	
	/// <summary>
	/// The order of ids sets tap progression, and index i pairs with Steps[i], so Steps needs at
	/// least 14 entries.
	/// </summary>
	private int[] _step = {30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 41, 42, 43,45};
	
	private void Awake()
	{
		if (SkipButton != null)
		{
			RegistUIButtonWithoutDelay(SkipButton, "OnSkipButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		
		if (TouchButton != null)
		{
			RegistUIButtonWithoutDelay(TouchButton, "OnButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		
		Init();
		_tutorialComponent = FindObjectOfType<BattleBasicTutorial>();
		// The battle component calls back into this page to advance a step or to jump to a given
		// step.
		_tutorialComponent.gotoNextStep = OnButtonClicked;
		_tutorialComponent.startTutorialStep = StartTutorialStep;
		TextureModel textureModel = TextureListModel.GetTextureModel("unit/full", "50011.png");
		
		// A missing texture skips only the portrait swap; the panels and callbacks are already set
		// up.
		if (textureModel == null)
		{
			return;
		}
		foreach (var t in PrinceTextures)
		{	
			t.mainTexture = textureModel.Texture;  
		}
	}

	private void OnEnable()
	{
		SetAtlasTexture(false);
		SetLabelText(false);
		
		StartTutorialStep(TutorialManager.ppt_id);
	}
	
	public void OnSkipButtonClicked()
	{
	}

	public void OnButtonClicked()
	{
		// These ids do not advance on tap; they move on only when StartTutorialStep is called, for
		// example through the startTutorialStep delegate.
		if (TutorialManager.ppt_id == 31 || TutorialManager.ppt_id == 32 || (TutorialManager.ppt_id == 35  || TutorialManager.ppt_id == 36 || TutorialManager.ppt_id == 41 || TutorialManager.ppt_id == 42 || TutorialManager.ppt_id == 44 ))
		{
			return;
		}
		StartTutorialStep(getNext(TutorialManager.ppt_id));
	}
	
	public void StartTutorialStep(int ppt_id)
	{
		TutorialManager.ppt_id = ppt_id;
		// Touch is off by default; only the cases below that call EnableTouch accept taps, so ids
		// such as 32 or 36 stay untouchable.
		DisableTouch();
		showStepByID(ppt_id);
		switch (ppt_id)
		{
			case 30:
				_tutorialComponent.StopBattle();
				EnableTouch();
				break;
			case 31:
				DisableTouch();
				_tutorialComponent.PrepareFirstSkill();
				break;
			case 33:
				_tutorialComponent.StopBattle();
				EnableTouch();
				break;
			case 34:
				EnableTouch();
				break;
			case 35:
				DisableTouch();
				_tutorialComponent.PrepareSecondSkill();
				break;
			case 37:
				_tutorialComponent.StopBattle();
				EnableTouch();
				break;
			case 38:
			case 39:
			case 40:
				EnableTouch();
				break;
			case 41:
				DisableTouch();
				_tutorialComponent.ResumeBattleUntilSkillRecovery();
				break;
			case 45:
				_tutorialComponent.StopBattle();
				EnableTouch();
				break;
			case -1:
				_tutorialComponent.ResumeBattle();
				DisableTouch();
				// Id -1 ends the overlay: the battle resumes and the UI camera renders only the
				// LAYER_NONE layer.
				uiCamera.cullingMask = 1 << Config.LAYER_NONE;
				break;
			default:
				break;
		}
	}
	
	public void FinishTutorialStep(int ppt_id)
	{
		TimeManager.Instance.Resume();
	}
	
	private void Init()
	{
		for (int i = 0, cnt = _step.Length; i < cnt; i++)
		{
			_stepDic[_step[i]] = Steps[i];	
		}
	}
	
	private void showStepByID(int id)
	{
		foreach (var key in _stepDic.Keys)
		{
			if (key == id)
			{
				// Only the panel matching id is shown; ids not in the table, such as 40 or -1,
				// hide every panel.
				_stepDic[key].SetActive(true);	
			}
			else
			{
				_stepDic[key].SetActive(false);	
			}
		}
	}
	
	private int getNext(int id)
	{
		// For example, id 39 sits at index 9 and yields 41; the last id, 45, or an unknown id
		// yields -1, which ends the tutorial.
		int i = (Array.IndexOf(_step, id));
		if (i >= 0 && i + 1 < _step.Length)
		{	
			return _step[i + 1];
		}
		return -1;
	}
	
	
	private void DisableTouch()
	{
		// The mask is a layer bitmask, so UI events reach only objects on LAYER_NONE, and taps on
		// normal UI are ignored.
		uiCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;	
	}
	
	private void EnableTouch()
	{
		uiCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;	
	}
	
}
