using UnityEngine;

// The page a page was entered from, when the page history is not enough.
public class PageHistoryRuntimeModel : ScriptableObject
{
	public string fromPage;
}
