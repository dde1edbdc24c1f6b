/*
 * Plays a localized opening sequence and then sends the player on. OnEnable reads a JSON list from
 * Resources, swaps textures on named sibling objects for the current language, and activates the
 * Op animation root. Update waits for LastAnim to disappear; then goNext stops one-shot sounds and
 * either returns to the menu story page or records the tutorial start on the server before opening
 * the conversation page. The skip button ends the animations and calls goNext directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TutorialOpeningPageController : UIControllerBase
{
	public GameObject Op;
	/// <summary>
	/// When this object is destroyed, Unity's null check treats it as null, and Update moves on to
	/// the next page.
	/// </summary>
	public GameObject LastAnim;
	
	public GameObject SkipButton;
	
	private void Start()
	{
	}
	
	
	void Awake()
	{
		if(SkipButton != null)
		{
			RegistUIButton(SkipButton, "OnSkip");
		}
	}
	
	private void OnEnable()
	{
		SetAtlasTexture(false);
		
		Daldatra.JSONData jsondata = new Daldatra.JSONData();
		
		TextAsset textAsset= Resources.Load("Opening/Opening") as TextAsset;
		if(textAsset != null)
		{
			string json=textAsset.text;
			jsondata.addJSON(json);
			Daldatra.JSONData[] datalist = jsondata.getJSONArray("data");
			foreach(Daldatra.JSONData data in datalist)
			{
				// Each entry's object name must resolve under the parent, since a failed Find
				// leaves nothing to take gameObject from.
				GameObject langetoobj =transform.parent.Find(data.getString("object",string.Empty)).gameObject;
				string lang = Daldatra.Localization.getLanguageCode();
				// A Japanese language code loads the en image set; any other code is used as
				// given.
				if(lang =="ja"){
					lang = "en";
				}
				switch(data.getString("type",string.Empty))
				{
				case "texture":
					UITexture tar=langetoobj.GetComponent<UITexture>();
					// The path is Opening/ + language + image, so language en with image value X
					// loads Opening/enX; entries of any other type are skipped.
					tar.mainTexture=Resources.Load<Texture>("Opening/"+lang+data.getString("image",string.Empty));
					break;
				case "mesh":
					MeshRenderer tar1=langetoobj.GetComponent<MeshRenderer>();
					tar1.material.mainTexture=Resources.Load<Texture>("Opening/"+lang+data.getString("image",string.Empty));
					break;
				case "skinmesh":
					SkinnedMeshRenderer tar2=langetoobj.GetComponent<SkinnedMeshRenderer>();
					tar2.material.mainTexture=Resources.Load<Texture>("Opening/"+lang+data.getString("image",string.Empty));
					break;
				}
			}}
		
		Op.SetActive(true);
	}
	
	void Update()
	{
		if(LastAnim == null)
		{
			// Replacing the null reference with a fresh object latches the check, so goNext runs
			// once rather than on every frame.
			LastAnim = new GameObject();
			goNext();
		}
	}
	
	
	private void goNext()
	{
		UnityEngine.Object[] objs = Resources.FindObjectsOfTypeAll(typeof(AudioSource));
		AudioSource source;
		for(int i = 0; i < objs.Length; i++)
		{
			source = (AudioSource)objs[i];
			// Only non-looping clips that are playing are stopped; looping sources keep playing
			// into the next page.
			if(source.clip && source.isPlaying && !source.loop)
			{
				source.Stop();
			}
		}
		
		// When the menu story flag is set, it is cleared and the menu story page reloads;
		// otherwise the TutorialStart status is sent, and the conversation page opens only after
		// that request completes.
		if (MenuStoryPageController.IsShowingMenuStorySerif)
		{
			MenuStoryPageController.IsShowingMenuStorySerif = false;
			Singleton<PageLoader>.Instance.SetPageActive ("tutorial_opening_page", false);
			PageSwitchManager.Instance.SwitchPage("menu_story_page",  PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuStoryPagePretask (), null);
		}
		else
		{
		    TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.TutorialStart, delegate(APIRequestBase api)
			{
				BasicConnectionUtility.Instance.StartConnection(api, delegate()
				{
					PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,new TutorialConversationPagePretask(TutorialManager.TutorialStatus.TutorialStart),null);
				}, PageSwitchManager.Effect.None);
			});
		}
	}
	
	
	private void OnSkip()
	{
		if (!MenuStoryPageController.IsShowingMenuStorySerif)
		{
			FlurryManager.Instance.LogEvent ("Skipped opening");
		}
		SkipButton.SetActive(false);
		OpController opController = Op.GetComponentInChildren<OpController>();
		if(opController)
		{
			foreach(GameObject obj in opController.stepAnim)
			{
				if(obj)
				{
					obj.SetActive(false);
				}
			}
		}

		goNext();
	}
}
