/*
 * Keeps the footer menu in step with page changes and tutorial state by writing flags into the
 * shared FooterMenuRuntimeModel and then applying them to a FooterMenuPageController found in the
 * scene. On a page switch, SetFooterMenuRuntime runs first: it picks a flag set from the page
 * name, then lets setTutorial override the per-button flags. SetFooterMenu runs afterwards, reads
 * those flags back and shows or hides the bottom buttons, the open and close buttons and the
 * prefab root. The controller is cached in a static field by getFooterController, and most helpers
 * go through it and do nothing when no controller exists. Layer, event-mask and disable helpers
 * change where the footer is drawn and which input it takes. Two queries combine the stored flags
 * to tell whether the footer is showing open or closed.
 */
using UnityEngine;

/********************
 * 表示ヘルパー
 *******************/
public static class FooterMenuUtility
{
	// フッターメニューの種類
	public enum FooterType
	{
		/// <summary>
		/// These values are stored in DefaultType and CurrentType by SetFooterMenuRuntime. TypeHome
		/// is also the fallback for unknown pages, and IsFooterMenuVisibleAndOpened treats it as
		/// not opened.
		/// </summary>
		TypeHome,
		TypeQuest,
		TypeUnit,
		TypeSummon,
		TypeShop,
		TypeOther,
	}

	// クエスト画面での押し分け用の定数
	public enum QuestButtonType
	{
		Story,
		Daily,
		Pvp,
		Tower,
	}
	// ユニット画面での押し分け用の定数
	public enum UnitButtonType
	{
		Composition,
		Enhancement,
		Union,
		UnitList,
		Evolution,
		Sale,
	}
	// その他メニューでの押し分け用の定数
	public enum OtherButtonType
	{
		UserInfo,
		Guide,
		Item,
		DataTransfer,
		Story,
		Help,
		Mission,
		Sound,
		Pictorial,
		Serial,
		Invite,
		Friend,
		Agreement,
		Credit,
		Materia,
		Evolution,
		Present,
	}

	// クローズボタンとタップ以外イベントを無効化する
	public static void UnsetFooterMenu()
	{
		// Records the footer-menu layer in the runtime model and moves the footer onto it first,
		// so later SetFooterMenu calls reapply the same layer. The controller is then looked up
		// directly, not through the cache, and if its prefab root is active SwitchPageTask(true)
		// is called; with no controller in the scene only the layer is stored.
		SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		GameObject footerMenu = GameObjectUtility.GetACertainComponentAsGameObject<FooterMenuPageController>();
		if (footerMenu != null)
		{
			// メニューが開いていたら、勝手閉じ
			if (footerMenu.GetComponent<FooterMenuPageController>().PrefabRoot.activeSelf == true)
			{
				footerMenu.GetComponent<FooterMenuPageController>().SwitchPageTask (true);
			}
		}
	}

	//--------------------------------------------------------------------------------
	// フッターメニュー制御
	//--------------------------------------------------------------------------------
	/********************
	 * フッターコントローラ取得
	 *******************/
	static FooterMenuPageController FooterController = null;
	/// <summary>
	/// Returns the static FooterController, searching the scene only while the field is still null;
	/// the first controller found stays cached for every later call. When none is found it returns
	/// null and the next call searches again. Several helpers call this only to fill the field and
	/// then read FooterController directly.
	/// </summary>
	public static FooterMenuPageController getFooterController()
	{
		if (FooterController == null)
		{
			GameObject footerMenu = GameObjectUtility.GetACertainComponentAsGameObject<FooterMenuPageController>();
			if (footerMenu != null)
			{
				FooterController = footerMenu.GetComponent<FooterMenuPageController>();
			}
		}
		return FooterController;
	}

	/********************
	 * フッターメニューの実行時変数を移行先の指定ページに合わせて再設定する
	 *******************/
	public static void SetFooterMenuRuntime(string nextPage)
	{
		// Only overwrites the page name and display flags in the shared runtime model; nothing is
		// drawn here, and the flags take effect when SetFooterMenu runs.
		FooterMenuRuntimeModel FooterRuntime = FooterMenuRuntimeModel.Get();
		FooterRuntime.PageName = nextPage;
		// 各ページに合わせて変更
		switch (nextPage )
		{
			// ホーム画面系
			case "home_page":
			// Home pages are the only case that sets IsFooterMenu true with the open button false,
			// so SetFooterMenu shows the bottom buttons directly. This is also the only case that
			// turns DispHomePageButton on.
			case "login_bonus_list_page":
				FooterRuntime.IsFooterMenu = true;
				FooterRuntime.IsFooterOpenButton = false;
				FooterRuntime.IsFooterSubMenu = false;
				FooterRuntime.DispFooterMenu  = false;
				FooterRuntime.DispFooterSubMenu = false;
				FooterRuntime.DispHomePageButton = true;
				FooterRuntime.DefaultType = FooterType.TypeHome;
				FooterRuntime.CurrentType = FooterType.TypeHome;
				break;

			// エリア画面系
			case "area_page":
			// For example, nextPage "friend_select_page" lands here: the footer sits behind the
			// open button, DispFooterMenu stays false, and both DefaultType and CurrentType become
			// TypeQuest.
			case "quest_selection_page":
			case "tower_pages/tower_page":
			case "events/event_quest_top_page":
			case "events/event_quest_detail_page":
			case "events/daily_quest_detail_page":
			case "friend_select_page":
			case "pvp_pages/pvp_pages_match":
			case "pvp_pages/pvp_pages_versus":
			case "pvp_pages/pvp_party_detail_page":
			case "pvp_pages/pvp_party_edit_page":
				FooterRuntime.IsFooterMenu = false;
				FooterRuntime.IsFooterOpenButton = true;
				FooterRuntime.IsFooterSubMenu = false;
				FooterRuntime.DispFooterMenu  = false;
				FooterRuntime.DispFooterSubMenu = false;
				FooterRuntime.DispHomePageButton = false;
				FooterRuntime.DefaultType = FooterType.TypeQuest;
				FooterRuntime.CurrentType = FooterType.TypeQuest;
				break;

			// ユニット画面系
			case "party_edit_page":
			case "party_select_page":
			case "unit_top_page":
			case "enhancement_base_card_selection_page":
			case "enhancement_page":
			case "evolution_base_card_selection_page":
			case "evolution_material_card_selection_page":
			case "unit_list_page":
			case "unit_sale_page":
			case "unit_union_page":
			case "unit_detail_page":
				FooterRuntime.IsFooterMenu = false;
				FooterRuntime.IsFooterOpenButton = true;
				FooterRuntime.IsFooterSubMenu = false;
				FooterRuntime.DispFooterMenu  = false;
				FooterRuntime.DispFooterSubMenu = false;
				FooterRuntime.DispHomePageButton = false;
				FooterRuntime.DefaultType = FooterType.TypeUnit;
				FooterRuntime.CurrentType = FooterType.TypeUnit;
				break;

			// 召喚画面系
			case "summon_top_page":
				FooterRuntime.IsFooterMenu = false;
				FooterRuntime.IsFooterOpenButton = true;
				FooterRuntime.IsFooterSubMenu = false;
				FooterRuntime.DispFooterMenu  = false;
				FooterRuntime.DispFooterSubMenu = false;
				FooterRuntime.DispHomePageButton = false;
				FooterRuntime.DefaultType = FooterType.TypeSummon;
				FooterRuntime.CurrentType = FooterType.TypeSummon;
				break;

			// アイテムショップ系
			case "shop_top_page":
				FooterRuntime.IsFooterMenu = false;
				FooterRuntime.IsFooterOpenButton = true;
				FooterRuntime.IsFooterSubMenu = false;
				FooterRuntime.DispFooterMenu  = false;
				FooterRuntime.DispFooterSubMenu = false;
				FooterRuntime.DispHomePageButton = false;
				FooterRuntime.DefaultType = FooterType.TypeShop;
				FooterRuntime.CurrentType = FooterType.TypeShop;
				break;

			// その他メニュー系
			case "menu_agreement_page":
			// Menu, mission, friend list, item, present and materia pages all share this TypeOther
			// set; "friend_select_page" is grouped with the quest pages above instead.
			case "menu_credit_page":
			case "menu_invitation_page":
			case "menu_link_page":
			case "menu_migration_publication_page":
			case "menu_migration_enter_page":
			case "menu_playerinfo_page":
			case "menu_serial_code_page":
			case "menu_setting_page":
			case "menu_story_page":
			case "menu_unitlist_page":
			case "mission_top_page":
			case "mission_history_page":
			case "mission_history_detail_page":
			case "friend_list_page":
			case "friend_notice_page":
			case "friend_search_result_page":
			case "item_list_page":
			case "pentagram_page":
			case "present_box_page":
			case "material_page":
			case "evolution_material_page":
			case "materia_enhancement_page":
			case "materia_sale_page":
				FooterRuntime.IsFooterMenu = false;
				FooterRuntime.IsFooterOpenButton = true;
				FooterRuntime.IsFooterSubMenu = false;
				FooterRuntime.DispFooterMenu  = false;
				FooterRuntime.DispFooterSubMenu = false;
				FooterRuntime.DispHomePageButton = false;
				FooterRuntime.DefaultType = FooterType.TypeOther;
				FooterRuntime.CurrentType = FooterType.TypeOther;
				break;

			// Any page name not listed, including null, turns off both IsFooterMenu and
			// IsFooterOpenButton, so SetFooterMenu has nothing to show, and the types fall back to
			// TypeHome.
			default:
				FooterRuntime.IsFooterMenu = false;
				FooterRuntime.IsFooterOpenButton = false;
				FooterRuntime.IsFooterSubMenu = false;
				FooterRuntime.DispFooterMenu  = false;
				FooterRuntime.DispFooterSubMenu = false;
				FooterRuntime.DispHomePageButton = false;
				FooterRuntime.DefaultType = FooterType.TypeHome;
				FooterRuntime.CurrentType = FooterType.TypeHome;
				break;
		}
		// Runs after the switch, so the tutorial state has the last word on the per-button flags
		// whichever page was chosen.
		setTutorial( );
	}

	/********************
	 * フッターメニュー表示変数に合わせたメニューのレイアウトを構成する
	 *******************/
	public static void SetFooterMenu()
	{
		// フッター無効の場合は処理を抜ける
		FooterMenuRuntimeModel FooterRuntime = FooterMenuRuntimeModel.Get();
		// While the footer is disabled the layout is left as it was; the flags written by
		// SetFooterMenuRuntime are kept and are applied by the first SetFooterMenu call after
		// SetIsFooterDisable(false).
		if (FooterRuntime.IsFooterDisable == true)
		{
			return;
		}

		// フッターコントローラを実体化
		getFooterController();

		// レイアウトを作成します
		if (FooterController != null)
		{
			// フッターメニューの表示制御
			ChangeFooterMenuLayer(FooterRuntime.FooterLayer);


			// The stored layer is reapplied just above before the visible modes are handled. For
			// the home flag set (IsFooterMenu true, IsFooterOpenButton false), this shows the
			// bottom buttons, sets the open-button status false and hides the close button. For a
			// quest page set (false, true), it activates the prefab root, sets the status true and
			// hides the close button. With both false the block is skipped and nothing is hidden
			// here.
			if ((FooterRuntime.IsFooterMenu == true) || (FooterRuntime.IsFooterOpenButton == true))
			{
				// フッター表示中
				if (FooterRuntime.IsFooterMenu == true)
				{
					// フッターの表示
					FooterController.FooterMenuBottomButtonsAppear();
				}
				// フッター表示は、常時オープンボタンの表示で処理していく
				if (FooterRuntime.IsFooterOpenButton == true)
				{
					// フッターコントローラのレイヤー
					if (FooterController.PrefabRoot.activeSelf == false)
					{
						FooterController.PrefabRoot.SetActive(true);
					}

					// オープンボタンの表示
					FooterController.SetOpenButtonStatus(true);
					if (FooterController.CloseButton.activeSelf == true)
					{
						FooterController.CloseButton.SetActive(false);
					}
				}
				else
				{
					// オープンボタンの非表示
					FooterController.SetOpenButtonStatus(false);
					if (FooterController.CloseButton.activeSelf == true)
					{
						FooterController.CloseButton.SetActive(false);
					}
				}


				// フォームの展開(チュートリアル開始時の初期表示メニューの場合に展開する)
				if (FooterRuntime.IsFooterSubMenu == true)
				{
					// Expands the sub-menu as if the open button were tapped. Every
					// SetFooterMenuRuntime branch clears IsFooterSubMenu, so only the tutorial
					// helpers below lead here.
					FooterController.OnOpenButtonClicked();
				}
			}

			// Checked last and outside the block above, so when the tutorial forbids the footer
			// the open and close buttons end up hidden even if the steps above just showed them.
			if (TutorialManager.CanShowFooter() == false)
			{
				FooterController.OpenButton.SetActive(false);
				FooterController.CloseButton.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Only activates the prefab root; the open and close buttons are not touched, and with no
	/// controller the call does nothing.
	/// </summary>
	public static void ChangeFooterMenuEnable()
	{
		// フッターコントローラを実体化
		getFooterController();

		// フッターコントローラのレイヤー
		if (FooterController != null)
		{
			if (FooterController.PrefabRoot.activeSelf == false)
			{
				FooterController.PrefabRoot.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Mirrors ChangeFooterMenuEnable: deactivates the prefab root if it is active, and does
	/// nothing when no controller exists.
	/// </summary>
	public static void ChangeMenuDisable()
	{
		// フッターコントローラを実体化
		getFooterController();

		// フッターコントローラのレイヤー
		if (FooterController != null)
		{
			if (FooterController.PrefabRoot.activeSelf == true)
			{
				FooterController.PrefabRoot.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Writes the same value into each button flag it lists: false for all of them while
	/// TutorialManager.CanShowFooter() is false, true otherwise. Outside the tutorial every listed
	/// flag goes back to true, so a single-button state left by a ShowFooterMenuTutorial method is
	/// replaced on the next SetFooterMenuRuntime.
	/// </summary>
	private static void setTutorial()
	{
		FooterMenuRuntimeModel FooterRuntime = FooterMenuRuntimeModel.Get();
		if (TutorialManager.CanShowFooter() == false ) {
			FooterRuntime.FooterOpenButton				= false;
			FooterRuntime.FooterCloseButton				= false;
			FooterRuntime.HomeButton					= false;
			FooterRuntime.QuestButton					= false;
			FooterRuntime.UnitButton					= false;
			FooterRuntime.SummonButton					= false;
			FooterRuntime.ShopButton					= false;
			FooterRuntime.OtherButton					= false;
			FooterRuntime.QuestSubMenuStoryButton		= false;
			FooterRuntime.QuestSubMenuDailyButton		= false;
			FooterRuntime.QuestSubMenuPvpButton			= false;
			FooterRuntime.QuestSubMenuAreaButton		= false;
			FooterRuntime.QuestSubMenuTowerButton		= false;
			FooterRuntime.UnitSubMenuCompositionButton	= false;
			FooterRuntime.UnitSubMenuEnhancementButton	= false;
			FooterRuntime.UnitSubMenuUnionButton		= false;
			FooterRuntime.UnitSubMenuEvolutionButton	= false;
			FooterRuntime.UnitSubMenuSaleButton			= false;
			FooterRuntime.UnitSubMenuUnitListButton		= false;
			FooterRuntime.OtherSubMenuUserInfoButton	= false;
			FooterRuntime.OtherSubMenuGuideButton		= false;
			FooterRuntime.OtherSubMenuItemButton		= false;
			FooterRuntime.OtherSubMenuDataTransferButton= false;
			FooterRuntime.OtherSubMenuStoryButton		= false;
			FooterRuntime.OtherSubMenuHelpButton		= false;
			FooterRuntime.OtherSubMenuMissionButton		= false;
			FooterRuntime.OtherSubMenuSoundButton		= false;
			FooterRuntime.OtherSubMenuPictorialButton	= false;
			FooterRuntime.OtherSubMenuSerialButton		= false;
			FooterRuntime.OtherSubMenuInviteButton		= false;
			FooterRuntime.OtherSubMenuFriendButton		= false;
			FooterRuntime.OtherSubMenuAgreementButton	= false;
			FooterRuntime.OtherSubMenuCreditButton		= false;
		}else
		{
			FooterRuntime.FooterOpenButton				= true;
			FooterRuntime.FooterCloseButton				= true;
			FooterRuntime.HomeButton					= true;
			FooterRuntime.QuestButton					= true;
			FooterRuntime.UnitButton					= true;
			FooterRuntime.SummonButton					= true;
			FooterRuntime.ShopButton					= true;
			FooterRuntime.OtherButton					= true;
			FooterRuntime.QuestSubMenuStoryButton		= true;
			FooterRuntime.QuestSubMenuDailyButton		= true;
			FooterRuntime.QuestSubMenuPvpButton			= true;
			FooterRuntime.QuestSubMenuTowerButton		= true;
			FooterRuntime.QuestSubMenuAreaButton		= true;
			FooterRuntime.UnitSubMenuCompositionButton	= true;
			FooterRuntime.UnitSubMenuEnhancementButton	= true;
			FooterRuntime.UnitSubMenuUnionButton		= true;
			FooterRuntime.UnitSubMenuEvolutionButton	= true;
			FooterRuntime.UnitSubMenuSaleButton			= true;
			FooterRuntime.UnitSubMenuUnitListButton		= true;
			FooterRuntime.OtherSubMenuUserInfoButton	= true;
			FooterRuntime.OtherSubMenuGuideButton		= true;
			FooterRuntime.OtherSubMenuItemButton		= true;
			FooterRuntime.OtherSubMenuDataTransferButton= true;
			FooterRuntime.OtherSubMenuStoryButton		= true;
			FooterRuntime.OtherSubMenuHelpButton		= true;
			FooterRuntime.OtherSubMenuMissionButton		= true;
			FooterRuntime.OtherSubMenuSoundButton		= true;
			FooterRuntime.OtherSubMenuPictorialButton	= true;
			FooterRuntime.OtherSubMenuSerialButton		= true;
			FooterRuntime.OtherSubMenuInviteButton		= true;
			FooterRuntime.OtherSubMenuFriendButton		= true;
			FooterRuntime.OtherSubMenuAgreementButton	= true;
			FooterRuntime.OtherSubMenuCreditButton		= true;
		}
	}


	// 出撃ボタンのみタップされるモード(召喚画面用)
	public static void ShowFooterMenuTutorialSummon()
	{
		// Only sets flags and clears none, so after setTutorial has set the button flags false,
		// just the summon button is turned on. Unlike the other tutorial modes it also sets
		// IsFooterMenu so the bottom buttons show. forceFreeze is written on the cached controller
		// without a lookup, so the controller must already be cached, and the flags are drawn at
		// the next SetFooterMenu.
		FooterMenuRuntimeModel FooterRuntime = FooterMenuRuntimeModel.Get();
		FooterRuntime.IsFooterMenu = true;
		FooterRuntime.IsFooterOpenButton = true;
		FooterRuntime.SummonButton = true;
		FooterController.forceFreeze = true;
	}
	
	// 編成ボタンのみタップされるモード(編成画面用)
	public static void ShowFooterMenuTutorialPartySelect()
	{
		FooterMenuRuntimeModel FooterRuntime = FooterMenuRuntimeModel.Get();
		// IsFooterSubMenu makes the next SetFooterMenu expand the sub-menu through
		// OnOpenButtonClicked, under TypeUnit, with only the composition button turned on among
		// the flags this method writes.
		FooterRuntime.IsFooterOpenButton = true;
		FooterRuntime.IsFooterSubMenu = true;
		FooterRuntime.UnitSubMenuCompositionButton = true;
		FooterRuntime.DefaultType = FooterType.TypeUnit;
		FooterController.forceFreeze = true;
	}

	// 強化ボタンのみタップされるモード(エンハンスメント画面用)
	public static void ShowFooterMenuTutorialEnhancement()
	{
		FooterMenuRuntimeModel FooterRuntime = FooterMenuRuntimeModel.Get();
		// Same pattern as the party mode, with only the enhancement sub-button turned on.
		FooterRuntime.IsFooterOpenButton = true;
		FooterRuntime.IsFooterSubMenu = true;
		FooterRuntime.UnitSubMenuEnhancementButton = true;
		FooterRuntime.DefaultType = FooterType.TypeUnit;
		FooterController.forceFreeze = true;
	}

	// ストーリーボタンのみタップされるモード(すごろく画面用)
	public static void ShowFooterMenuTutorialMap()
	{
		FooterMenuRuntimeModel FooterRuntime = FooterMenuRuntimeModel.Get();
		// Differs from the other tutorial modes in two ways: it applies the flags at once by
		// calling SetFooterMenu, and it leaves forceFreeze unchanged.
		FooterRuntime.IsFooterOpenButton = true;
		FooterRuntime.IsFooterSubMenu = true;
		FooterRuntime.QuestSubMenuStoryButton = true;
		FooterRuntime.DefaultType = FooterType.TypeQuest;
		SetFooterMenu();
	}

	// 合成素材ボタンのみタップされるモード(素材一覧画面用)
	public static void ShowFooterMenuTutorialMaterial()
	{
		FooterMenuRuntimeModel FooterRuntime = FooterMenuRuntimeModel.Get();
		// Turns on the flag named UnitSubMenuEvolutionButton for this step, under TypeUnit like
		// the party and enhancement modes.
		FooterRuntime.IsFooterOpenButton = true;
		FooterRuntime.IsFooterSubMenu = true;
		FooterRuntime.UnitSubMenuEvolutionButton = true;
		FooterRuntime.DefaultType = FooterType.TypeUnit;
		FooterController.forceFreeze = true;
	}


	//--------------------------------------------------------------------------------
	// フッターメニューの表示基準レイヤーの設定
	//--------------------------------------------------------------------------------
	public static void SetFooterMenuLayer(int layer)
	{
		// The layer is stored before it is applied, because SetFooterMenu reapplies FooterLayer
		// and both visibility queries compare it with Config.LAYER_FOOTERMENU.
		FooterMenuRuntimeModel FooterRuntime = FooterMenuRuntimeModel.Get();
		FooterRuntime.FooterLayer = layer;
		ChangeFooterMenuLayer(layer);
	}

	//--------------------------------------------------------------------------------
	// フッターメニューのマスクレイヤー変更
	//--------------------------------------------------------------------------------
	public static void SetFooterCameraEventMask(int layer, bool setButtonAction = false )
	{
		getFooterController();
		if (FooterController != null)
		{
			// The mask has one bit per layer, so only the given layer receives this camera's
			// events; for example, layer 8 gives 1 << 8 = 256. C# takes an int shift count modulo
			// 32, so layers outside 0 to 31 wrap.
			FooterController.NGUICamera.eventReceiverMask = (1 << layer);
		}

		// The click action changes only when asked, and only for two layers: LAYER_NONE turns it
		// off and LAYER_FOOTERMENU turns it on; any other layer leaves it as it is.
		if (setButtonAction == true )
		{
			// ボタンのアクション状態をセットする
			if (layer == Config.LAYER_NONE)
			{
				SetClickActionFooterOpenButton(false);
			}
			else if (layer == Config.LAYER_FOOTERMENU)
			{
				SetClickActionFooterOpenButton(true);
			}
		}
	}

	//--------------------------------------------------------------------------------
	// フッターメニューの表示レイヤーの変更
	//--------------------------------------------------------------------------------
	public static void ChangeFooterMenuLayer(int layer)
	{
		getFooterController();
		if (FooterController != null)
		{
			// The change starts two levels above the controller, at its parent's parent, and
			// recurses through the children, so the controller's transform needs both a parent and
			// a grandparent.
			LayerManager.ChangeLayerRecursively(FooterController.transform.parent.transform.parent, layer);
		}
	}

	//--------------------------------------------------------------------------------
	// フッター無効状態切り替え
	//--------------------------------------------------------------------------------
	public static void SetIsFooterDisable(bool status)
	{
		FooterMenuRuntimeModel FooterRuntime = FooterMenuRuntimeModel.Get();
		// Only stores the flag; nothing changes on screen until SetFooterMenu or the visibility
		// queries read it.
		FooterRuntime.IsFooterDisable = status;
	}

	//--------------------------------------------------------------------------------
	// フッターメニューの解放フィールド県情報を補充する
	//--------------------------------------------------------------------------------
	public static void RefreshFieldSummary()
	{
		// フィールド情報の実体化
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<FieldSummaryListRes>("/home/get_field_summary_list/",OnReceiveFieldSummary);
		// The response is handled in OnReceiveFieldSummary, passed in as the callback, not here.
		Singleton<APIManager>.Instance.StartConnection(api);
	}

	private static void OnReceiveFieldSummary( FieldSummaryListRes res )
	{
		if (res.header.IsSuccess() == true)
		{
			// DBへの保存
			Singleton<DataBase>.Instance.DeleteModel<FieldSummaryModel[]>();
			// The stored FieldSummaryModel array is deleted before the new list is set, so the
			// server's list replaces the old one rather than adding to it. On failure the stored
			// data and icons are kept and only a warning is logged.
			Singleton<DataBase>.Instance.SetModel<FieldSummaryModel[]>(res.fieldSummaryList);

			// 解放フィールド県情報を更新する
			getFooterController();
			// FooterController is used right after the lookup with no null check, so this path
			// expects the footer controller to exist when the response arrives.
			FooterController.InitFieldIcon();
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	//--------------------------------------------------------------------------------
	// フッター開くボタンのアクションの状態を切り替える
	//--------------------------------------------------------------------------------
	public static void SetClickActionFooterOpenButton(bool status = true)
	{
		FooterMenuRuntimeModel FooterRuntime = FooterMenuRuntimeModel.Get();
		if (status == true)
		{
			// Stores the requested state, then hides the open button at once and calls
			// SetOpenButtonStatus(true) on the controller for both values of status, so only the
			// stored FooterOpenButton flag differs between the two calls.
			FooterRuntime.FooterOpenButton = true;
		}
		else
		{
			FooterRuntime.FooterOpenButton = false;
		}
		
		getFooterController ();
		if (FooterController != null)
		{
			// 開くボタンを即座に非表示に
			FooterController.OpenButton.SetActive(false);

			// 開くボタンの状態を即座に反映
			FooterController.SetOpenButtonStatus(true);
		}
	}

	//--------------------------------------------------------------------------------
	// フッター開くボタンの状態を切り替える
	//--------------------------------------------------------------------------------
	public static void SetOpenButtonStatus(bool status)
	{
		getFooterController ();
		// Has no null check, unlike most helpers here, so the footer controller must be present in
		// the scene.
		FooterController.SetOpenButtonStatus(status);
	}

	//--------------------------------------------------------------------------------
	// ホーム画面のフッターよりエフェクト設定用の内側のカメラのコライダー状態を切り替える
	//--------------------------------------------------------------------------------
	public static void SetEffectCameraColliderStatus(bool status)
	{
		getFooterController ();
		if (FooterController != null)
		{
			// Passing true activates the EffectCamera object but disables its Camera and UISprite
			// components, so the object is present without drawing. Passing false deactivates the
			// object and re-enables both components.
			if (status == true)
			{
				FooterController.EffectCamera.gameObject.SetActive(true);
				FooterController.EffectCamera.GetComponent<Camera>().enabled = false;
				FooterController.EffectCamera.GetComponent<UISprite>().enabled = false;
			}
			else
			{
				FooterController.EffectCamera.gameObject.SetActive(false);
				FooterController.EffectCamera.GetComponent<Camera>().enabled = true;
				FooterController.EffectCamera.GetComponent<UISprite>().enabled = true;
			}
		}
	}

	//--------------------------------------------------------------------------------
	// スクショ制御
	//--------------------------------------------------------------------------------
	public static bool IsFooterMenuVisibleAndOpened()
    {
	    FooterMenuRuntimeModel runtime = FooterMenuRuntimeModel.Get();
	    // Returns true only when all five conditions hold: the footer is on LAYER_FOOTERMENU, it
	    // is not disabled, the close button is allowed, DispFooterMenu is set and the current tab
	    // is not TypeHome. On the home page it returns false whatever the other flags are, because
	    // CurrentType is TypeHome.
	    if ( (runtime.FooterLayer == Config.LAYER_FOOTERMENU)
		    	&& (runtime.IsFooterDisable == false)
	    		&& (runtime.FooterCloseButton == true)
	    		&& (runtime.DispFooterMenu == true)
	    		&& (runtime.CurrentType != FooterType.TypeHome)
	    		)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public static bool IsFooterMenuVisibleAndClosed()
    {
	    FooterMenuRuntimeModel runtime = FooterMenuRuntimeModel.Get();
	    // Requires DispFooterMenu false where the opened check requires it true, so the two
	    // queries never both return true. A home-page flag set returns false here because
	    // IsFooterOpenButton is false for it.
	    if ( (runtime.FooterLayer == Config.LAYER_FOOTERMENU)
		    	&& (runtime.IsFooterDisable == false)
	    		&& (runtime.IsFooterOpenButton == true)
	    		&& (runtime.FooterOpenButton == true)
	    		&& (runtime.DispFooterMenu == false)
	    		)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}
