/*
 * Base for battle components: Init stores the context and then calls OnInit, so subclasses can
 * already use context there.
 */
using UnityEngine;

/// <summary>
/// バトルシーンのコンポーネントの基底。Init でバトルコンテキストを受け取り OnInit を呼ぶ
/// </summary>
public class BattleBehaviour : MonoBehaviour
{
	private BattleContext _context;

	public BattleContext context
	{
		get { return _context; }
	}

	public void Init(BattleContext context)
	{
		_context = context;
		OnInit();
	}

	protected virtual void OnInit()
	{
	}
}
