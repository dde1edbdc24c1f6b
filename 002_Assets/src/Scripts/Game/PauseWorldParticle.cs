/*
 * Pauses this particle when the battle moves to another world and resumes it on return. Init must
 * run before Start so the context exists for subscribing.
 */
using UnityEngine;

public class PauseWorldParticle : PauseParticle {

	BattleContext _context;

	public void Init(BattleContext battleContext) {
		_context = battleContext;
	}

	void Start() {
		_context.OnMoveAnotherWorld += Pause;
		_context.OnComeBackAnoterWorld += Resume;
	}

	void OnDestroy() {
		_context.OnMoveAnotherWorld -= Pause;
		_context.OnComeBackAnoterWorld -= Resume;
	}
}
