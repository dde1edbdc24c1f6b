/*
 * Instantiates pages from Resources by path and caches them in pages, while openPages holds the
 * visible stack with its last entry on top. Every public load goes through load, which pushes the
 * page being left onto PageRoot's history and makes room according to Mode; show then moves the
 * page to the top and calls Open the first time since it was last closed, otherwise Resume. Clean
 * and Reload hide persistent pages instead of destroying them. A resident page stays active
 * outside openPages. Busy is true from a load until the next frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Loads pages into the scene: a page is the instance of the view named by its path, under the SceneRoot.
// Loaded pages stay cached until cleaned; open pages are shown, suspended ones hidden.
public class PageLoader : Singleton<PageLoader>
{
	/// <summary>
	/// Additional has no case in load: nothing is hidden, and the page is stacked over the open
	/// ones.
	/// </summary>
	private enum Mode
	{
		Normal,
		Additional,
		Clean,
		Reload,
		MustClean,
	}

	/// <summary>
	/// Keyed by resource path. An entry whose object compares null (destroyed) is rebuilt by show
	/// and skipped by the other methods.
	/// </summary>
	private readonly Dictionary<string, GameObject> pages = new Dictionary<string, GameObject>();
	private readonly List<string> openPages = new List<string>();
	/// <summary>
	/// Pages whose Open has run and whose Close has not; show uses it to choose Open or Resume, and
	/// close uses it to decide whether to call Close.
	/// </summary>
	private readonly HashSet<string> opened = new HashSet<string>();
	private readonly HashSet<string> persistentPages = new HashSet<string>();
	private string currentPage;
	private bool busy;

	public bool Busy
	{
		get { return busy; }
	}

	// Suspends the open pages and shows this one.
	public void Load(string page, ConnectionTask preTask = null)
	{
		load(page, null, preTask, Mode.Normal);
	}

	public void Load(GameObject prefab, ConnectionTask preTask = null)
	{
		load(prefab.name, prefab, preTask, Mode.Normal);
	}

	// Shows this page over the open ones.
	public void AddLoad(string page, ConnectionTask preTask = null)
	{
		load(page, null, preTask, Mode.Additional);
	}

	public void AddLoad(GameObject prefab, ConnectionTask preTask = null)
	{
		load(prefab.name, prefab, preTask, Mode.Additional);
	}

	// Closes every page but the persistent ones (those are suspended), then shows this one.
	public void CleanLoad(string page, ConnectionTask preTask = null)
	{
		load(page, null, preTask, Mode.Clean);
	}

	public void CleanLoad(GameObject prefab, ConnectionTask preTask = null)
	{
		load(prefab.name, prefab, preTask, Mode.Clean);
	}

	// Shows the cached page again, closing the pages opened over it.
	public void Reload(string page, ConnectionTask preTask = null)
	{
		load(page, null, preTask, Mode.Reload);
	}

	public void Reload(GameObject prefab, ConnectionTask preTask = null)
	{
		load(prefab.name, prefab, preTask, Mode.Reload);
	}

	// Closes every page, persistent ones too, then shows this one anew.
	public void MustCleanLoad(string page, ConnectionTask preTask = null)
	{
		load(page, null, preTask, Mode.MustClean);
	}

	public void MustCleanLoad(GameObject prefab, ConnectionTask preTask = null)
	{
		load(prefab.name, prefab, preTask, Mode.MustClean);
	}

	// Loads the page's view; a resident page is also shown (again, after a clean load suspended it).
	public void PreLoad(string page)
	{
		GameObject loaded;
		if (pages.TryGetValue(page, out loaded))
		{
			if (loaded != null && !loaded.activeSelf && isResident(page))
			{
				loaded.SetActive(true);
				loaded.GetComponent<PageRoot>().Resume(null);
			}
			return;
		}
		GameObject prefab = Resources.Load(page) as GameObject;
		PageRoot root = prefab != null ? prefab.GetComponent<PageRoot>() : null;
		// Non-resident pages are not preloaded. A resident one is opened and shown but never put
		// in openPages, so Normal and Reload loads do not suspend it.
		if (root == null || !root.resident) return;
		GameObject go = create(page, prefab);
		go.SetActive(true);
		opened.Add(page);
		go.GetComponent<PageRoot>().Open(null);
	}

	// Kept (suspended) by CleanLoad.
	public void AddPersistentPage(string page)
	{
		persistentPages.Add(page);
	}

	public void SetPageActive(string page, bool active)
	{
		GameObject go;
		if (pages.TryGetValue(page, out go) && go != null)
		{
			go.SetActive(active);
		}
	}

	public PageRoot GetPage(string page)
	{
		GameObject go;
		return pages.TryGetValue(page, out go) && go != null ? go.GetComponent<PageRoot>() : null;
	}

	public void DestroyPage(string page)
	{
		if (!pages.ContainsKey(page)) return;
		close(page);
		if (currentPage == page)
		{
			// The page below it on the stack becomes current, or null when none is open.
			currentPage = openPages.Count > 0 ? openPages[openPages.Count - 1] : null;
		}
	}

	public void DestroyPageAll(string except = "")
	{
		foreach (string page in new List<string>(pages.Keys))
		{
			if (page != except) close(page);
		}
		// The ?? keeps a null currentPage from reaching ContainsKey, which throws on a null key.
		if (!pages.ContainsKey(currentPage ?? "")) currentPage = null;
	}

	private void load(string page, GameObject prefab, ConnectionTask preTask, Mode type)
	{
		busy = true;
		// Loading the page that is already current pushes nothing, and PushHistory drops the push
		// if PageRoot.PopHistory(true) asked it to.
		if (currentPage != null && currentPage != page)
		{
			PageRoot.PushHistory(currentPage);
		}
		switch (type)
		{
		case Mode.Normal:
			suspendOpenPages(page);
			break;
		case Mode.Clean:
			closePages(page, false);
			break;
		case Mode.MustClean:
			closePages(null, true);
			break;
		case Mode.Reload:
			// Example: with openPages [home, list, detail], Reload("list") closes detail (or
			// suspends it if it is persistent) and leaves home and list open. A page that is not
			// open is handled like Normal.
			int index = openPages.IndexOf(page);
			if (index < 0)
			{
				suspendOpenPages(page);
			}
			else
			{
				for (int i = openPages.Count - 1; i > index; i--)
				{
					leave(openPages[i]);
				}
				// shown again as a fresh load: its OnDisable and OnEnable run
				pages[page].SetActive(false);
			}
			break;
		}
		show(page, prefab, preTask);
		StartCoroutine(endBusy());
	}

	private void show(string page, GameObject prefab, ConnectionTask preTask)
	{
		GameObject go;
		if (!pages.TryGetValue(page, out go) || go == null)
		{
			// A given prefab is used only when the page is not cached; otherwise the cached
			// instance is shown.
			if (prefab == null) prefab = Resources.Load(page) as GameObject;
			if (prefab == null)
			{
				Debug.LogError("no page " + page);
				// Returns before openPages and currentPage are touched.
				return;
			}
			go = create(page, prefab);
		}
		// Removing first keeps a single entry per page while moving it to the top.
		openPages.Remove(page);
		openPages.Add(page);
		currentPage = page;
		go.SetActive(true);
		PageRoot root = go.GetComponent<PageRoot>();
		if (root == null) return;
		if (opened.Add(page))
		{
			root.Open(preTask);
		}
		else
		{
			root.Resume(preTask);
		}
	}

	private GameObject create(string page, GameObject prefab)
	{
		GameObject go = Instantiate(prefab) as GameObject;
		go.name = page;
		SceneRoot sceneRoot = FindObjectOfType(typeof(SceneRoot)) as SceneRoot;
		if (sceneRoot != null)
		{
			go.transform.parent = sceneRoot.transform;
		}
		pages[page] = go;
		return go;
	}

	private void suspendOpenPages(string except)
	{
		// Walks backwards because suspend removes entries from openPages.
		for (int i = openPages.Count - 1; i >= 0; i--)
		{
			if (openPages[i] != except) suspend(openPages[i]);
		}
	}

	// The page goes out of view: suspended if persistent, else closed.
	private void leave(string page)
	{
		if (persistentPages.Contains(page))
		{
			suspend(page);
		}
		else
		{
			close(page);
		}
	}

	private void closePages(string keep, bool all)
	{
		// Loops over a copy of the keys, since close removes entries from pages during the loop.
		foreach (string page in new List<string>(pages.Keys))
		{
			if (page == keep) continue;
			if (all || !persistentPages.Contains(page))
			{
				close(page);
			}
			else if (openPages.Contains(page) || isResident(page))
			{
				suspend(page);
			}
		}
	}

	private bool isResident(string page)
	{
		// Indexes pages directly, so the page must be cached; both callers pass only cached keys.
		PageRoot root = pages[page] != null ? pages[page].GetComponent<PageRoot>() : null;
		return root != null && root.resident;
	}

	private void suspend(string page)
	{
		openPages.Remove(page);
		GameObject go = pages[page];
		if (go == null) return;
		PageRoot root = go.GetComponent<PageRoot>();
		if (root != null) root.Suspend();
		go.SetActive(false);
	}

	private void close(string page)
	{
		GameObject go = pages[page];
		pages.Remove(page);
		openPages.Remove(page);
		bool wasOpened = opened.Remove(page);
		if (go == null) return;
		PageRoot root = go.GetComponent<PageRoot>();
		// Close pairs with Open and runs only when opened held the page.
		if (root != null && wasOpened) root.Close();
		Destroy(go);
	}

	private IEnumerator endBusy()
	{
		yield return null;
		busy = false;
	}
}
