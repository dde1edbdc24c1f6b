/*
 * Puts banner textures on three buttons each time the page is enabled, and opens an external page
 * when one of them is tapped. The second button first tries to open an installed app through a
 * deep link and falls back to a web page. The third picks its page from the localization language
 * code. Handlers are bound by method name in Awake.
 */
using UnityEngine;
using Daldatra;

/// <summary>
/// メニュー>公式事務局 ページコントローラ
/// </summary>
public class MenuLinkPageController : UIControllerBase
{
	public GameObject OfficialSiteButton;
	public GameObject DengekiOnlineButton;
	public GameObject TwitterButton;
	
	void Awake()
	{
		if( OfficialSiteButton != null ){ RegistUIButton( OfficialSiteButton, "OnOfficialSiteButtonButtonClicked" ); }
		if( DengekiOnlineButton != null ){ RegistUIButton( DengekiOnlineButton, "OnDengekiOnlineButtonButtonClicked" ); }
		if( TwitterButton != null ){ RegistUIButton( TwitterButton, "OnTwitterButtonButtonClicked" ); }
	}
	
	void OnEnable()
	{
		SetAtlasTexture();
		SetLabelText();

        // These lines use the buttons without the null checks in Awake, so all three must be
        // assigned.
        OfficialSiteButton.GetComponent<UITexture>().mainTexture = TextureListModel.GetTextureModel("banner", "garreza/csen_1437/banner01.png", true).Texture;
        DengekiOnlineButton.GetComponent<UITexture>().mainTexture = TextureListModel.GetTextureModel("banner", "garreza/csen_1437/banner02.png", true).Texture;
        TwitterButton.GetComponent<UITexture>().mainTexture = TextureListModel.GetTextureModel("banner", "garreza/csen_1437/banner03.png", true).Texture;
	}

	public void OnOfficialSiteButtonButtonClicked()
	{
		Application.OpenURL( "http://game-wiki.example/wiki/Main_Page" );
	}

	public void OnDengekiOnlineButtonButtonClicked()
	{
		// When openApp returns false, the web page is opened in the browser instead.
		if (!AndroidUtil.openApp("com.facebook.katana", "fb://page/000000000000000")) {
			Application.OpenURL ("https://social.example/game.page");
		}
	}

	public void OnTwitterButtonButtonClicked()
	{
		// Japanese is sent to the English page. Only "en", "de" and "fr" open anything: "fr" opens
		// the French page, while "es" opens none.
		var lang = Daldatra.Localization.getLanguageCode();
        if (lang == "ja")
        {
            lang = "en";
        }
        
        if (lang == "en")
        {
            Application.OpenURL("https://microblog.example/game_en");
        }
        else if (lang == "de")
        {
            Application.OpenURL("https://microblog.example/game_de");
        }
        else if (lang == "fr")
        {
            Application.OpenURL("https://microblog.example/game_fr");
        }
	}
	
}
