/*
 * Shows a popup with a unit's name, cost and skill names and descriptions when a unit object is
 * long-pressed, and hides it again from the back button. Awake wires the back button, and the
 * long-press handler copies the unit's PartyModel into the labels and shows Container. Closing
 * hides Container, restricts NGUI input to the 2D popup layer and re-enables the click sender's
 * button message.
 */
using UnityEngine;

public class UnitSkillWindowBaseController : UIControllerBase 
{
	public GameObject BackButton;
	public UILabel UnitName;
	public UILabel UnitCost;
	public UILabel UnitMateria;
	public UILabel OugiNameLabel;
	public UILabel OugiStatementLabel;
	public UILabel LeaderSkillNameLabel;
	public UILabel LeaderSkillStatementLabel;
	public UILabel UnitSkill1NameLabel;
	public UILabel UnitSkill1StatementLabel;
	public UILabel UnitSkill2NameLabel;
	public UILabel UnitSkill2StatementLabel;
	public GameObject Container;
	public GameObject NGUICamera;
	public GameObject OnClickSender;
	
	void Awake()
	{
		RegistUIButton(BackButton, "OnBackBtnClicked");
	}
	
	private void OnLongPressWithSender(GameObject sender)
	{
		if(sender != null)
		{
			SetLabelData(sender);
		}
	}
	
	private void SetLabelData(GameObject targetObj)
	{
		// A target without a UnitBaseController leaves the labels and Container untouched.
		UnitBaseController baseController = targetObj.GetComponent<UnitBaseController>();
		
		if(baseController != null)
		{
			// Each label is reset to "-" first, so if a later read throws, placeholders show
			// instead of the previous unit's text.
			UnitName.text = "-";
			UnitCost.text = "-";
			OugiNameLabel.text = "-";
			OugiStatementLabel.text = "-";
			LeaderSkillNameLabel.text = "-";
			LeaderSkillStatementLabel.text = "-";
			UnitSkill1NameLabel.text = "-";
			UnitSkill1StatementLabel.text = "-";
			UnitSkill2NameLabel.text = "-";
			UnitSkill2StatementLabel.text = "-";
			
			UnitName.text = baseController.PartyModel.name;
			UnitCost.text = baseController.PartyModel.deckCost.ToString();
			
			OugiNameLabel.text = UILabelUtility.ReplaceNewLine(baseController.PartyModel.superSkillName, "");
			OugiStatementLabel.text = UILabelUtility.ReplaceNewLine(baseController.PartyModel.superSkillStatement);
			
			LeaderSkillNameLabel.text = UILabelUtility.ReplaceNewLine(baseController.PartyModel.leaderSkillName, "");
			LeaderSkillStatementLabel.text = UILabelUtility.ReplaceNewLine(baseController.PartyModel.leaderSkillStatement);
			
			UnitSkill1NameLabel.text = UILabelUtility.ReplaceNewLine(baseController.PartyModel.unitSkillMstName1, "");
			UnitSkill1StatementLabel.text = UILabelUtility.ReplaceNewLine(baseController.PartyModel.unitSkillMstStatement1);
			
			UnitSkill2NameLabel.text = UILabelUtility.ReplaceNewLine(baseController.PartyModel.unitSkillMstName2, "");
			UnitSkill2StatementLabel.text = UILabelUtility.ReplaceNewLine(baseController.PartyModel.unitSkillMstStatement2);
			
			// The window becomes visible only after every label has been filled.
			Container.SetActive(true);
		}
	}
	
	private void OnBackBtnClicked()
	{
		Container.SetActive(false);
		if(NGUICamera != null)
		{
			// A single-bit mask sends events to that one layer alone, e.g. layer 5 gives 1 << 5 =
			// 32.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			// OnClickSender is used only when NGUICamera is set.
			OnClickSender.GetComponent<UICustomButtonMessage>().enabled = true;
		}
	}
}
