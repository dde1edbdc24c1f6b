using System;
using System.Collections.Generic;
using Daldatra;
using UnityEngine;

// Base of the page and part controllers: button registration, the back key, downloaded atlases and localized labels.
public class UIControllerBase : MonoBehaviour
{
	public enum eBool
	{
		FALSE,
		TRUE,
	}

	private const string DEFAULT_SE = "push01";

	// A label's key and the text last put there for it.
	private readonly Dictionary<UILabel, KeyValuePair<string, string>> labelKeys = new Dictionary<UILabel, KeyValuePair<string, string>>();

	// A tap (or the trigger) on button sends functionName to this controller, at most once per delay seconds, with the SE.
	protected void RegistUIButton(GameObject button, string functionName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick, float delay = 0.5f, string se = null)
	{
		regist(button, gameObject, functionName, trigger, delay, se ?? DEFAULT_SE, false);
	}

	protected void RegistUIButton(GameObject button, string functionName, string se)
	{
		regist(button, gameObject, functionName, UIButtonMessage.Trigger.OnClick, 0.5f, se ?? DEFAULT_SE, false);
	}

	protected void RegistUIButton(GameObject button, GameObject target, string functionName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick, float delay = 0.5f, string se = null)
	{
		regist(button, target, functionName, trigger, delay, se ?? DEFAULT_SE, false);
	}

	// Every tap goes through.
	protected void RegistUIButtonWithoutDelay(GameObject button, string functionName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick, float delay = 0f, string se = null)
	{
		regist(button, gameObject, functionName, trigger, delay, se ?? DEFAULT_SE, false);
	}

	// A further registration on the same button (e.g. press and release).
	protected void RegistUIButtonAdditive(GameObject button, string functionName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick, float delay = 0.5f, string se = null)
	{
		regist(button, gameObject, functionName, trigger, delay, se ?? DEFAULT_SE, true);
	}

	// A plain message button: no guard, no SE.
	protected void RegistLegacyUIButton(GameObject button, string functionName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
	{
		regist(button, gameObject, functionName, trigger, 0f, string.Empty, false);
	}

	protected void UnregistUIButton(GameObject button)
	{
		if (button == null) return;
		foreach (UICustomButtonMessage message in button.GetComponents<UICustomButtonMessage>())
		{
			message.removed = true;
			message.functionName = null;
			message.enabled = false;
			Destroy(message);
		}
	}

	// The back key calls callback while owner is shown.
	protected void RegistNativeButton(GameObject owner, NativeButtonUtility.buttonType type, Action callback)
	{
		NativeButtonUtility.Instance.Regist(owner, type, callback);
	}

	// The downloaded atlas textures ("atlas/<atlas name>.png") into the sprites' atlases.
	protected void SetAtlasTexture(bool includeInactive = false)
	{
		foreach (UISprite sprite in GetComponentsInChildren<UISprite>(includeInactive))
		{
			UIAtlas atlas = sprite.atlas;
			if (atlas == null || atlas.spriteMaterial == null) continue;
			TextureModel texture = TextureListModel.GetTextureModel("atlas", atlas.name + ".png", true);
			if (texture != null)
			{
				atlas.spriteMaterial.mainTexture = texture.Texture;
			}
		}
	}

	// Labels show the localized text of their key (the text they were made with).
	protected void SetLabelText(bool includeInactive = false)
	{
		foreach (UILabel label in GetComponentsInChildren<UILabel>(includeInactive))
		{
			KeyValuePair<string, string> entry;
			string key = labelKeys.TryGetValue(label, out entry) && entry.Value == label.text ? entry.Key : label.text;
			string text = Localization.getText(key);
			labelKeys[label] = new KeyValuePair<string, string>(key, text);
			label.text = text;
		}
	}

	// After the dictionary changed.
	public void Relocalize()
	{
		SetLabelText(true);
		SetAtlasTexture(true);
	}

	private static void regist(GameObject button, GameObject target, string functionName, UIButtonMessage.Trigger trigger, float delay, string se, bool additive)
	{
		if (button == null) return;
		UICustomButtonMessage message = null;
		if (!additive)
		{
			foreach (UICustomButtonMessage m in button.GetComponents<UICustomButtonMessage>())
			{
				if (!m.removed)
				{
					message = m;
					break;
				}
			}
		}
		if (message == null)
		{
			message = button.AddComponent<UICustomButtonMessage>();
		}
		message.target = target;
		message.functionName = functionName;
		message.trigger = trigger;
		message.delay = delay;
		message.se = se;
		message.enabled = true;
	}
}
