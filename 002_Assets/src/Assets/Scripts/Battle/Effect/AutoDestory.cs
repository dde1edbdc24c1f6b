/*
 * Each LateUpdate asks IsFinished. The base class answers true, so on its own it removes its
 * target in its first LateUpdate.
 */
using System;
using UnityEngine;

/// <summary>
/// 終わったら target(指定がなければ自分)を消して OnDestoryObject を呼ぶ。終わりの判定は派生クラスが決める
/// </summary>
public class AutoDestory : MonoBehaviour
{
	public GameObject target;

	public event Action OnDestoryObject;

	protected virtual bool IsFinished()
	{
		return true;
	}

	void LateUpdate()
	{
		if (!IsFinished())
		{
			return;
		}
		enabled = false;
		// The handler is cleared and the component disabled before the call, so the handler runs
		// once.
		Action callback = OnDestoryObject;
		OnDestoryObject = null;
		if (callback != null)
		{
			callback();
		}
		Destroy(target != null ? target : gameObject);
	}
}
