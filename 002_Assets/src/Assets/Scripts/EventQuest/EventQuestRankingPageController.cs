/*
 * A quest result step that shows the current distance and one entry per CompetitionRankModel held
 * in BattleEffectModel. A click or quick skip moves on to the next step. IsSkip makes the step
 * sequence pass over it for every battle type except Competition and Joint. OnEnable also advances
 * at once when there is no battle effect data.
 */
using UnityEngine;


public class EventQuestRankingPageController : QuestResultStepController
{
	public UILabel crntDistance;

	public UIGrid rankingGrid;
	public GameObject rankingBase;
	public GameObject QuickSkip;
	
	void Awake()
	{
		if (this.QuickSkip != null) {
			RegistUIButton(this.QuickSkip, "OnQuickSkipClicked");
		}
	}

	public void OnQuickSkipClicked()
	{
		Singleton<SoundManager>.Instance.StopSE();
		// DontRequireReceiver keeps SendMessage from raising an error when nothing on
		// resultPageController handles SetQuickSkipState.
		resultPageController.SendMessage("SetQuickSkipState", true, SendMessageOptions.DontRequireReceiver);
		this.GoNext();
	}


	public override void OnClick()
	{
		// ´üÂÔ¤ËÈø¤¹¤ë¥Õ¥í¡¼¤Ê¤¤¡¢¼¡¥¹¥Æ¥Ã¥×¤Ø
		this.GoNext();
	}


	public override bool IsSkip()
	{
		bool result = false;

		BattleSelectedModel selectedModel = BattleSelectedModel.Get();
		// Only competition and joint battles carry ranking data, so any other type skips this
		// step.
		if (selectedModel.battleType != BattleType.Competition && selectedModel.battleType != BattleType.Joint) {

			// ³¤´ÖÍÆ¥Ç¡¼¥¿¤ÎºîÀ®¤¬¤Ç¤­¤Æ¤¤¤Ê¤¤¤Î¤Ç¡¢¥¹¥­¥Ã¥×¤¹¤ë
			result = true;
		}

		return result;
	}


	private void OnEnable()
	{
		// CmnHeader Æå¥ë¤ÎÀÐ¤êÌá¤·
		base.SetAtlasTexture(false);
		base.SetLabelText(false);

		// ³¤´ÖÍÆÃÍÅÐÏ¿Ä´ÀÐ¸ø¤ò¼èÆÀ
		BattleEffectModel battleEffect = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
		// Without battle effect data there is nothing to list, so the step advances immediately.
		if(battleEffect == null ){
			this.GoNext ();
			return;
		}
		// The localized prefix is followed by the distance and "[-]m"; "[-]" is NGUI markup that
		// ends a color the prefix may start.
		this.crntDistance.text = Daldatra.Localization.getText("text_15_1699") + battleEffect.distance+"[-]m";
		foreach (CompetitionRankModel model in battleEffect.rankingData) {
			GameObject obj = NGUITools.AddChild(this.rankingGrid.gameObject, this.rankingBase);
			
			EventQuestRankingBaseController controller = obj.GetComponent<EventQuestRankingBaseController>();
			controller.model = model;
			controller.Init();
			obj.SetActive(true);
			RegistUIButton(obj, "OnRankClicked");
			rankingGrid.Reposition();
		}

	}

	private void OnRankClicked() {

	}

}
