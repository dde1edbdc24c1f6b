/*
 * Reserves assets for download ahead of use, without any server request. It reserves two bgm
 * bundles, one se bundle and one story_se bundle through AssetbundleListModel.ReserveLoad. It also
 * reserves 44 UI atlas textures through TextureListModel.ReserveLoad. Every step is a static
 * reservation call, and no callback or response is involved, so this method has no data flow of
 * its own to follow.
 */
using MessagePack;
using UnityEngine;

//. データ事前ダウンロード用プリタスク
//.
public class PreDownloadPretask : ConnectionTask {

	//. データ事前ダウンロード用プリタスク
	public PreDownloadPretask() {}


	//. 事前ダウンロード対象の登録を実行
	public override void OnStartConnection() {
		
		//AssetbundleListModel
		AssetbundleListModel.ReserveLoad("bgm", "bgm_home");
		// The bgm and story_se calls pass only a folder and a name, with none of the flags that
		// the se call gives.
		AssetbundleListModel.ReserveLoad("bgm", "bgm_kingdom");
		
		// This is the only bundle reservation here with explicit flags: false, false, true.
		AssetbundleListModel.ReserveLoad("se", "se_50001_ultraskill", false, false, true);
		
		AssetbundleListModel.ReserveLoad("story_se", "50001_ultraskill_ja");
		
		
		//TextureListModel
		TextureListModel.ReserveLoad("atlas", "area_page.png", false, true);
		// Each atlas is reserved with the same two flags, false then true, and each name is passed
		// exactly as written, mixed case included, as with "Card_Anime.png" next to
		// "common_parts.png".
		TextureListModel.ReserveLoad("atlas", "battle_page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "bottom_menu_parts.png", false, true);
		TextureListModel.ReserveLoad("atlas", "Card_Anime.png", false, true);
		TextureListModel.ReserveLoad("atlas", "common_parts.png", false, true);
		TextureListModel.ReserveLoad("atlas", "conversation_page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "download_Page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "Enhancementv_Page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "Event_Quest_Page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "event_quest_parts.png", false, true);
		TextureListModel.ReserveLoad("atlas", "evolution_page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "footer_menu_parts.png", false, true);
		TextureListModel.ReserveLoad("atlas", "Friend_Page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "home_dial_parts.png", false, true);
		TextureListModel.ReserveLoad("atlas", "home_page_parts.png", false, true);
		TextureListModel.ReserveLoad("atlas", "Item_Img.png", false, true);
		TextureListModel.ReserveLoad("atlas", "login_bonus_parts.png", false, true);
		TextureListModel.ReserveLoad("atlas", "materia.png", false, true);
		TextureListModel.ReserveLoad("atlas", "Material_Page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "menu_feature_parts.png", false, true);
		TextureListModel.ReserveLoad("atlas", "menu_invitation_page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "menu_parts.png", false, true);
		TextureListModel.ReserveLoad("atlas", "mission_parts.png", false, true);
		TextureListModel.ReserveLoad("atlas", "party_common_parts.png", false, true);
		TextureListModel.ReserveLoad("atlas", "party_edit_page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "present_box_page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "Pvp_battle_page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "quest_result_page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "quest_result_rank.png", false, true);
		TextureListModel.ReserveLoad("atlas", "Quest_Selection_Page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "quest_world.png", false, true);
		TextureListModel.ReserveLoad("atlas", "settings_page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "shop_page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "Summon_Page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "tower_page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "tutorial_battle_basic_parts.png", false, true);
		TextureListModel.ReserveLoad("atlas", "tutorial_parts.png", false, true);
		TextureListModel.ReserveLoad("atlas", "tutorial_unit_detail_basic_parts.png", false, true);
		TextureListModel.ReserveLoad("atlas", "unit_base.png", false, true);
		TextureListModel.ReserveLoad("atlas", "Unit_Detail_Page.png", false, true);
		TextureListModel.ReserveLoad("atlas", "Unit_Page.png", false, true);
		// These are verbatim string literals. They contain no backslashes or quotes, so they equal
		// the plain literals used on the other lines.
		TextureListModel.ReserveLoad( @"atlas", @"unit_sort.png", false, true );
		TextureListModel.ReserveLoad("atlas", "webview_page.png", false, true);
		// Nothing in this method checks for repeated names, so a name listed twice here would be
		// passed to ReserveLoad twice.
		TextureListModel.ReserveLoad("atlas", "big_banner_parts.png", false, true);
	}
}
