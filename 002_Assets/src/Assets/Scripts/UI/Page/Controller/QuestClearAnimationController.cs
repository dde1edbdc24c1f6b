/*
 * Plays the closing animation of the quest result and, once that animation stops, moves to the
 * next result step after waitTime. Joint and Competition battles show endContainer with the
 * distance covered, and PvP only sets the wait. Every other battle type shows the clear container
 * for the current language code: de and fr have their own, and anything else uses the default.
 */
using UnityEngine;

public class QuestClearAnimationController : QuestResultStepController  {

	public GameObject clearContainer;
	public GameObject clearContainerDE;
	public GameObject clearContainerFR;
	public Animation clearAnimation;
	public Animation clearAnimationDE;
	public Animation clearAnimationFR;

	public GameObject endContainer;
	public Animation endAnimation;
	public UILabel distanceLabel;

	/// <summary>
	/// Chooses which Animation Update watches: the language-specific clear animation when true,
	/// endAnimation when false.
	/// </summary>
	private bool _modeClear;
	public float waitTime;

	void OnEnable () {
		endContainer.SetActive(false);
		clearContainer.SetActive(false);

		var battleSelectedModel = BattleSelectedModel.Get ();
		BattleResultModel resultModel = DataBase.Instance.GetModel<BattleResultModel>();
		switch(battleSelectedModel.battleType) {
		case BattleType.Joint:
			
			_modeClear = false;
			
			// 距離表示
			distanceLabel.text = Daldatra.Localization.getText ("text_13_649") + resultModel.jointDistance.ToString() + "m[-]";
			endContainer.SetActive(true);
			break;
		case BattleType.Competition:


			waitTime = 3.0f;
			_modeClear = false;
			
			// 距離表示
			distanceLabel.text = string.Format(Daldatra.Localization.getText ("text_covered_distance_count"), resultModel.competitionDistance.ToString());
			endContainer.SetActive(true);

			break;

		case BattleType.Pvp:
			
			waitTime = 0.5f;
			break;

		default:
			_modeClear = true;
			showClearAnim();
			break;
		}
	}
	
	void Update () {

		bool isPlayingAnimation = true;
		if( _modeClear) {
			// The language switch must match showClearAnim's, so the animation watched belongs to
			// the container shown.
			switch( Daldatra.Localization.getLanguageCode() ){
				case "de":
				isPlayingAnimation = clearAnimationDE.isPlaying;
				break;
				
				case "fr":
					isPlayingAnimation = clearAnimationFR.isPlaying;
					break;
				
				case "en":
				default:
					isPlayingAnimation = clearAnimation.isPlaying;
					break;
			}
		} else {
			isPlayingAnimation = endAnimation.isPlaying;
		}
		
		if(isPlayingAnimation == true) return;

		StartCoroutine(WaitAndGoNext(waitTime));
	}

	/// <summary>
	/// Hides all three clear containers first, so only the one for the current language ends up
	/// active.
	/// </summary>
	private void showClearAnim() {
		clearContainer.SetActive(false);
		clearContainerDE.SetActive(false);
		clearContainerFR.SetActive(false);
		
		switch( Daldatra.Localization.getLanguageCode() ) {
			case "de":
			clearContainerDE.SetActive(true);
			break;
			
			case "fr":
				clearContainerFR.SetActive(true);
				break;
			
			case "en":
			default:
				clearContainer.SetActive(true);
				break;
		}
	}
}
