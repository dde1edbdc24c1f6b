/*
 * Shows one side's party HP in a PvP battle as a slider that tweens toward the new value, with a
 * colour that blends between green, yellow and red. Init subscribes to the player or enemy HP
 * event and fills the bar. Each change restarts a value tween from the HP currently shown, and a
 * colour tween when the band changes. Tween names include the instance id, so restarts and
 * OnDisable stop only this bar's tweens.
 */
using UnityEngine;
using System.Collections;

public class PvpHpBar : MonoBehaviour {

	public UISlider slider;
	public UISprite barSprite;
	float _tweenTime = 0.25f;

	BattleContext _context;
	UnitType _type;
	int _partyTotalHp;
	int _partyHp;
	float _viewHp;
	string _tweenName;
	string _tweenColorName;

	Color fromColor;
	Color toColor;

	void Start() {
		_tweenName = GetInstanceID() + ":updatePvpHp";
		_tweenColorName = GetInstanceID() + ":updatePvpHpColor";
	}

	void OnDisable() {
		iTween.StopByName(_tweenName);
		iTween.StopByName(_tweenColorName);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(BattleContext context, UnitType type) {

		_context = context;
		_type = type;

		if (_type == UnitType.Player) {
			_context.OnChangePartyHp += OnChangePartyHp;
		} else {
			_context.OnChangePartyHpEnemy += OnChangePartyHp;
		}

		_partyTotalHp = _context.GetPartyTotalHp(_type);
		_partyHp = _partyTotalHp;
		UpdateViewHp(_partyHp);
	}

	public void OnChangePartyHp() {
		_partyHp = _context.GetPartyHp(_type, false);


		//Hpゲージのアニメーション
		StartTween();

		//Hpゲージ　色の変更
		var ar = (float)_partyHp / _partyTotalHp;

		Color nextColor;
		// Example: 40 of 100 HP gives 0.4, which is above 0.3 but not above 0.7, so the bar turns
		// yellow.
		if (ar > 0.7f) {
			nextColor = Color.green;
		} else if (ar > 0.3f) {
			nextColor = Color.yellow;
		} else {
			nextColor = Color.red;
		}

		// The colour tween restarts only when the band changes, so repeated hits within one band
		// don't restart the blend.
		if (nextColor != toColor) {
			toColor = nextColor;
			fromColor = barSprite.color;
			StartColorTween();
		}
	}

	private void UpdateViewHp(float hp) {
		_viewHp = hp;
		slider.value = hp / (float)_partyTotalHp;
	}

	private void UpdateViewColor(float value) {
		barSprite.color = Color.Lerp(fromColor, toColor, value);
	}

	private void StartTween() {

		iTween.StopByName(_tweenName);

		var hash = new Hashtable();
		hash["name"] = _tweenName;
		hash["from"] = _viewHp;
		hash["to"] = (float)_partyHp;
		hash["time"] = _tweenTime;
		hash["onupdate"] = "UpdateViewHp";
		iTween.ValueTo(gameObject, hash);
	}

	private void StartColorTween() {

		iTween.StopByName(_tweenColorName);

		var hash = new Hashtable();
		hash["name"] = _tweenColorName;
		hash["from"] = 0f;
		hash["to"] = 1f;
		hash["time"] = _tweenTime;
		hash["onupdate"] = "UpdateViewColor";
		iTween.ValueTo(gameObject, hash);
	}
}
