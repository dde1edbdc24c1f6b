/*
 * Shows a sequence of unit story entries on the quest result screen, one entry per click, taken
 * from the battle effect model. Awake blocks camera input and loads the entries, moving straight
 * on if there are none, otherwise showing the first. Each click blocks input again and advances
 * the index, then shows the next entry or restores the result title and moves on. Input is
 * re-enabled one second after each entry is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitStoryReleaseAnimationController : QuestResultStepController {

	public GameObject AnimationObject;
	public GameObject AnimationEN;
	public GameObject AnimationDE;
	public GameObject AnimationFR;
	public UILabel WorldName;
	public UILabel AreaName;
	public UILabel StoryName;
	public UITexture UnitCutIn;
	public GameObject ResultTitle;

	private UnitStoryMstModel[] _unitStoryMst;
	private int _currentPosition = 0;

	private void Awake() {
		// Input stays blocked until EnableCamera restores it, so clicks in the first second are
		// ignored.
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		BattleEffectModel effectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
		_unitStoryMst = effectModel.unitStoryMst;
		if (_unitStoryMst == null || _unitStoryMst.Length == 0) {
			GoNext();
			return;
		}
		_currentPosition = 0;
		ResultTitle.SetActive(false);
		FillAnimationInfo();
	}

	private void FillAnimationInfo(){
		StoryName.text = _unitStoryMst[_currentPosition].title;
		WorldName.text = _unitStoryMst[_currentPosition].worldName;
		AreaName.text = _unitStoryMst[_currentPosition].areaName;
		UnitCutIn.mainTexture = LoadCutInTexture(_unitStoryMst[_currentPosition].unitImg);
		// Any language code other than de or fr falls back to the English animation object.
		switch(Daldatra.Localization.getLanguageCode()){
		case "de":
			AnimationDE.SetActive(true);
			break;
		case "fr":
			AnimationFR.SetActive(true);
			break;
		case "en":
		default:
			AnimationEN.SetActive(true);
			break;
		}
		AnimationObject.SetActive(true);
		StartCoroutine(EnableCamera());
	}

	public override void OnClick() {
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		_currentPosition++;
		// With three entries, the third click makes _currentPosition 3, which ends the sequence.
		if(_unitStoryMst.Length <= _currentPosition){
			ResultTitle.SetActive(true);
			GoNext();
		}else{
			// Deactivating before refilling lets the animation object be activated again for the
			// next entry.
			AnimationObject.SetActive(false);
			FillAnimationInfo();
		}

	}

	private IEnumerator EnableCamera() {
		yield return new WaitForSeconds(1f);
		// The camera is checked because it may be destroyed during the one-second wait.
		if (resultPageController.NGUICamera != null) {
			resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
	}

	private Texture2D LoadCutInTexture(string unitImg) {
		var textureModel = TextureListModel.GetTextureModel("unit/cutin", unitImg + ".png", true);
		// A missing texture leaves the cut-in without a main texture instead of throwing.
		if (textureModel == null) {
			return null;
		}
		return textureModel.Texture;
	}
}
