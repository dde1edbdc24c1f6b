/*
 * Shows the tutorial hint for TutorialManager.ppt_id over the current page and keeps it in step
 * with that id. Update compares showingPpt with ppt_id every frame and calls Reset on any
 * difference. Reset records the id as shown, leaves active only the anchor children named for it,
 * and decides the tap button and the footer highlight. OnTouchButtonClicked gives the area and
 * quest-selection pages their cameras back and deactivates this overlay page.
 */
using UnityEngine;

/// <summary>
/// チュートリアルの案内を前のページに重ねる: アンカーの下の "Ppt_<ppt_id>" の案内だけを表示する
/// </summary>
public class TutorialOverlayPageController : UIControllerBase
{
	public Transform AnchorCenter;
	public Transform AnchorTopRight;
	public GameObject TouchButton;

	private void Awake()
	{
		RegistUIButtonWithoutDelay(TouchButton, "OnTouchButtonClicked");
	}

	private void OnEnable()
	{
		SetAtlasTexture(false);
		SetLabelText(false);
		// Reset runs on every enable, not only when the id changes, so reopening the overlay with
		// the same id still redraws the hint.
		Reset();
	}

	// 案内の番号が変わったら出し直す(showingPpt を -1 にすると出し直しになる)
	private void Update()
	{
		if (TutorialManager.showingPpt != TutorialManager.ppt_id)
		{
			Reset();
		}
	}

	/// <summary>表示中の案内を消して、現在の TutorialManager.ppt_id の案内を出し直す</summary>
	public void Reset()
	{
		TutorialManager.showingPpt = TutorialManager.ppt_id;
		foreach (Transform anchor in new Transform[] { AnchorCenter, AnchorTopRight })
		{
			if (anchor == null)
			{
				continue;
			}
			anchor.gameObject.SetActive(true);
			foreach (Transform child in anchor)
			{
				// With ppt_id 212, for example, only the child named Ppt_212 under each anchor
				// stays active and every other child is hidden.
				child.gameObject.SetActive(child.name == "Ppt_" + TutorialManager.ppt_id);
			}
		}
		// 開放したマップ(331)とクエスト選択(333)の案内は、ページのカメラを止めているので、タップで閉じる
		TouchButton.SetActive(TutorialManager.ppt_id == 331 || TutorialManager.ppt_id == 333);
		// 案内が指すフッターのボタンだけを出す(召喚を案内する 205、編成を案内する 212、ストーリーを案内する 9221、強化を案内する 227、進化を案内する 273)
		if (FooterMenuUtility.getFooterController() == null)
		{
			return;
		}
		if (TutorialManager.ppt_id == 205)
		{
			FooterMenuUtility.ShowFooterMenuTutorialSummon();
		}
		else if (TutorialManager.ppt_id == 212)
		{
			FooterMenuUtility.ShowFooterMenuTutorialPartySelect();
		}
		else if (TutorialManager.ppt_id == 9221)
		{
			FooterMenuUtility.ShowFooterMenuTutorialMap();
		}
		else if (TutorialManager.ppt_id == 227)
		{
			FooterMenuUtility.ShowFooterMenuTutorialEnhancement();
		}
		else if (TutorialManager.ppt_id == 273)
		{
			FooterMenuUtility.ShowFooterMenuTutorialMaterial();
		}
	}

	/// <summary>案内を閉じて、止めていたページのカメラとキャラクターを戻す。マップ開放の案内(331)を閉じるとマップ開放チュートリアルの終わり</summary>
	public void OnTouchButtonClicked()
	{
		if (TutorialManager.ppt_id == 331)
		{
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.ReleaseFirstMapEndAfterTutorial);
		}
		// FindObjectOfType returns null when that page is not loaded, so each restore step runs
		// only for a page that is present.
		AreaPageController area = FindObjectOfType<AreaPageController>();
		if (area != null)
		{
			area.SetCharacterVisible();
			area.SetMainCameraEnable(true);
		}
		QuestSelectionPageController quest = FindObjectOfType<QuestSelectionPageController>();
		if (quest != null)
		{
			quest.SetMainCameraEnable(true);
		}
		Singleton<PageLoader>.Instance.SetPageActive("tutorial_overlay_page", false);
	}
}
