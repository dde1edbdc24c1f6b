/*
 * Runs a tap-driven, numbered walkthrough of the unit detail screen. OnEnable runs the step held
 * in now, and each tap on TouchButton either finishes the line being typed or moves to the next
 * step. StartTutorialStep shows the panel in Steps for the step id and toggles that step's guide
 * and detail objects. It also types a localized line from Serifs into a label through
 * setErisSerif, keeping the full text in _nowString for OnButtonClicked. Some steps press buttons
 * on the UnitDetailPageController, and step 31 records completion and reloads the unit detail
 * page.
 */
using System;
using System.Collections;
using Daldatra;
using UnityEngine;

public class TutorialUnitDetailBasicPageController : UIControllerBase
{
	/// <summary>
	/// Index into Serifs of the line most recently shown; steps 10, 13, 14, 17, 18 and 19 compare
	/// it with a threshold to tell whether their first line has already been shown.
	/// </summary>
	public int str_idx;

	public GameObject TouchButton;

	public Camera uiCamera;

	/// <summary>
	/// All receive the same texture in Awake, and keep their existing texture when the texture
	/// model can't be found.
	/// </summary>
	public UITexture[] ClericTextures;

	/// <summary>
	/// One panel per step id, in order: step id N shows Steps[N - 1] and hides every other entry.
	/// </summary>
	public GameObject[] Steps;

	public GameObject Step4Eris;

	public GameObject Step4Detail;

	public GameObject Step7Eris;

	public GameObject Step7Detail;

	public GameObject Step10Eris;

	public GameObject Step10DetailA;

	public GameObject Step10DetailB;

	public GameObject Step14Eris;

	public GameObject Step14Detail;

	public GameObject Step17Eris;

	public GameObject Step20Eris;

	public GameObject Step23Eris;

	public GameObject Step26Eris;

	public GameObject Step29Eris;

	/// <summary>
	/// 1-based id of the next step to run; StartTutorialStep advances it unless the step returns
	/// early to show a second line on the next tap.
	/// </summary>
	public int now = 1;

	/// <summary>
	/// Built once when the component instance is created, so the language is fixed at that point;
	/// entries passed Environment.NewLine receive it as format argument 0, so the localized text
	/// can place line breaks.
	/// </summary>
	private string[] Serifs = new string[28]
	{
		string.Format(Localization.getText("serif_explain_1"), Environment.NewLine),
		string.Format(Localization.getText("serif_explain_2")),
		string.Format(Localization.getText("serif_explain_3"), Environment.NewLine),
		string.Format(Localization.getText("serif_explain_4")),
		string.Format(Localization.getText("serif_explain_5"), Environment.NewLine),
		string.Format(Localization.getText("serif_explain_6"), Environment.NewLine),
		string.Format(Localization.getText("serif_explain_7")),
		string.Format(Localization.getText("serif_explain_8")),
		string.Format(Localization.getText("serif_explain_9")),
		string.Format(Localization.getText("serif_explain_10")),
		string.Format(Localization.getText("serif_explain_11")),
		string.Format(Localization.getText("serif_explain_12")),
		string.Format(Localization.getText("serif_explain_13")),
		string.Format(Localization.getText("serif_explain_14")),
		string.Format(Localization.getText("serif_explain_15")),
		string.Format(Localization.getText("serif_explain_16")),
		string.Format(Localization.getText("serif_explain_17")),
		string.Format(Localization.getText("serif_explain_18")),
		string.Format(Localization.getText("serif_explain_19")),
		string.Format(Localization.getText("serif_explain_20")),
		string.Format(Localization.getText("serif_explain_21"), Environment.NewLine),
		string.Format(Localization.getText("serif_explain_22"), Environment.NewLine),
		string.Format(Localization.getText("serif_explain_23"), Environment.NewLine),
		string.Format(Localization.getText("serif_explain_24")),
		string.Format(Localization.getText("serif_explain_25"), Environment.NewLine),
		string.Format(Localization.getText("serif_explain_26")),
		string.Format(Localization.getText("serif_explain_27")),
		string.Format(Localization.getText("serif_explain_28"), Environment.NewLine)
	};

	private GameObject _nowGo;

	/// <summary>
	/// Full text of the current line, written straight into the label when a tap cuts the
	/// typewriter effect short.
	/// </summary>
	private string _nowString;

	private void Awake()
	{
		// Every tap on TouchButton calls OnButtonClicked.
		RegistLegacyUIButton(TouchButton, "OnButtonClicked", UIButtonMessage.Trigger.OnClick);
		TextureModel textureModel = TextureListModel.GetTextureModel("unit/full", "0781.png", true);
		// Without the texture model the cleric textures are left as they were; the button
		// registration above still stays in place.
		if (textureModel == null)
		{
			return;
		}
		UITexture[] clericTextures = ClericTextures;
		foreach (UITexture clericTexture in clericTextures)
		{
			clericTexture.mainTexture = textureModel.Texture;
		}
	}

	private void OnEnable()
	{
		SetAtlasTexture(false);
		SetLabelText(false);
		// Runs the step held in now, which is 1 on the first enable; OnEnable does not reset now,
		// so enabling the component again resumes at the stored step.
		GoNext();
	}

	private void GoNext()
	{
		StartTutorialStep(now);
	}

	public void OnButtonClicked()
	{
		// A tap while a line is still typing finishes it instead of advancing: the label gets the
		// whole of _nowString and the effect component is removed, so the next tap finds no effect
		// and calls GoNext. The search covers the whole scene, so any TypewriterEffect present
		// counts.
		TypewriterEffect typewriterEffect = UnityEngine.Object.FindObjectOfType<TypewriterEffect>();
		if ((bool)typewriterEffect)
		{
			typewriterEffect.GetComponent<UILabel>().text = _nowString;
			UnityEngine.Object.Destroy(typewriterEffect);
		}
		else
		{
			GoNext();
		}
	}

	private void showStepByID(int id)
	{
		GameObject[] steps = Steps;
		foreach (GameObject gameObject in steps)
		{
			gameObject.SetActive(false);
		}
		// Ids outside 1..Steps.Length leave every panel hidden, for example id 32 after the final
		// step.
		int num = id - 1;
		if (num >= 0 && num < Steps.Length)
		{
			Steps[id - 1].SetActive(true);
		}
	}

	private void setErisSerif(GameObject go, string str)
	{
		Transform transform = go.transform.Find("Panel/Label_Content");
		// If the label path is missing nothing is shown, although the caller has already updated
		// _nowString and str_idx.
		if (!(transform == null))
		{
			UILabel label = transform.GetComponent<UILabel>();
			label.text = str;
			// The label stays disabled while the typewriter effect is attached, and iWaitOneFrame
			// enables it again on the next frame.
			label.enabled = false;
			CustomTypewriterEffect.AddTypewriterEffect(transform.gameObject, 40, null);
			StartCoroutine(iWaitOneFrame(delegate
			{
				label.enabled = true;
			}));
		}
	}

	public void StartTutorialStep(int ppt_id)
	{
		showStepByID(ppt_id);
		// Ids with no case below, such as 2, only swap the panel shown and advance now.
		switch (ppt_id)
		{
		case 1:
			// Steps 1 and 3 only record the line in _nowString; no label is typed here.
			_nowString = Serifs[str_idx = 0];
			break;
		case 3:
		{
			_nowString = Serifs[str_idx = 1];
			// Step 3 moves the object tagged Tutorial to the tutorial layer with panel depth 4;
			// step 4 puts it back on the default layer at depth 0, undoing what step 3 set.
			GameObject tutorialObject = GameObject.FindGameObjectWithTag("Tutorial");
			if (tutorialObject != null)
			{
				UIPanel tutorialPanel = tutorialObject.GetComponent<UIPanel>();
				if (tutorialPanel != null)
				{
					LayerManager.ChangeLayerRecursively(tutorialObject.transform, Config.LAYER_TUTORIAL);
					tutorialPanel.depth = 4;
				}
			}
			break;
		}
		case 4:
		{
			Step4Detail.SetActive(false);
			Step4Eris.SetActive(true);
			setErisSerif(Step4Eris, _nowString = Serifs[str_idx = 2]);
			GameObject tutorialObject = GameObject.FindGameObjectWithTag("Tutorial");
			if (tutorialObject != null)
			{
				UIPanel tutorialPanel = tutorialObject.GetComponent<UIPanel>();
				if (tutorialPanel != null)
				{
					LayerManager.ChangeLayerRecursively(tutorialObject.transform, Config.LAYER_DEFAULT);
					tutorialPanel.depth = 0;
				}
			}
			break;
		}
		case 5:
			Step4Detail.SetActive(true);
			Step4Eris.SetActive(false);
			break;
		case 6:
			Step4Detail.SetActive(false);
			Step4Eris.SetActive(true);
			setErisSerif(Step4Eris, _nowString = Serifs[str_idx = 3]);
			break;
		case 7:
			Step7Detail.SetActive(false);
			Step7Eris.SetActive(true);
			setErisSerif(Step7Eris, _nowString = Serifs[str_idx = 4]);
			break;
		case 8:
			Step7Detail.SetActive(true);
			Step7Eris.SetActive(false);
			break;
		// Step 9 shows two lines on consecutive taps. Step 8 leaves Step7Eris inactive, so the
		// first call activates it, shows Serifs[5] and returns without advancing now. The repeat
		// call finds it active, shows Serifs[6] and moves on.
		case 9:
			Step7Detail.SetActive(false);
			if (!Step7Eris.activeSelf)
			{
				Step7Eris.SetActive(true);
				setErisSerif(Step7Eris, _nowString = Serifs[str_idx = 5]);
				return;
			}
			else
			{
				setErisSerif(Step7Eris, _nowString = Serifs[str_idx = 6]);
			}
			break;
		case 10:
			Step10DetailA.SetActive(false);
			Step10DetailB.SetActive(false);
			Step10Eris.SetActive(true);
			// Same two-tap pattern, keyed on str_idx. Arriving from step 9, str_idx is 6, so the
			// first call shows Serifs[7] and returns with now still 10. The next tap finds str_idx
			// at 7, shows Serifs[8] and advances to 11. Steps 13, 14, 17, 18 and 19 work the same
			// way.
			if (str_idx < 7)
			{
				setErisSerif(Step10Eris, _nowString = Serifs[str_idx = 7]);
				return;
			}
			else
			{
				setErisSerif(Step10Eris, _nowString = Serifs[str_idx = 8]);
			}
			break;
		case 11:
			Step10DetailA.SetActive(true);
			Step10DetailB.SetActive(false);
			Step10Eris.SetActive(false);
			break;
		case 12:
			Step10DetailA.SetActive(false);
			Step10DetailB.SetActive(true);
			Step10Eris.SetActive(false);
			break;
		case 13:
			Step10DetailA.SetActive(false);
			Step10DetailB.SetActive(false);
			Step10Eris.SetActive(true);
			if (str_idx < 9)
			{
				setErisSerif(Step10Eris, _nowString = Serifs[str_idx = 9]);
				return;
			}
			else
			{
				setErisSerif(Step10Eris, _nowString = Serifs[str_idx = 10]);
			}
			break;
		case 14:
			Step14Detail.SetActive(false);
			Step14Eris.SetActive(true);
			if (str_idx < 11)
			{
				setErisSerif(Step14Eris, _nowString = Serifs[str_idx = 11]);
				return;
			}
			else
			{
				setErisSerif(Step14Eris, _nowString = Serifs[str_idx = 12]);
			}
			break;
		case 15:
			Step14Detail.SetActive(true);
			Step14Eris.SetActive(false);
			break;
		case 16:
			Step14Detail.SetActive(false);
			Step14Eris.SetActive(true);
			setErisSerif(Step14Eris, _nowString = Serifs[str_idx = 13]);
			break;
		case 17:
			Step17Eris.SetActive(true);
			if (str_idx < 14)
			{
				setErisSerif(Step17Eris, _nowString = Serifs[str_idx = 14]);
				return;
			}
			else
			{
				setErisSerif(Step17Eris, _nowString = Serifs[str_idx = 15]);
			}
			break;
		case 18:
			// Steps 18 and 19 reuse the Step17Eris label, which step 17 left active.
			if (str_idx < 16)
			{
				setErisSerif(Step17Eris, _nowString = Serifs[str_idx = 16]);
				return;
			}
			else
			{
				setErisSerif(Step17Eris, _nowString = Serifs[str_idx = 17]);
			}
			break;
		case 19:
			if (str_idx < 18)
			{
				setErisSerif(Step17Eris, _nowString = Serifs[str_idx = 18]);
				return;
			}
			else
			{
				setErisSerif(Step17Eris, _nowString = Serifs[str_idx = 19]);
			}
			break;
		case 20:
			Step20Eris.SetActive(true);
			setErisSerif(Step20Eris, _nowString = Serifs[str_idx = 20]);
			break;
		case 21:
		{
			Step20Eris.SetActive(false);
			// Steps 21 and 23 press the unit detail page's own buttons; if no such controller
			// exists, the step only hides its guide object.
			UnitDetailPageController unitDetailPageController = UnityEngine.Object.FindObjectOfType<UnitDetailPageController>();
			if (unitDetailPageController != null)
			{
				unitDetailPageController.OnSkillButtonClicked();
			}
			break;
		}
		case 22:
			Step20Eris.SetActive(true);
			setErisSerif(Step20Eris, _nowString = Serifs[str_idx = 21]);
			break;
		case 23:
		{
			Step23Eris.SetActive(false);
			UnitDetailPageController unitDetailPageController = UnityEngine.Object.FindObjectOfType<UnitDetailPageController>();
			if (unitDetailPageController != null)
			{
				unitDetailPageController.OnPopupReturnButtonClicked();
			}
			break;
		}
		case 24:
			Step23Eris.SetActive(true);
			setErisSerif(Step23Eris, _nowString = Serifs[str_idx = 22]);
			break;
		case 25:
			setErisSerif(Step23Eris, _nowString = Serifs[str_idx = 23]);
			break;
		case 26:
			Step26Eris.SetActive(false);
			break;
		case 27:
			Step26Eris.SetActive(true);
			setErisSerif(Step26Eris, _nowString = Serifs[str_idx = 24]);
			break;
		case 28:
			setErisSerif(Step26Eris, _nowString = Serifs[str_idx = 25]);
			break;
		case 29:
			Step29Eris.SetActive(true);
			setErisSerif(Step29Eris, _nowString = Serifs[str_idx = 26]);
			break;
		case 30:
			setErisSerif(Step29Eris, _nowString = Serifs[str_idx = 27]);
			break;
		case 31:
		{
			UnitDetailPageController unitDetailPageController = UnityEngine.Object.FindObjectOfType<UnitDetailPageController>();
			if (unitDetailPageController != null)
			{
				unitDetailPageController.PanelPopup.gameObject.SetActive(true);
			}
			// Completion is logged and stored before the clean reload of unit_detail_page.
			FlurryManager.Instance.LogEvent("FirstUnitDetailEnd");
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstUnitDetailEnd);
			Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, null, null);
			// The delayed callback runs on the CoroutineUtility singleton and looks the controller
			// up again after 1.5 seconds, so it reaches the controller of the reloaded page rather
			// than one found before the switch.
			Singleton<CoroutineUtility>.Instance.WaitAndExecute(1.5f, delegate
			{
				UnitDetailPageController reloadedController = UnityEngine.Object.FindObjectOfType(typeof(UnitDetailPageController)) as UnitDetailPageController;
				if (reloadedController != null)
				{
					reloadedController.StartTutorialWhenIsNeeded(true);
				}
			});
			break;
		}
		}
		now++;
		// Step 6 is passed over in this sequence: after step 5 the counter goes from 6 straight to
		// 7.
		if (now == 6)
		{
			now++;
		}
	}

	/// <summary>
	/// Defers action by one frame; a null action only waits.
	/// </summary>
	private IEnumerator iWaitOneFrame(Action action)
	{
		yield return null;
		if (action != null)
		{
			action();
		}
	}
}
