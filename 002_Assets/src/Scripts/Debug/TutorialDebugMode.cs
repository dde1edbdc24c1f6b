/*
 * Debug helper that starts the tutorial at a chosen point. setDebug turns the global in-tutorial
 * flag on or off from skipTutorial. StartTutorial resets the battle selection to field 1, world 1,
 * writes TutorialManager's static step, order, ppt_id and serif_id for StartFrom, and switches to
 * the page or battle scene where that step begins. Several enum values share a case and so start
 * from the same state.
 */
using UnityEngine;

public class TutorialDebugMode : MonoBehaviour
{
	/// <summary>
	/// Each member's value equals the number in its name, from 1 to 67.
	/// </summary>
	public enum TutorialStep
	{
		Step1 = 1,
		Step2 = 2,
		Step3 = 3,
		Step4 = 4,
		Step5 = 5,
		Step6 = 6,
		Step7 = 7,
		Step8 = 8,
		Step9 = 9,
		Step10 = 10,
		Step11 = 11,
		Step12 = 12,
		Step13 = 13,
		Step14 = 14,
		Step15 = 15,
		Step16 = 16,
		Step17 = 17,
		Step18 = 18,
		Step19 = 19,
		Step20 = 20,
		Step21 = 21,
		Step22 = 22,
		Step23 = 23,
		Step24 = 24,
		Step25 = 25,
		Step26 = 26,
		Step27 = 27,
		Step28 = 28,
		Step29 = 29,
		Step30 = 30,
		Step31 = 31,
		Step32 = 32,
		Step33 = 33,
		Step34 = 34,
		Step35 = 35,
		Step36 = 36,
		Step37 = 37,
		Step38 = 38,
		Step39 = 39,
		Step40 = 40,
		Step41 = 41,
		Step42 = 42,
		Step43 = 43,
		Step44 = 44,
		Step45 = 45,
		Step46 = 46,
		Step47 = 47,
		Step48 = 48,
		Step49 = 49,
		Step50 = 50,
		Step51 = 51,
		Step52 = 52,
		Step53 = 53,
		Step54 = 54,
		Step55 = 55,
		Step56 = 56,
		Step57 = 57,
		Step58 = 58,
		Step59 = 59,
		Step60 = 60,
		Step61 = 61,
		Step62 = 62,
		Step63 = 63,
		Step64 = 64,
		Step65 = 65,
		Step66 = 66,
		Step67 = 67
	}
	
	public bool debugMode;
	
	/// <summary>
	/// Read by setDebug: true clears TutorialManager.inTutorial, false sets it.
	/// </summary>
	public bool skipTutorial;
	
	/// <summary>
	/// Defaults to Step2, which opens the conversation page at the TutorialStart status.
	/// </summary>
	public TutorialStep StartFrom = TutorialStep.Step2;
	
	private void Start() {
	}
	
	/// <summary>
	/// Only toggles the flag and changes no page or step value.
	/// </summary>
	public void setDebug()
	{
		if (skipTutorial) {
			TutorialManager.inTutorial = false;
		} else {
			TutorialManager.inTutorial = true;
		}
	}
	
	public void StartTutorial()
	{
		
		// These defaults apply to every case; Step62 to Step64 override them, and Step22 writes
		// its own values through a second Get call.
		var model = BattleSelectedModel.Get();
		model.fieldId = 1;
		model.worldId = 1;
		
		// A StartFrom value without a case, such as Step67, writes only the model defaults above
		// and leaves the page unchanged.
		switch (StartFrom) {
		case TutorialStep.Step1:
			// Only step changes here; order, ppt_id and serif_id keep whatever values they already
			// had.
			TutorialManager.step = 1;
			
			PageSwitchManager.Instance.SwitchPage("tutorial_opening_page",  PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Normal, new TutorialOpeningPagePretask());
			
			break;
		case TutorialStep.Step2:
			TutorialManager.step = 2;
			TutorialManager.order = 1;
			TutorialManager.ppt_id = 11;
			// Step2 hands off to the conversation page for the TutorialStart status with order 1
			// and ppt_id 11.
			PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.TutorialStart));
			break;
		case TutorialStep.Step3:
			TutorialManager.step = 3;
			// Each tutorial battle sets order to -1, and the quest id passed to
			// BattleTutorialPreTask picks the battle, 90001 here.
			TutorialManager.order = -1;
			// ppt_id 30 is the first id in the battle tutorial page's step table, so that page
			// opens on its first panel when it is enabled.
			TutorialManager.ppt_id = 30;
			PageSwitchManager.Instance.SwitchScene("battle_scene", "battle_page", PageSwitchManager.Effect.Loading, new BattleTutorialPreTask(90001));
			break;
		case TutorialStep.Step4:
			TutorialManager.step = 4;
			TutorialManager.order = 18;
			TutorialManager.ppt_id = 47;
			PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FirstBattleEnd));

			break;
		case TutorialStep.Step5:
			TutorialManager.step = 4;
			TutorialManager.order = 26;
			TutorialManager.ppt_id = 54;
			PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.NameInputEnd));

			break;
		case TutorialStep.Step6:
			TutorialManager.step = 6;
			TutorialManager.order = -1;
			
			PageSwitchManager.Instance.SwitchScene("battle_scene", "battle_page", PageSwitchManager.Effect.Loading, new BattleTutorialPreTask(90002));
			break;
		case TutorialStep.Step7:
			TutorialManager.step = 7;
			TutorialManager.order = 63;
			PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new AreaPagePretask());
			break;
		case TutorialStep.Step8:
			TutorialManager.step = 8;
			TutorialManager.order = 98;
			PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new AreaPagePretask());
			break;
		case TutorialStep.Step9:
			TutorialManager.step = 9;
			TutorialManager.order = -1;
			// The quest is written to the selection model as well as passed to the pretask, and
			// both use the same id.
			model.questId = 90003;
			model.questStepId = 1;
			
			PageSwitchManager.Instance.SwitchScene("battle_scene", "battle_page", PageSwitchManager.Effect.Loading, new BattleTutorialPreTask(90003));
			break;
		case TutorialStep.Step10:
		// Step10 and Step11 both start at step 10 with order 142.
		case TutorialStep.Step11:
			TutorialManager.step = 10;
			TutorialManager.order = 142;
			
			PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new AreaPagePretask());
			break;
		case TutorialStep.Step12:
			TutorialManager.step = 12;
			TutorialManager.order = 148;
			model.questId = 90004;
			model.questStepId = 1;
			
			PageSwitchManager.Instance.SwitchScene("battle_scene", "battle_page", PageSwitchManager.Effect.Loading, new BattleTutorialPreTask(90004));
			break;
		case TutorialStep.Step13:
			TutorialManager.step = 13;
			TutorialManager.order = 156;
			PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new AreaPagePretask());
			break;
		case TutorialStep.Step14:
			TutorialManager.step = 14;
			TutorialManager.order = 170;
			PageSwitchManager.Instance.SwitchPage("summon_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new SummonTopPagePretask());
			break;
		case TutorialStep.Step15:
			TutorialManager.step = 15;
			TutorialManager.order = 173;
			PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask());
			break;
		case TutorialStep.Step16:
			TutorialManager.step = 16;
			// Step15 and Step16 differ only in the step value; both use order 173 and the area
			// page.
			TutorialManager.order = 173;
			PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask());
			break;
		case TutorialStep.Step17:
			TutorialManager.step = 17;
			TutorialManager.order = 180;
			PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask());
			break;
		case TutorialStep.Step18:
		case TutorialStep.Step19:
			// From here on the cases also set serif_id, and merged enum values share one start
			// state, here step 18 for both Step18 and Step19.
			TutorialManager.step = 18;
			TutorialManager.serif_id = 10001;
			TutorialManager.order = 1;
			PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask());

			break;
		case TutorialStep.Step20:
		case TutorialStep.Step21:
			// Here the shared step is the second value, 21, not the first.
			TutorialManager.step = 21;
			TutorialManager.serif_id = 10002;
			TutorialManager.order = 8;
			
			PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new AreaPagePretask());

			break;
		case TutorialStep.Step22:
			// Points the selection at area 4 and quest 10001 and sets IsBanner, then opens quest
			// selection for area 4 with that quest id.
			var model2 = BattleSelectedModel.Get();
			model2.areaId = 4;
			model2.fieldId = 1;
			model2.worldId = 1;
			model2.questId = 10001;
			model2.IsBanner = true;

			TutorialManager.step = 22;
			TutorialManager.serif_id = 10003;
			TutorialManager.order = 1;
			PageSwitchManager.Instance.SwitchPage("quest_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new QuestSelectionPagePretask(4, false, model2.questId));
			break;
		case TutorialStep.Step23:
		case TutorialStep.Step24:
			// The only case that calls the server first: SetTutorialStatus builds the
			// ReleaseFirstMapEnd request and StartConnection sends it. The statics and the home
			// page switch run only in the completion callback, so nothing changes until the
			// request finishes.
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.ReleaseFirstMapEnd, delegate(APIRequestBase api) {
				BasicConnectionUtility.Instance.StartConnection(api, delegate() {
					TutorialManager.step = 24;
					TutorialManager.serif_id = 10005;
					TutorialManager.order = 1;
					TutorialManager.ppt_id = 352;
					PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));
				}, PageSwitchManager.Effect.None);
			});
			break;
		case TutorialStep.Step25:
		case TutorialStep.Step26:
			// Steps 25 to 61 all open the home page with HomePagePretask(true) and order 1 and
			// differ only in step and serif_id; most groups start at their first value, so Step28,
			// for example, gives step 27.
			TutorialManager.step = 25;
			TutorialManager.serif_id = 10005;
			TutorialManager.order = 1;
			PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));

			break;
		case TutorialStep.Step27:
		case TutorialStep.Step28:
		case TutorialStep.Step29:
			TutorialManager.step = 27;
			TutorialManager.serif_id = 10007;
			TutorialManager.order = 1;
			PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));

			break;
		case TutorialStep.Step30:
		case TutorialStep.Step31:
		case TutorialStep.Step32:
			TutorialManager.step = 30;
			TutorialManager.serif_id = 10009;
			TutorialManager.order = 1;
			PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));

			break;
		case TutorialStep.Step33:
		case TutorialStep.Step34:
			TutorialManager.step = 33;
			TutorialManager.serif_id = 10003;
			TutorialManager.order = 1;
			PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));

			break;
		case TutorialStep.Step35:
		case TutorialStep.Step36:
		case TutorialStep.Step37:
			TutorialManager.step = 35;
			TutorialManager.serif_id = 10013;
			TutorialManager.order = 1;
			PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));

			break;
		case TutorialStep.Step38:
		case TutorialStep.Step39:
		case TutorialStep.Step40:
			TutorialManager.step = 38;
			TutorialManager.serif_id = 10015;
			TutorialManager.order = 1;
			PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));

			break;
		case TutorialStep.Step41:
		case TutorialStep.Step42:
		case TutorialStep.Step43:
		case TutorialStep.Step44:
			TutorialManager.step = 42;
			TutorialManager.serif_id = 10017;
			TutorialManager.order = 1;
			PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));

			break;
		case TutorialStep.Step45:
		case TutorialStep.Step46:
		case TutorialStep.Step47:
			TutorialManager.step = 45;
			TutorialManager.serif_id = 10019;
			TutorialManager.order = 1;
			PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));

			break;
		case TutorialStep.Step48:
		case TutorialStep.Step49:
		case TutorialStep.Step50:
			TutorialManager.step = 48;
			TutorialManager.serif_id = 10021;
			TutorialManager.order = 1;
			PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));

			break;
		case TutorialStep.Step51:
		case TutorialStep.Step52:
			TutorialManager.step = 51;
			TutorialManager.serif_id = 10023;
			TutorialManager.order = 1;
			PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));

			break;
		case TutorialStep.Step53:
		case TutorialStep.Step54:
		case TutorialStep.Step55:
			TutorialManager.step = 53;
			TutorialManager.serif_id = 10025;
			TutorialManager.order = 1;
			PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));

			break;
		case TutorialStep.Step56:
		case TutorialStep.Step57:
		case TutorialStep.Step58:
			TutorialManager.step = 56;
			TutorialManager.serif_id = 10027;
			TutorialManager.order = 1;
			PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));

			break;
		case TutorialStep.Step59:
		case TutorialStep.Step60:
		case TutorialStep.Step61:
			TutorialManager.step = 59;
			TutorialManager.serif_id = 10029;
			TutorialManager.order = 1;
			PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));

			break;
		case TutorialStep.Step62:
		case TutorialStep.Step63:
		case TutorialStep.Step64:
			// Reassigns the selection to field 2, world 0 and passes the same pair to
			// AreaPagePretask, replacing the defaults set at the top.
			model = BattleSelectedModel.Get();
			model.fieldId = 2;
			model.worldId = 0;
			TutorialManager.step = 62;
			TutorialManager.serif_id = 10031;
			TutorialManager.order = 1;
			PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(2, 0));

			break;
		case TutorialStep.Step65:
		case TutorialStep.Step66:
			// Step65 and Step66 both set step 66 and order 45 and open the conversation page for
			// LastStepStart.
			TutorialManager.step = 66;
			TutorialManager.serif_id = 10032;
			TutorialManager.order = 45;
			PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.LastStepStart));

			break;
		}
	}
}
