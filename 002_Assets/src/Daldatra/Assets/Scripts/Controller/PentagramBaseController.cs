/*
 * Places and styles one node of the ability pentagram from a UserAbilityDetailModel. Init runs on
 * the first Update after each enable, because OnDisable clears _init.
 */
using System;
using UnityEngine;

public class PentagramBaseController : MonoBehaviour
{
	public UISprite Img;
	public GameObject Effect;
	public UserAbilityDetailModel model;
	public int size;
	public bool black;
	public bool _init = false;
	
	// Update is called once per frame
	void Update () {
		if(!_init) {
			Init();	
		}
	}
	
	void OnDisable()
	{
		_init = false;
	}
	
	public void Init()
	{
		_init = true;
		if(model != null) {
			// "btn_red" nodes are drawn at 146 and get the "enable_btn_red" glow; all other nodes
			// are drawn at 110.
			if (model.abilityImg.Equals ("btn_red")) {
				Img.width = 146;
				Img.height = 146;
				Effect.GetComponent<UISprite>().width = 146;
				Effect.GetComponent<UISprite>().height = 146;
				Effect.GetComponent<UISprite>().spriteName = "enable_btn_red";
			} else {
				Img.width = 110;
				Img.height = 110;
			}
			// The status picks the suffix and the glow. LEARNING gives "_on" with the effect
			// shown, EQUIPPED gives "_on" without it, and any other status gives "_off"; for
			// example, "btn_red" when EQUIPPED becomes "btn_red_on".
			if(model.status == (int)Pentagram_AbilityStatus.LEARNING) {
				Img.spriteName = model.abilityImg + "_on";
				Effect.SetActive(true);
			} else if(model.status == (int)Pentagram_AbilityStatus.EQUIPPED) {
				Img.spriteName = model.abilityImg + "_on";
				Effect.SetActive(false);
			} else {
				Img.spriteName = model.abilityImg + "_off";
				Effect.SetActive(false);
			}
			transform.localPosition = new Vector3(model.positionx, model.positiony, 0);
			if(black)	Img.color = new Color(0.2f, 0.2f, 0.2f);
		}
		// Runs even with a null model; it uses the inverse of the grandparent's local rotation to
		// offset that rotation for this node.
		transform.localRotation = Quaternion.Inverse(transform.parent.parent.localRotation);
	}
}
