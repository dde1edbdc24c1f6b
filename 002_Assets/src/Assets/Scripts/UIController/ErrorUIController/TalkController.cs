/*
 * Keeps a static handle to the most recently awakened instance and shows or hides its three child
 * objects together as one talk display.
 */
using UnityEngine;

/// <summary>
/// トーク表示ロード用ｃｓ
/// </summary>
public class TalkController : UIControllerBase
{
	public GameObject Label_N;
	public GameObject Label_Talk;
	public GameObject Sprite_Background;

	protected static TalkController sInstance;

	public void SetActive(bool b)
	{
		this.Label_N.SetActive(b);
		this.Label_Talk.SetActive(b);
		this.Sprite_Background.SetActive(b);
	}

	private void Awake()
	{
		// The last instance to wake wins.
		sInstance = this;
	}

	public static TalkController Instance
	{
		get
		{
			return sInstance;
		}
	}
}
