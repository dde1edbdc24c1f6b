/*
 * Test page with empty Start and Update. Its GUI has a back-to-index button and a second button
 * with no action.
 */
using UnityEngine;

public class CharacterTestPage : PageRoot
{
	void Start ()
	{
	}
	
	void Update ()
	{
	}

	void OnGUI () {
		if(GUI.Button(new Rect(0,0,300, 50), "back to index"))
		{
			// シーン切り替え
			Singleton<PageLoader>.Instance.CleanLoad("index_page");
		}
		if(GUI.Button(new Rect(0,50,300, 50), "character download test"))
		{
		}
		
	}
}
