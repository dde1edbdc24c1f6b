/*
 * Wires this page's navigation buttons in Awake, refreshes atlas and labels on each enable, and
 * sends clicks to the PageSwitchManager singleton for a clean page switch with a loading effect.
 */
using UnityEngine;

public class EnhancementMaterialCardSelectionPageController : UIControllerBase
{
    #region 表示されているボタン類
    public GameObject HomeButton;

    public GameObject EnhancementTopButton;

    public GameObject EnhancementSelectButton;
    #endregion

    private void Awake()
    {
        // Unassigned buttons are skipped, and each handler string must match a public method name
        // below.
        if (HomeButton != null)
        {
            RegistUIButton(HomeButton, "OnHomeButtonClicked", UIButtonMessage.Trigger.OnClick);
        }

        if (EnhancementTopButton != null)
        {
            RegistUIButton(EnhancementTopButton, "OnEnhancementTopButtonClicked", UIButtonMessage.Trigger.OnClick);
        }

        if (EnhancementSelectButton != null)
        {
            RegistUIButton(EnhancementSelectButton, "OnEnhancementSelectButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
    }

    private void OnEnable()
    {
        // Runs every time the page becomes active, unlike the one-time button registration in
        // Awake.
        SetAtlasTexture(false);
        SetLabelText(false);
    }

    public void OnHomeButtonClicked()
    {
        // Only the home switch passes a pretask, built with true; the other handlers pass null
        // there.
        Singleton<PageSwitchManager>.Instance.SwitchPage(
            "home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
            new HomePagePretask(true), null);
    }

    public void OnEnhancementTopButtonClicked()
    {
        Singleton<PageSwitchManager>.Instance.SwitchPage(
            "enhancement_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, null, null);
    }

    public void OnEnhancementSelectButtonClicked()
    {
		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"enhancement_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, null, null);
    }
}
