/*
 * Full-screen web view frame that sets itself up on the first Update after each enable, by
 * stretching its sprites to the screen and playing the panel animation. It also wires the close
 * and return buttons, and runs a one-shot callback when closed.
 */
using UnityEngine;
using System;

public class WebviewUIController : UIControllerBase
{
	public UISprite SpriteOutline;
	public UISprite SpriteBG;
	public UITexture TextureTitle;
	public GameObject CloseButton;
	public GameObject ReturnButton;
	public UIPanel BGPanel;
	public UILabel LabelTitle;
	public bool init = false;

	public System.Action CloseCallback;
	public GameObject uiroot;

	void Awake()
	{
		if (CloseButton != null)
		{
			RegistUIButton(this.CloseButton, "OnCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
		}
		if (ReturnButton != null)
		{
			RegistUIButton(this.ReturnButton, "OnReturnButtonClicked");
		}
		// The return button stays hidden until SetReturnButton is called.
		ReturnButton.SetActive(false);
	}

	void OnEnable()
	{
		if (CloseButton != null)
		{
			// Unregister first so re-enabling does not register the handler twice.
			UnregistUIButton(this.CloseButton);
			RegistUIButton(this.CloseButton, "OnCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
		}
		if (ReturnButton != null)
		{
			UnregistUIButton(this.ReturnButton);
			RegistUIButton(this.ReturnButton, "OnReturnButtonClicked");
		}

	}

	void Update()
	{
		if (!init)
		{
			Init();
		}
	}

	public void SetReturnButton()
	{
		ReturnButton.SetActive(true);
	}

	void OnDisable()
	{
		// Clearing the flag makes Update rerun Init on the next enable, picking up any new screen
		// size.
		init = false;
	}

	public void Init()
	{
		// UIとかろとか
		SpriteOutline.width	= Screen.width;
		SpriteOutline.height = Screen.height;
		SpriteBG.width = Screen.width;
		SpriteBG.height = Screen.height;
		TextureTitle.width = SpriteOutline.width;
		this.BGPanel.animation.enabled = true;
		this.BGPanel.animation.Play();

		init = true;
	}

	public void SetFrameActive(bool active)
	{
		uiroot.SetActive(active);
	}

	public void OnReturnButtonClicked()
	{
		// This needs a WebviewLoader on the same object.
		this.gameObject.GetComponent<WebviewLoader>().LoadHistoryUrl();
	}

	public void OnCloseButtonClicked()
	{
		this.gameObject.SetActive(false);

		if (CloseCallback != null)
		{
			CloseCallback();
			// Cleared after running, so a callback fires for one close only.
			CloseCallback = null;
		}
	}

	public void SetTitleLabel(string text)
	{
		LabelTitle.text = text;
	}
}
