/*
 * Shows and hides a set of network-related overlays (download, error, loading, in-page loading,
 * fade, webview) chosen by a NetUIType value. SetNetUIActive switches one overlay, or hides all of
 * them for None. For the loading and fade overlays it plays a clip on their background panel and,
 * on hide, deactivates only after the clip's length via CoroutineUtility. Activate and Deactivate
 * do the same but report completion through a callback. Before any switch, PrepareUI puts a loaded
 * texture onto the listed atlases. OnEnable applies the Type and StartActive inspector settings,
 * and OnDisable resets Type to None.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Daldatra;

public class NetUIController : UIControllerBase
{
	public GameObject DownloadUI;
	public GameObject DownloadBGPanel;
	public GameObject ErrorUI;
	public GameObject LoadingUI;
	public GameObject InPageLoadingUI;
	public UIPanel LoadingBGPanel;
	public GameObject FadeUI;
	public UIPanel FadeBGPanel;
	public GameObject WebviewUI;

	public NetUIType Type;
	public string FadeOutAnimationName = "fade_out";
	public string FadeInAnimationName = "fade_in";
	public bool StartActive = true;

	/// <summary>
	/// Atlases whose texture is still pending; LoadTexture removes an entry only after reading it
	/// from persistent storage, so later PrepareUI calls skip it.
	/// </summary>
	private List<string> netUIAtlas = new List<string>{"popup_page_parts"};

	void Awake ()
	{
		// Only logs; FadeUI, FadeBGPanel and WebviewUI are not checked here.
		if (DownloadUI == null || ErrorUI == null || LoadingUI == null || InPageLoadingUI == null)
		{
			Debug.LogError("Net UI is not set!");
		}
		if(LoadingBGPanel == null)
		{
			Debug.LogError("Loading bg panel is not set!");
		}
	}
	
	void OnEnable ()
	{
		SetAtlasTexture(false);
		SetLabelText(true);
		// After OnDisable resets Type, a re-enable hides every overlay whatever StartActive says,
		// unless Type was set again first.
		SetNetUIActive(Type, StartActive);
	}

	void OnDisable ()
	{
		Type = NetUIType.None;
	}

	/// <summary>
	/// エラーＵＩが表示中かを取得します
	/// </summary>
	/// <returns><c>true</c> if this instance is error u i active; otherwise, <c>false</c>.</returns>
	public bool ErrorPopUpState()
	{
		return ErrorUI.activeSelf;
	}

	/// <summary>
	/// ＮｅｔｗｏｒｋＵＩをの表示を切り替えします
	/// </summary>
	/// <returns>表示中のUI</returns>
	/// <param name="type">タイプ</param>
	/// <param name="active">表示アクティブ：<c>true</c> 非表示アクティブ<c>false</c>.</param>
	public GameObject SetNetUIActive(NetUIType type, bool active = true)
	{
		// Runs on every call, including each recursive call made for None, so atlas lookups repeat
		// until a texture comes from persistent storage.
		PrepareUI();

		switch (type)
		{
		// Hides each overlay except the webview, then returns null.
		case NetUIType.None:
			SetNetUIActive(NetUIType.Download_Type, false);
			SetNetUIActive(NetUIType.Error_Type, false);
			SetNetUIActive(NetUIType.Loading_Type, false);
			SetNetUIActive(NetUIType.InPageLoading_Type, false);
			SetNetUIActive(NetUIType.Fade_Type, false);
			return null;

		case NetUIType.Download_Type:
			if (active)
			{
				DownloadUI.SetActive(true);
			}
			else
			{
				DownloadUI.SetActive(false);
			}
			return DownloadUI;

		case NetUIType.Error_Type:
			ErrorUI.SetActive(active);
			return ErrorUI;

		case NetUIType.Loading_Type:
			if (active)
			{
				LoadingUI.SetActive(true);
				// The legacy Animation component yields its clips as AnimationState; showing plays
				// the clip named FadeOutAnimationName only if the panel has one, otherwise the UI
				// just appears.
				foreach (AnimationState animation in LoadingBGPanel.animation)
				{
					if (animation.name == FadeOutAnimationName)
					{
						LoadingBGPanel.animation.Play(FadeOutAnimationName);
					}
				}
			}
			else
			{
				// An already hidden overlay returns early so the hide clip is not replayed.
				if (!LoadingUI.activeSelf)
				{
					return LoadingUI;
				}

				foreach (AnimationState animation in LoadingBGPanel.animation)
				{
					if (animation.name == FadeInAnimationName)
					{
						LoadingBGPanel.animation.Play(FadeInAnimationName);
						// The hide is deferred by the clip's length so the animation finishes
						// first; if no CoroutineUtility instance exists, the loop goes on and the
						// overlay is hidden at once below.
						if (Singleton<CoroutineUtility>.Instance != null)
						{
							Singleton<CoroutineUtility>.Instance.WaitAndExecute(animation.length, () =>
							{
								LoadingUI.SetActive(false);
							});
							return LoadingUI;
						}
					}
				}
				LoadingUI.SetActive(false);
			}
			return LoadingUI;

		case NetUIType.InPageLoading_Type:
			if (active)
			{
				InPageLoadingUI.SetActive(true);
			}
			else
			{
				if (!InPageLoadingUI.activeSelf)
				{
					return InPageLoadingUI;
				}
				InPageLoadingUI.SetActive(false);
			}
			return InPageLoadingUI;

		// Same show and hide pattern as the loading overlay, using FadeUI and FadeBGPanel.
		case NetUIType.Fade_Type:
			if (active)
			{
				FadeUI.SetActive(true);
				foreach (AnimationState animation in FadeBGPanel.animation)
				{
					if (animation.name == FadeOutAnimationName)
					{
						FadeBGPanel.animation.Play(FadeOutAnimationName);
					}
				}
			}
			else
			{
				if (!FadeUI.activeSelf)
				{
					return FadeUI;
				}

				foreach (AnimationState animation in FadeBGPanel.animation)
				{
					if (animation.name == FadeInAnimationName)
					{
						FadeBGPanel.animation.Play(FadeInAnimationName);
						if (Singleton<CoroutineUtility>.Instance != null)
						{
							Singleton<CoroutineUtility>.Instance.WaitAndExecute(animation.length, () =>
							{
								FadeUI.SetActive(false);
							});
							return FadeUI;
						}
					}
				}
				FadeUI.SetActive(false);
			}
			return FadeUI;

		// Switched directly with no animation; the None case does not touch it.
		case NetUIType.Webview_Type:
			WebviewUI.SetActive(active);
			return WebviewUI;
		default:
			return null;
		}
	}

	/// <summary>
	/// ＮｅｔｗｏｒｋＵＩのタイプと表示中かのチェックを行います。
	/// </summary>
	/// <returns>表示中：<c>true</c> 非表示中<c>false</c>.</returns>
	/// <param name="type">タイプ</param>
	public bool IsNetUIActive(NetUIType type)
	{
		switch (type)
		{
		case NetUIType.None:
			return false;

		case NetUIType.Download_Type:
			return DownloadUI.activeSelf;

		case NetUIType.Error_Type:
			return ErrorUI.activeSelf;

		case NetUIType.Loading_Type:
			// Counts as shown only when the panel is enabled and fully opaque, so mid-fade (alpha
			// 0.5) this is false even though LoadingUI is active.
			if(LoadingBGPanel.enabled && LoadingBGPanel.alpha >= 1.0f)
			{
				return true;
			}else{
				return false;
			}

		case NetUIType.InPageLoading_Type:
			return InPageLoadingUI.activeSelf;

		case NetUIType.Fade_Type:
			if(FadeBGPanel.enabled && FadeBGPanel.alpha >= 1.0f)
			{
				return true;
			}else{
				return false;
			}

		case NetUIType.Webview_Type:
			return WebviewUI.activeSelf;
		}
		return false;
	}

	private void PrepareUI()
	{
		// Iterates a copy because LoadTexture removes entries from netUIAtlas during the loop;
		// changing the list being enumerated would throw.
		foreach (string netUIAtlasKey in netUIAtlas.ToArray())
		{
			SetAtlas(netUIAtlasKey);
		}
	}

	private void SetAtlas(string atlasName)
	{
		UIAtlas uiAtlas = null;
		// Searching from the parent also covers sibling UIs, and passing true includes inactive
		// sprites.
		Transform root = transform.parent == null ? transform : transform.parent;
		var uiSprites = root.GetComponentsInChildren<UISprite>(true);
		foreach (var uiSprite in uiSprites)
		{
			if (uiSprite.atlas == null)
				continue;

			// Stops at the first sprite using the atlas, even if no texture was found; the texture
			// is set on the atlas's material, so that single assignment serves every sprite drawn
			// from it.
			if (uiSprite.atlas.name == atlasName)
			{
				var texture = LoadTexture(atlasName);
				if(texture != null)
					uiSprite.atlas.spriteMaterial.mainTexture = texture;
				break;
			}
		}
	}

	/// <summary>
	/// 対象のアトラスが本体されている画像名からファイル画像の読み込み
	/// </summary>
	/// <returns>The texture.</returns>
	/// <param name="atlasName">Atlas name.</param>
	private Texture2D LoadTexture(string atlasName)
	{
		string atlasFolder = "atlas";
		
		var atlasPathPng = FileManager.GetPersistentDataPath(TextureModel.GetLocalPath(atlasFolder, atlasName + ".png"));
		if (FileManager.Exists(atlasPathPng))
		{
			var file = FileManager.ReadBinary(atlasPathPng);
			// The 4x4 size is a placeholder that LoadImage replaces with the image's size;
			// Apply(false, true) uploads without mipmaps and drops the CPU-side copy.
			var uiTexture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
			uiTexture.LoadImage(file);
			uiTexture.Apply(false, true);

			// A texture from the Resources fallback below leaves the entry in place, so the
			// persistent file is checked again on the next PrepareUI.
			netUIAtlas.Remove(atlasName);

			return uiTexture;
		}
		
		string languageCode = Localization.getLanguageCode();
		// Japanese uses the English asset, so atlas popup_page_parts with code ja loads
		// img/popup_page_parts_en.
		if (languageCode == "ja")
			languageCode = "en";
		var texture = Resources.Load<Texture2D>("img/" + atlasName + "_" + languageCode);
		if (texture != null)
			return texture;
		
		return null;
	}

	/// <summary>
	/// Activate the specified type.
	/// </summary>
	/// <param name="type"></param>
	/// <param name="onFinish"></param>
	public void Activate(NetUIType type, Action onFinish)
	{
		// Wrapping lets callers pass a null onFinish.
		var finish = new Action(() =>
		{
			if (onFinish != null)
				onFinish();
		});

		switch(type)
		{
		case NetUIType.Loading_Type:
			LoadingUI.SetActive(true);
			foreach (AnimationState animation in LoadingBGPanel.animation)
			{
				if (animation.name == FadeOutAnimationName)
				{
					LoadingBGPanel.animation.Play(FadeOutAnimationName);
					// onFinish runs after the clip's length; with no matching clip, finish runs at
					// once and a warning is logged.
					Singleton<CoroutineUtility>.Instance.WaitAndExecute(animation.length, () =>
					{
						finish();
					});
					return;
				}
			}
			finish();
			Debug.LogWarning("no animation for fade out");
			break;

		case NetUIType.InPageLoading_Type:
			InPageLoadingUI.SetActive(true);
			finish();
			break;

		case NetUIType.Fade_Type:
			FadeUI.SetActive(true);
			foreach (AnimationState animation in FadeBGPanel.animation)
			{
				if (animation.name == FadeOutAnimationName)
				{
					FadeBGPanel.animation.Play(FadeOutAnimationName);
					Singleton<CoroutineUtility>.Instance.WaitAndExecute(animation.length, () =>
					{
						finish();
					});
					return;
				}
			}
			finish();
			Debug.LogWarning("no animation for fade out");
			break;

		// Download, Error, Webview and None are not handled here, and onFinish is never called for
		// them.
		default:
			Debug.LogWarning("unsupported type: " + type);
			break;
		}
	}

	/// <summary>
	/// Deactivate the specified type.
	/// </summary>
	/// <param name="type"></param>
	/// <param name="onFinish"></param>
	public void Deactivate(NetUIType type, Action onFinish)
	{
		var finish = new Action(() =>
		{
			if (onFinish != null)
				onFinish();
		});

		switch(type)
		{
		case NetUIType.Loading_Type:
			// Already hidden, so the callback runs immediately without animation.
			if (!LoadingUI.activeSelf)
			{
				finish();
				break;
			}

			foreach (AnimationState animation in LoadingBGPanel.animation)
			{
				if (animation.name == FadeInAnimationName)
				{
					LoadingBGPanel.animation.Play(FadeInAnimationName);
					// Deactivation and the callback happen together, so onFinish sees the overlay
					// already inactive.
					Singleton<CoroutineUtility>.Instance.WaitAndExecute(animation.length, () =>
					{
						LoadingUI.SetActive(false);
						finish();
					});
					return;
				}
			}
			LoadingUI.SetActive(false);
			finish();
			Debug.LogWarning("no animation for fade in");
			break;

		case NetUIType.InPageLoading_Type:
			InPageLoadingUI.SetActive(false);
			finish();
			break;

		case NetUIType.Fade_Type:
			if (!FadeUI.activeSelf)
			{
				finish();
				break;
			}

			foreach (AnimationState animation in FadeBGPanel.animation)
			{
				if (animation.name == FadeInAnimationName)
				{
					FadeBGPanel.animation.Play(FadeInAnimationName);
					Singleton<CoroutineUtility>.Instance.WaitAndExecute(animation.length, () =>
					{
						FadeUI.SetActive(false);
						finish();
					});
					return;
				}
			}
			FadeUI.SetActive(false);
			finish();
			Debug.LogWarning("no animation for fade in");
			break;

		default:
			Debug.LogWarning("unsupported type: " + type);
			break;
		}
	}

	/// <summary>
	/// None stands for all overlays at once in SetNetUIActive and is never reported as shown by
	/// IsNetUIActive.
	/// </summary>
	public enum NetUIType
	{
		None,
		Download_Type,
		Error_Type,
		Loading_Type,
		InPageLoading_Type,
		Fade_Type,
		Webview_Type
	};
}
