/*
 * Holds localized menu labels and the server URLs that web views open, all built once when the
 * class is first used. Labels come from Localization.getText lookups by key, and each URL appends
 * a fixed path to APIConfig.API_SERVER_URL, so both depend on those being ready at that moment;
 * later changes to the language or server URL are not picked up.
 */
using UnityEngine;
using Daldatra;

// Webview Config
public static class WebviewConfig {

	public static readonly string SHOP_CAUTION = Localization.getText("text_caution");
    
#region MENU
    public static readonly string MENU_INFO_TEXT = Localization.getText("text_new_info");
    public static readonly string MENU_HELP_TEXT = Localization.getText("text_help");
    public static readonly string MENU_GUIDANCE_TEXT = Localization.getText("text_walkthrough");
    public static readonly string MENU_AGREEMENT_TEXT = Localization.getText("text_user_agreement");
    public static readonly string MENU_SERVICE_RULE_TEXT = Localization.getText("text_service_policy");
    public static readonly string MENU_COMMERCIAL_RULE_TEXT = Localization.getText("text_seller_policy");
    public static readonly string MENU_FUND_SETTLEMENT_TEXT = Localization.getText("text_payment_policy");
    public static readonly string MENU_PRIVACY_POLICY_TEXT = Localization.getText("text_private_policy");
    public static readonly string MENU_CONFIRM_STONE_TEXT = Localization.getText("text_confirm_stone_onhand");

    /// <summary>
    /// MENU_GUIDANCE_TEXT and MENU_AGREEMENT_TEXT have no URL here; the other menu labels each
    /// match a URL below by name, for example MENU_HELP_TEXT and URL_MENU_HELP.
    /// </summary>
    public static readonly string URL_MENU_INFO  = APIConfig.API_SERVER_URL+"/info/top/";
    public static readonly string URL_MENU_HELP = APIConfig.API_SERVER_URL+"/help/";
    public static readonly string URL_MENU_SERVICE_RULE = APIConfig.API_SERVER_URL+"/legaldocument/apptermsjp/";
    public static readonly string URL_MENU_COMMERCIAL_RULE = APIConfig.API_SERVER_URL+"/legaldocument/asctjp/";
    public static readonly string URL_MENU_FUND_SETTLEMENT = APIConfig.API_SERVER_URL+"/legaldocument/asofjp/";
    public static readonly string URL_MENU_PRIVACY_POLICY = APIConfig.API_SERVER_URL+"/legaldocument/privacyPolicy/";
    public static readonly string URL_MENU_CONFIRM_STONE = APIConfig.API_SERVER_URL + "/legaldocument/confirmStone/";
#endregion

    /// <summary>
    /// Summon page URLs by category: event, area, normal and medal.
    /// </summary>
    public static readonly string SUMMON_URL_EVENT = APIConfig.API_SERVER_URL+"/summon/event/";
    public static readonly string SUMMON_URL_AREA = APIConfig.API_SERVER_URL+"/summon/area/";
    public static readonly string SUMMON_URL_NORMAL = APIConfig.API_SERVER_URL+"/summon/normal/";
    public static readonly string SUMMON_URL_MEDAL = APIConfig.API_SERVER_URL+"/summon/medal/";


}
