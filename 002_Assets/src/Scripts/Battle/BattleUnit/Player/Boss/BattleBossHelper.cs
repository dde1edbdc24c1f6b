/*
 * Drives a boss's Animator and its death visuals. OnEnable takes the BattleBoss and the Animator
 * from the same GameObject, so both must be there before it is enabled and before any other method
 * here is called. SetAnimatorState maps a state to triggers or the walk flag, then mirrors it into
 * the integer parameter. DestroyBoss notifies each part and hides the object.
 * PlayDieSpriteAnimation starts a coroutine that waits, then fades or darkens the given sprites
 * over time.
 */
using UnityEngine;
using System.Collections;
public class BattleBossHelper : MonoBehaviour {

	private BattleBoss _boss;

	private BattleContext _battleContext;

	private Animator _animator;

	void OnEnable() {
		_boss = GetComponent<BattleBoss>();
		_battleContext = _boss.battleContext;
		_animator = GetComponent<Animator>();
	}

    public void SetAnimatorState(BossAnimatorState state)
    {
		switch(state) {
			case BossAnimatorState.Appear:
				_animator.SetTrigger("appear");
				break;
			case BossAnimatorState.ForceIdle:
				_animator.SetTrigger("idle");
				// One-shot states are written as Idle into the integer parameter, so the parameter
				// does not stay on them once the trigger has fired.
				state = BossAnimatorState.Idle;
				break;
			case BossAnimatorState.Walk:
				_animator.SetBool ("walk", true);
				break;
			case BossAnimatorState.WalkEnd:
				_animator.SetBool ("walk", false);
				break;
			case BossAnimatorState.LeftDie:
				_animator.SetTrigger("idle");
				_animator.SetTrigger("leftDie");
				state = BossAnimatorState.Idle;
				break;
			case BossAnimatorState.CenterDie:
				_animator.SetTrigger("idle");
				_animator.SetTrigger("centerDie");
				state = BossAnimatorState.Idle;
				break;
			case BossAnimatorState.RightDie:
				_animator.SetTrigger("idle");
				_animator.SetTrigger("rightDie");
				state = BossAnimatorState.Idle;
				break;
		}
		_animator.SetInteger("state", (int)state);
	}

    public void DestroyBoss()
    {
		//Destroyは主力と子どもにも個別でかける
		foreach(var part in _boss.parts) {
			part.unitContext.NoticeDestroy();
		}

		//スクリプトでアニメーションのオブジェクトをなくす
		gameObject.SetActive(false);
	}
	
	public void PlayDieSpriteAnimation(BossDieAnimationType dieAnimationType, float eraseTime, float waitTime, SpriteRenderer[] spriteList) 
	{
		switch(dieAnimationType) 
		{
		case BossDieAnimationType.Erase:
			Erase(eraseTime, waitTime, spriteList);
			break;
		case BossDieAnimationType.Gray:
			Gray(eraseTime, waitTime, spriteList);
			break;
		default:
			break;	
		}	
	}
	
	private void Erase(float eraseTime, float waitTime, SpriteRenderer[] spriteList)
	{
		StartCoroutine(EraseCoroutine(eraseTime, waitTime, spriteList));
	}
	
	private IEnumerator EraseCoroutine(float eraseTime, float waitTime, SpriteRenderer[] spriteList)
	{
		//指定秒数待ってから、さらに指定秒数かけてスプライトを0にするまでフェードアウト処理
		
		//待ち
		yield return new WaitForSeconds (waitTime);
		//フェードアウト
		float alpha = spriteList[0].color.a;
		while (spriteList[0].color.a>0)//1つプライトのアルファが0になってたら全部0のはずなんで
		{
			// Alpha falls by 1/eraseTime per second, so eraseTime 2 takes a fully opaque sprite to
			// 0 in 2 seconds. RGB is reset to white on every frame. spriteList must hold at least
			// one renderer.
			alpha -= (1.0f/eraseTime) * Time.deltaTime;
			if(alpha<0){alpha=0;}
			
			//プライトのwデータを取る事で、一時間かけて0にする
			foreach (SpriteRenderer sr in spriteList) {
				sr.color = new Color (1f, 1f, 1f, alpha);
			}
			yield return 0;
		}
		//今はフェードアウト終わったら何もせずストップ。
	}

	private void Gray(float eraseTime, float waitTime, SpriteRenderer[] spriteList) {
		
		StartCoroutine (GrayCoroutine (eraseTime,waitTime, spriteList));
	}
	
	private IEnumerator GrayCoroutine(float eraseTime, float waitTime, SpriteRenderer[] spriteList) {
		//指定秒数待ってから、さらに指定秒数かけてスプライトをグレーにする処理
		
		//待ち
		yield return new WaitForSeconds (waitTime);
		//グレーアウト
		float rgb = 1f;

		while(spriteList[0].color.r > 0.3f)
		{
			// rgb falls from 1 at 1/eraseTime per second and stops at 0.3, so eraseTime 2 takes
			// 1.4 seconds. Alpha is forced to 1.
			rgb -= (1.0f/eraseTime) * Time.deltaTime;
			if(rgb < 0.3f){rgb = 0.3f;}
			
			//時間をかけてスプライトを暗くする
			foreach (SpriteRenderer sr in spriteList) {
				sr.color = new Color (rgb, rgb, rgb, 1f);
			}
			yield return 0;
		}
		//今はグレーアウト終わったら何もせずストップ。
	}
}
