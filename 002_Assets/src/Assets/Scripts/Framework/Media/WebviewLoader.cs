using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;

// The web view of the web view UI; behind it a stand-in of the native view that keeps the URL it shows,
// the pages it went through and its margins on the screen. The page is asked of the game server by its path;
// its links show as buttons (Link1, Link2, ...), and a tap sends the link's message with its JSON data to the
// scene's pages, as the page's script calls the game.
public class WebviewLoader : MonoBehaviour
{
	/// <summary>
	/// Static: one history for all loaders, cleared when any loader is disabled.
	/// </summary>
	private static readonly List<string> history = new List<string>();

	private int left;
	private int top;
	private int right;
	private int bottom;
	private readonly List<GameObject> links = new List<GameObject>();
	private WebviewLinkModel[] page = new WebviewLinkModel[0];

	// The page shown (or to be shown by LoadURL(Url)).
	public static string Url { get; set; }

	public static void LoadURL(string url)
	{
		Url = url;
		// Opening the page already on top adds no history entry.
		if (history.Count == 0 || history[history.Count - 1] != url)
		{
			history.Add(url);
		}
		// With no loader in the scene only Url and history change.
		WebviewLoader loader = FindObjectOfType<WebviewLoader>();
		if (loader != null)
		{
			loader.open(url);
		}
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		this.left = left;
		this.top = top;
		this.right = right;
		this.bottom = bottom;
	}

	// Back to the page before.
	public void LoadHistoryUrl()
	{
		// The first page has nothing before it.
		if (history.Count < 2) return;
		history.RemoveAt(history.Count - 1);
		Url = history[history.Count - 1];
		open(Url);
	}

	private void open(string url)
	{
		foreach (GameObject link in links)
		{
			Destroy(link);
		}
		links.Clear();
		// An absolute URL is cut to its path and query: one ending in /news?id=3 asks the server
		// for /news?id=3.
		string path = Uri.IsWellFormedUriString(url, UriKind.Absolute) ? new Uri(url).PathAndQuery : url;
		APIManager.Instance.StartConnection(MsgPackDataAPI.CreateConnection<WebviewPageRes>(path, (res) => show(url, res)));
	}

	private void show(string url, WebviewPageRes res)
	{
		// An answer for a page left since the request is dropped; a failed one leaves no links, as
		// open removed them.
		if (url != Url || !res.header.IsSuccess() || res.links == null) return;
		// Cleared again: an earlier answer for the same URL may have built links.
		foreach (GameObject old in links)
		{
			Destroy(old);
		}
		links.Clear();
		page = res.links;
		for (int i = 0; i < page.Length; i++)
		{
			GameObject link = new GameObject("Link" + (i + 1));
			link.transform.parent = transform;
			link.layer = gameObject.layer;
			link.AddComponent<UILabel>().text = page[i].text;
			UIButtonMessage message = link.AddComponent<UIButtonMessage>();
			message.target = gameObject;
			message.functionName = "OnLinkClicked";
			links.Add(link);
		}
	}

	private void OnLinkClicked(GameObject link)
	{
		// A link's place in links is its place in page, as show builds both in one loop.
		WebviewLinkModel model = page[links.IndexOf(link)];
		SceneRoot scene = FindObjectOfType<SceneRoot>();
		if (scene != null)
		{
			// Missing data is sent as an empty JSON object.
			scene.BroadcastMessage(model.message, JSONObject.Parse(model.data ?? "{}"), SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnDisable()
	{
		history.Clear();
	}
}
