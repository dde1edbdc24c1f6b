/*
 * Shows one shop product card and builds its contents lazily. Awake, OnEnable and Update each call
 * Init until _init is true, and OnDisable clears the flag and stops the countdown, so the card is
 * rebuilt every time it is re-enabled. Init adds an item icon under Item, sizes it, and then fills
 * the labels according to ElementType. SummonerStone and Gold read model, while Item reads
 * itemModel. A time-limited product counts down once per second from the static getTimerDateTime
 * reference and greys out its purchase button at zero. Clicks raise onPurchaseClicked with this
 * card's GameObject.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

public class ShopBaseController : UIControllerBase
{
    public enum PurchaseType
    {
        SummonerStone = 0,
        Gold = 1,
        Item = 2
    }

    public enum RibbonType
    {
        None = 0,
        TopValue,
        BestSeller
    }

    public UILabel Title;
    public UILabel Price;
    public UILabel Description;
    public Ribbon IconRibbon;
    public GameObject PriceOffBox;
    public UILabel PriceBefore;
    public UILabel PriceAfter;
    public UILabel PriceStrike1;
    public UILabel PriceStrike2;
    public UILabel PurchaseTimer;
    public UILabel NumberLimit;
    public UILabel NumberLimitGlobal;
    public GameObject Item;
    public GameObject ItemIconBase;
    public GameObject ItemIconShopBase;
    public ProductListModel model;
    public ProductListItemModel itemModel;

    public GameObject PurchaseButton;
    private int purchaseTimeLeft;
    public bool _init = false;
    public PurchaseType ElementType;

    /// <summary>
    /// Shared by every card: it marks the moment the purchaseTimeLeft values were received, so
    /// elapsed time is subtracted from them.
    /// </summary>
    public static System.DateTime getTimerDateTime;

    public delegate void OnPurchaseButtonClicked(GameObject sender);
    public event OnPurchaseButtonClicked onPurchaseClicked;

    /// <summary>
    /// Applied to both the Sprite and Texture children of the added icon.
    /// </summary>
    int ItemIconWidth = 100;
    int ItemIconHeight = 94;

   
    [System.Serializable]
    public class Ribbon
    {
        public GameObject Countdown;
        public GameObject TopValue;
        public GameObject BestSeller;
    }

    void Awake()
    {
        if (PurchaseButton != null)
        {
            RegistUIButton(PurchaseButton, "OnPurchaseButClicked");
        }

        // Calls the same lazy initialisation that runs each frame, so the card is filled before
        // its first frame when the models are already set.
        Update();
    }
    void OnEnable()
    {
        Update();
    }

    void Update()
    {
        if (!_init)
        {
            Init();
        }
    }
    void OnDisable()
    {
        // Clearing the flag makes the next enable rebuild the card, and cancelling keeps the
        // countdown from ticking while it is hidden.
        _init = false;
        this.CancelInvoke("updatePurchaseTimeLeft");

        if(IconRibbon.Countdown != null)
        {
            IconRibbon.Countdown.SetActive(false);
        }
    }

    private void Init()
    {
        // Only one of the two models needs to be set, but it must be the one that matches
        // ElementType, since each branch reads only its own model.
        if (model != null || itemModel != null)
        {
            GameObject itemIcons = null;
            if(ElementType == PurchaseType.SummonerStone)
            {
                itemIcons = NGUITools.AddChild(Item, ItemIconShopBase);
            }
            else
            {
                itemIcons = NGUITools.AddChild(Item, ItemIconBase);
            }
            
            // The icon prefab must have children named "Sprite" and "Texture".
            UISprite itemIconSp = itemIcons.transform.Find("Sprite").gameObject.GetComponent<UISprite>();
            itemIconSp.width = ItemIconWidth;
            itemIconSp.height = ItemIconHeight;
            UITexture itemIconTr = itemIcons.transform.Find("Texture").gameObject.GetComponent<UITexture>();
            itemIconTr.width = ItemIconWidth;
            itemIconTr.height = ItemIconHeight;


            ItemIconController itemIconController = itemIcons.GetComponent<ItemIconController>();

            switch (ElementType)
            {
                case PurchaseType.SummonerStone:
                    Title.text = model.title;
                    Description.text = model.description;
                    itemIconController.CategoryId = 50;
                    itemIconController.CardImg = model.imgName;
                    itemIconController.SpriteName = model.spriteName;
                    
                    Price.text = string.Format("{0:N2} {1}", model.localePrice, model.localeCurrency);



                    if (model.price != model.originalPrice)
                    {
                        // The factor converts store prices into the local currency. For example,
                        // with price "2", localePrice "240" and originalPrice "4", the factor is
                        // 120 and the struck-out price is 480. float.Parse throws on text that is
                        // not a number.
                        double factor = 1.0f;
                        if(model.price != model.localePrice)
                        {
                            factor = float.Parse(model.localePrice) / float.Parse(model.price);
                        }
                        PriceBefore.text = string.Format("{0:N2} {1}", float.Parse(model.originalPrice) * factor, model.localeCurrency);
                        PriceAfter.text = string.Format("{0:N2} {1}", model.localePrice, model.localeCurrency);
                        adjustStrikeText();

                        Price.gameObject.SetActive(false);
                        PriceOffBox.SetActive(true);
                    }
                    else
                    {
                        Price.gameObject.SetActive(true);
                        PriceOffBox.SetActive(false);
                    }

                    // A value of -1 means no time limit; a countdown hides both ribbons and takes
                    // precedence over ribbonType.
                    if(model.purchaseTimeLeft != -1)
                    {
                        IconRibbon.BestSeller.SetActive(false);
                        IconRibbon.TopValue.SetActive(false);

                        purchaseTimeLeft = model.purchaseTimeLeft;
                        // With 3600 seconds received and 100 seconds passed since
                        // getTimerDateTime, the timer starts at 3500.
                        purchaseTimeLeft -= (int)System.DateTime.Now.Subtract(getTimerDateTime).TotalSeconds;

                        PurchaseTimer.text = formatPurchaseTimeLeft(purchaseTimeLeft);
                        IconRibbon.Countdown.gameObject.SetActive(true);

                        // Cancelling first keeps a re-run of Init from stacking a second repeating
                        // timer.
                        this.CancelInvoke("updatePurchaseTimeLeft");
                        InvokeRepeating("updatePurchaseTimeLeft", 1.0f, 1.0f);


                    }
                    else if(model.ribbonType != (int)RibbonType.None)
                    {
                        IconRibbon.Countdown.gameObject.SetActive(false);

                        // A ribbonType value other than these two leaves the ribbon objects as
                        // they were.
                        switch(model.ribbonType)
                        {
                            case (int)RibbonType.BestSeller:
                                IconRibbon.BestSeller.SetActive(true);
                                IconRibbon.TopValue.SetActive(false);
                                break;
                            case (int)RibbonType.TopValue:
                                IconRibbon.BestSeller.SetActive(false);
                                IconRibbon.TopValue.SetActive(true);
                                break;
                        }
                    }
                    else
                    {
                        IconRibbon.BestSeller.SetActive(false);
                        IconRibbon.TopValue.SetActive(false);
                        IconRibbon.Countdown.gameObject.SetActive(false);
                    }

                    // A value of -1 means there is no per-user limit; the label is only switched
                    // on here, never off.
                    if (model.canBuyLeft != -1)
                    {
                        NumberLimit.text = string.Format(Daldatra.Localization.getText("text_shop_user_purchase_left"), model.canBuyLeft);
                        NumberLimit.gameObject.SetActive(true);
                    }
                    break;
                case PurchaseType.Gold:
                    // The "#,#" format inserts group separators, so 12345 becomes "12,345", while
                    // 0 gives an empty string.
                    Title.text = "[ffd900]"+ string.Format("{0:#,#}", model.point) +"[-] " + Daldatra.Localization.getText("text_15_1794");
                    Price.text = string.Format("{0} "+Daldatra.Localization.getText("text_15_1793"), model.price);
                    itemIconController.CategoryId = 4;
                    break;
                case PurchaseType.Item:
                    Title.text = itemModel.title;
                    // A price of 0 or less shows the free-price text; priceType 1 or 2 adds a
                    // currency suffix, and any other value leaves the bare number.
                    if (itemModel.price > 0)
                    {
                        Price.text = string.Format("{0}", itemModel.price);

                        switch (itemModel.priceType)
                        {
                        case 1:
                            Price.text += " " + Daldatra.Localization.getText("text_15_1793");
                            break;
                        case 2:
                            Price.text += " " + Daldatra.Localization.getText("text_15_1794");
                            break;
                        }
                    }
                    else
                    {
                        Price.text = Daldatra.Localization.getText("text_shop_free_price");
                    }

                    itemIconController.CategoryId = itemModel.imgType;
                    itemIconController.CardImg = itemModel.imgName;
                    itemIconController.ObjectId = itemModel.dataId;

                    if (itemModel.description != string.Empty)
                    {
                        Description.text = itemModel.description;
                        Description.gameObject.SetActive(true);
                    }

                    // Unlike the SummonerStone branch, this branch does not change the ribbons.
                    if (itemModel.purchaseTimeLeft != -1)
                    {
                        purchaseTimeLeft = itemModel.purchaseTimeLeft;
                        purchaseTimeLeft -= (int)System.DateTime.Now.Subtract(getTimerDateTime).TotalSeconds;

                        PurchaseTimer.text = formatPurchaseTimeLeft(purchaseTimeLeft);
                        IconRibbon.Countdown.gameObject.SetActive(true);

                        this.CancelInvoke("updatePurchaseTimeLeft");
                        InvokeRepeating("updatePurchaseTimeLeft", 1.0f, 1.0f);
                    }

                    if (itemModel.canBuyLeft != -1)
                    {
                        NumberLimit.text = string.Format(Daldatra.Localization.getText("text_shop_user_purchase_left"), itemModel.canBuyLeft);
                        NumberLimit.gameObject.SetActive(true);
                    }

                    if (itemModel.globalCanBuyLeft != -1)
                    {
                        NumberLimitGlobal.text = string.Format(Daldatra.Localization.getText("text_shop_global_purchase_left"), itemModel.globalCanBuyLeft);
                        NumberLimitGlobal.gameObject.SetActive(true);
                    }
                    
                    break;

            }

            itemIconController.Init();
        }

        // Set even when both models are null, so an empty card is not retried until it is disabled
        // and re-enabled.
        _init = true;
    }

    public void OnPurchaseButClicked()
    {
        if (onPurchaseClicked != null)
        {
            onPurchaseClicked(gameObject);
        }
    }

    /// <summary>
    /// Passing true to GetComponentsInChildren also greys sprites on inactive children;
    /// RegistPurchaseButton reverses all three steps.
    /// </summary>
    public void UnregistPurchaseButton()
    {
        UnregistUIButton(PurchaseButton);

        PurchaseButton.collider.enabled = false;
        var spriteArray = PurchaseButton.transform.GetComponentsInChildren<UISprite>(true);
        foreach (UISprite sp in spriteArray)
        {
            sp.color = Color.gray;
        }

    }

    public void RegistPurchaseButton()
    {
        if (PurchaseButton != null)
        {
            RegistUIButton(PurchaseButton, "OnPurchaseButClicked");
        }

        PurchaseButton.collider.enabled = true;
        var spriteArray = PurchaseButton.transform.GetComponentsInChildren<UISprite>(true);
        foreach (UISprite sp in spriteArray)
        {
            sp.color = Color.white;
        }
    }

    /// <summary>
    /// Whole days roll into the hour field: 93784 seconds gives "26:03:04".
    /// </summary>
    string formatPurchaseTimeLeft(int timeLeftSeconds)
    {
        TimeSpan t = new TimeSpan(0, 0, timeLeftSeconds);

        // Hours (even for days) since there is no time-only format string
        // but are manually set to utilize larger hours if left behind.
        return string.Format("{0}:{1:D2}:{2:D2}",
                             (int)t.TotalHours,
                             t.Minutes,
                             t.Seconds);
    }

    void updatePurchaseTimeLeft()
    {
        // The counter is decremented before display, so a value of 1 shows "0:00:00" and then
        // disables purchasing and stops the timer.
        PurchaseTimer.text = formatPurchaseTimeLeft(--purchaseTimeLeft);

        if (purchaseTimeLeft <= 0)
        {
            UnregistPurchaseButton();
            this.CancelInvoke("updatePurchaseTimeLeft");
        }
    }

    void adjustStrikeText()
    {
        int length = PriceBefore.text.Length;
        string tmp = string.Empty;

        

        for (int i = 0; i < length; i++)
        {
            tmp += "_";
        }
    }
}
