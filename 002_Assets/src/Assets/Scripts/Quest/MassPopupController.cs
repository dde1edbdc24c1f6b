/*
 * Drives the area map's popups: the battle confirm, the event reward, and a stamina window whose
 * title, text and visible buttons are reset for each state. From the buy prompt, Yes either calls
 * /shop/recovery_stamina when the user has coin or switches to a stone-shop prompt. The recovery
 * response updates the stored stamina, the area page's status display and the local stamina
 * notification. Closing paths call EnableMap, which gives the area and footer cameras their tap
 * layers back.
 */
using System;
using UnityEngine;
using Daldatra;

// The area map's mass pop-ups: the battle mass confirm (its buttons are the area page's), the event mass reward,
// and the stamina windows that a battle mass needs.
public class MassPopupController : UIControllerBase
{
    public GameObject battlePopup;
    public UILabel BattleStaminaLabel;
    public GameObject yesButton;
    public GameObject noButton;

    public GameObject eventPopup;
    public UILabel RewardNameLabel;
    public UILabel RewardCountLabel;
    public GameObject okButton;
    public GameObject toPresentBoxButton;

    public GameObject EnergyWindow;
    public UILabel EnergyTitleLabel;
    public UILabel EnergyLabel;
    public GameObject EnergyYesButton;
    public GameObject EnergyNoButton;
    public GameObject EnergyOKButton;
    public GameObject YesToShopButton;
    public GameObject NoToShopButton;

    // set by the area page
    [NonSerialized] public UICamera AreaCamera;
    [NonSerialized] public UICamera FooterCamera;
    [NonSerialized] public AreaPageController areaPageController;

    void Awake()
    {
        // No, OK and the shop prompt's No share one close handler, so each of these dismissals
        // also re-enables the map.
        RegistUIButton(EnergyYesButton, "OnEnergyYesButtonClicked");
        RegistUIButton(EnergyNoButton, "OnEnergyCloseButtonClicked");
        RegistUIButton(EnergyOKButton, "OnEnergyCloseButtonClicked");
        RegistUIButton(YesToShopButton, "OnYesToShopButtonClicked");
        RegistUIButton(NoToShopButton, "OnEnergyCloseButtonClicked");
        // Every popup starts hidden and appears only through its Show method.
        battlePopup.SetActive(false);
        eventPopup.SetActive(false);
        EnergyWindow.SetActive(false);
    }

    public void ShowBattlePopup(MassBattlePopupModel model)
    {
        BattleStaminaLabel.text = model.useStamina.ToString();
        // The Yes collider is switched back on each time the popup opens, so a disable from a
        // previous showing does not carry over.
        yesButton.GetComponent<Collider>().enabled = true;
        battlePopup.SetActive(true);
    }

    // restoreCamera: the player backed out, so the map takes taps again
    public void HideBattlePopup(bool restoreCamera = false)
    {
        battlePopup.SetActive(false);
        if (restoreCamera)
        {
            EnableMap();
        }
    }

    public void ShowEventPopup(MassRewardModel model)
    {
        RewardNameLabel.text = model.name;
        // A quantity of 3, for example, is shown as "x3".
        RewardCountLabel.text = "x" + model.quantity;
        eventPopup.SetActive(true);
    }

    public void HideEventPopup()
    {
        eventPopup.SetActive(false);
        EnableMap();
    }

    public void ShowMaxStaminaNotEnough()
    {
        EnergyTitleLabel.text = Localization.getText("text_13_669");
        // Both format arguments are line breaks; the localized text decides where they go.
        EnergyLabel.text = String.Format(Localization.getText("text_13_670"), Environment.NewLine, Environment.NewLine);
        ShowEnergyButtons(false, false, true, false);
    }

    public void ShowBuyEnergyWindow()
    {
        UserDataModel userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        EnergyTitleLabel.text = Localization.getText("text_not_enough_stamina");
        // Passed as {0} to {3}: the recovery cost, two line breaks, and the current coin balance.
        EnergyLabel.text = String.Format(Localization.getText("msg_stamina_refill_stone"), userData.staminaRecoveryCost, Environment.NewLine, Environment.NewLine, userData.coin);
        ShowEnergyButtons(true, true, false, false);
    }

    public void OnEnergyYesButtonClicked()
    {
        // Only a positive coin balance sends the recovery call; zero or less switches the window
        // to the stone-shop prompt with only the shop Yes and No buttons.
        if (Singleton<DataBase>.Instance.GetModel<UserDataModel>().coin > 0)
        {
            MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<StaminaRecRsltRes>("/shop/recovery_stamina", OnReceiveStaminaRec);
            Singleton<APIManager>.Instance.StartConnection(api);
        }
        else
        {
            EnergyTitleLabel.text = Localization.getText("text_buy_stone");
            EnergyLabel.text = String.Format(Localization.getText("msg_stone_shop_opt"), Environment.NewLine);
            ShowEnergyButtons(false, false, false, true);
        }
    }

    private void OnReceiveStaminaRec(StaminaRecRsltRes res)
    {
        if (res.header.IsSuccess())
        {
            UserDataModel userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
            // The cached UserDataModel is changed in place, so ShowUserStatus picks up the new
            // stamina without a refetch.
            userData.stamina = res.staminaRecRslt.afterStamina;
            areaPageController.ShowUserStatus();
            EnergyTitleLabel.text = Localization.getText("text_stamina_refill");
            EnergyLabel.text = Localization.getText("text_stamina_refill_done");
            // A notification is scheduled for the shortfall, for example max 100 and after 60
            // schedule it with 40; at or above max, any pending notification is removed.
            if (res.staminaRecRslt.staminaMax > res.staminaRecRslt.afterStamina)
            {
                LocalNotificationUtility.SetStaminaNotification(res.staminaRecRslt.staminaMax - res.staminaRecRslt.afterStamina);
            }
            else
            {
                LocalNotificationUtility.RemoveStaminaNotification();
            }
        }
        else
        {
            // On failure the title is left as it was and the body shows the server's message.
            EnergyLabel.text = res.header.errorMessage;
        }
        // Either way only OK remains, and it closes the window.
        ShowEnergyButtons(false, false, true, false);
    }

    public void OnEnergyCloseButtonClicked()
    {
        EnergyWindow.SetActive(false);
        EnableMap();
    }

    public void OnYesToShopButtonClicked()
    {
        EnergyWindow.SetActive(false);
        EnableMap();
        // The map is re-enabled before leaving, and then the shop page opens with a Clean load.
        Singleton<PageSwitchManager>.Instance.SwitchPage("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ShopTopPagePretask(1));
    }

    private void ShowEnergyButtons(bool yes, bool no, bool ok, bool shop)
    {
        EnergyYesButton.SetActive(yes);
        EnergyNoButton.SetActive(no);
        EnergyOKButton.SetActive(ok);
        YesToShopButton.SetActive(shop);
        // The two shop buttons are always shown or hidden together.
        NoToShopButton.SetActive(shop);
        EnergyWindow.SetActive(true);
        // Escape is registered every time the window is shown, so the back button closes it like
        // No or OK.
        RegistNativeButton(EnergyWindow, NativeButtonUtility.buttonType.Escape, OnEnergyCloseButtonClicked);
    }

    private void EnableMap()
    {
        // Each camera is touched only if the area page has set it; each mask holds a single layer.
        if (AreaCamera != null)
        {
            AreaCamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
        if (FooterCamera != null)
        {
            FooterCamera.eventReceiverMask = 1 << Config.LAYER_FRONT2D;
        }
        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
    }
}
