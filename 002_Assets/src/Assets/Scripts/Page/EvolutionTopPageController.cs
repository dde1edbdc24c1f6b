/*
 * Runs the top page of the evolution screen. Awake links each assigned button to a handler. Start
 * finds the named scene objects and hides the base unit, the material hint, the material scroll
 * panel and the enhance button. Three private stage methods switch the same eight objects between
 * the layouts for before a base is chosen, before materials are chosen, and after materials are
 * chosen. The enhance button opens a confirm window and limits camera input to the popup layer.
 * Cancel closes the window and sets input back to the Default layer, while OK and the select
 * buttons switch to other pages.
 */
using UnityEngine;

public class EvolutionTopPageController : UIControllerBase
{
	public GameObject HomeButton;
	public GameObject BaseSelectButton;
	public GameObject MaterialSelectButton;
	public GameObject EnhanceButton;
	public GameObject OKButton;
	public GameObject CancelButton;
	public GameObject SaleButton;
	public GameObject EvolveButton;

	public GameObject ConfirmWindow;

	public Camera NGUICamera;

	private GameObject Base_Unit;
	private GameObject Label_Hint_Select_Base;
	private GameObject Sprite_Change_Text;
	private GameObject Sprite_Select_Text;
	private GameObject Label_Hint_Material;
	private GameObject Label_Hint_After_Base;
	private GameObject Panel_Scroll_Material;

	/// <summary>
	/// Each handler is passed by its method name as a string. The null checks let a page leave any
	/// button unassigned.
	/// </summary>
	void Awake()
	{
		if (HomeButton != null)
		{
			RegistUIButton(HomeButton, "OnHomeButtonClicked");
		}
		if (BaseSelectButton != null)
		{
			RegistUIButton(BaseSelectButton, "OnBaseSelectButtonClicked");
		}
		if (MaterialSelectButton != null)
		{
			RegistUIButton(MaterialSelectButton, "OnMaterialSelectButtonClicked");
		}
		if (EnhanceButton != null)
		{
			RegistUIButton(EnhanceButton, "OnEnhanceButtonClicked");
		}
		if (CancelButton != null)
		{
			RegistUIButton(CancelButton, "OnCancelButtonClicked");
		}
		if (OKButton != null)
		{
			RegistUIButton(OKButton, "OnOKButtonClicked");
		}
		if (SaleButton != null)
		{
			RegistUIButton(SaleButton, "OnSaleButtonClicked");
		}
		if (EvolveButton != null)
		{
			RegistUIButton(EvolveButton, "OnEvolveButtonClicked");
		}
	}

	/// <summary>
	/// GameObject.Find returns only active objects and gives null when nothing matches, so these
	/// objects must be active when Start runs. A missing one throws at the first SetActive call on
	/// it below. EnhanceButton is not null-checked here, unlike in Awake.
	/// </summary>
	void Start()
	{
		Base_Unit = GameObject.Find("Base_Unit");
		Label_Hint_Select_Base = GameObject.Find("Label_Hint_Select_Base");
		Sprite_Change_Text = GameObject.Find("Sprite_Change_Text");
		Sprite_Select_Text = GameObject.Find("Sprite_Select_Text");
		Label_Hint_Material = GameObject.Find("Label_Hint_Material");
		Label_Hint_After_Base = GameObject.Find("Label_Hint_After_Base");
		Panel_Scroll_Material = GameObject.Find("Panel_Scroll_Material");

		Base_Unit.SetActive(false);
		Sprite_Change_Text.SetActive(false);
		Label_Hint_Material.SetActive(false);
		Panel_Scroll_Material.SetActive(false);
		EnhanceButton.SetActive(false);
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
	public void OnBaseSelectButtonClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("evolution_base_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EvolutionPagePretask(), null);
	}
	public void OnMaterialSelectButtonClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("evolution_material_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new EnvolutionMaterialCardSelectionPagePretask(), null);
	}

	public void OnEnhanceButtonClicked()
	{
		if (ConfirmWindow != null)
		{
			ConfirmWindow.SetActive(true);
		}

		if (NGUICamera != null)
		{
			// Shifting 1 by the layer index builds a single-bit mask (layer 8 gives 256), so only
			// objects on the popup layer receive input while the window is open.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}
	}
	public void OnOKButtonClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("evolution_effect_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new EvolutionEffectPagePretask(), null);

	}
	public void OnCancelButtonClicked()
	{
		if (ConfirmWindow != null)
		{
			ConfirmWindow.SetActive(false);
		}

		if (NGUICamera != null)
		{
			// This sets the mask to the Default layer alone, not to whatever mask was in place
			// before the window opened.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}

	}
	public void OnSaleButtonClicked()
	{
		BeforeBaseSelected();
	}
	public void OnEvolveButtonClicked()
	{
	}

	/// <summary>
	/// Each stage method sets all eight objects explicitly, so the resulting layout does not depend
	/// on which stage came before.
	/// </summary>
	private void BeforeBaseSelected()
	{
		Base_Unit.SetActive(false);
		Label_Hint_Select_Base.SetActive(true);
		Sprite_Change_Text.SetActive(false);
		Sprite_Select_Text.SetActive(true);
		Label_Hint_Material.SetActive(false);
		Label_Hint_After_Base.SetActive(true);
		Panel_Scroll_Material.SetActive(false);
		EnhanceButton.SetActive(false);
	}
	private void BeforeMaterialSelected()
	{
		Base_Unit.SetActive(true);
		Label_Hint_Select_Base.SetActive(false);
		Sprite_Change_Text.SetActive(true);
		Sprite_Select_Text.SetActive(false);
		Label_Hint_Material.SetActive(true);
		Label_Hint_After_Base.SetActive(false);
		Panel_Scroll_Material.SetActive(false);
		EnhanceButton.SetActive(false);
	}
	/// <summary>
	/// This is the only stage that shows the material scroll panel and the enhance button, and
	/// through that button the confirm window.
	/// </summary>
	private void AfterMaterialSelected()
	{
		Base_Unit.SetActive(true);
		Label_Hint_Select_Base.SetActive(false);
		Sprite_Change_Text.SetActive(true);
		Sprite_Select_Text.SetActive(false);
		Label_Hint_Material.SetActive(false);
		Label_Hint_After_Base.SetActive(false);
		Panel_Scroll_Material.SetActive(true);
		EnhanceButton.SetActive(true);
	}

}
