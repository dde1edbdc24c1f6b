/*
 * Shows the result of an evolution and offers ways out to the home page, the unit top page and
 * evolution base selection. The sale button opens a confirm window and sets the NGUI camera's
 * event mask to the 2dPOPUP layer so that only the popup receives input. OK and Cancel both close
 * the window and restore the Default layer mask.
 */
using UnityEngine;

public class EvolutionResultPageController : UIControllerBase
{
	public GameObject NGUICamera;
	public GameObject HomeButton;
	public GameObject ReturnButton;
	public GameObject SaleButton;
	public GameObject EvolutionButton;

	public GameObject ConfirmWindow;
	public GameObject OKButton;
	public GameObject CancelButton;

	void Awake()
	{
		if (HomeButton != null)
		{
			RegistUIButton(HomeButton, "OnHomeButtonClicked");
		}
		if (ReturnButton != null)
		{
			RegistUIButton(ReturnButton, "OnReturnButtonClicked");
		}
		if (SaleButton != null)
		{
			RegistUIButton(SaleButton, "OnSaleButtonClicked");
		}
		if (EvolutionButton != null)
		{
			RegistUIButton(EvolutionButton, "OnEvolutionButtonClicked");
		}
		if (OKButton != null)
		{
			RegistUIButton(OKButton, "OnOKButtonClicked");
		}
		if (CancelButton != null)
		{
			RegistUIButton(CancelButton, "OnCancelButtonClicked");
		}
	}

	void Start()
	{

	}

	void OnEnable()
	{
		SetAtlasTexture();
		SetLabelText();
	}

	public void OnHomeButtonClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new HomePagePretask(true), null);
	}
	public void OnReturnButtonClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("unit_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitTopPretask(), null);
	}
	public void OnEvolutionButtonClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("evolution_base_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EvolutionPagePretask(), null);
	}
	public void OnSaleButtonClicked()
	{
		if (ConfirmWindow != null)
		{
			ConfirmWindow.SetActive(true);
		}

		if (NGUICamera != null)
		{
			// The mask has a single bit set, 1 shifted by the layer index, so touches on any other
			// layer are ignored until the mask is restored.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}
	}

	public void OnCancelButtonClicked()
	{
		if (ConfirmWindow != null)
		{
			ConfirmWindow.SetActive(false);
		}

		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}

	}
	/// <summary>
	/// OK does the same as Cancel here: it hides the window and gives input back to the Default
	/// layer without switching pages.
	/// </summary>
	public void OnOKButtonClicked()
	{
		if (ConfirmWindow != null)
		{
			ConfirmWindow.SetActive(false);
		}

		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
	}
}
