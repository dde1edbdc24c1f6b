using System.Collections.Generic;
using UnityEngine;

// Asset bundles by category and name, downloaded from <server>/assets/assetbundle/<category>/<name>.unity3d.
public static class AssetbundleListModel
{
	/// <summary>
	/// What repeat reservations of one bundle ask for; their flags are OR'd together until the
	/// download lands.
	/// </summary>
	private class Reservation
	{
		public string category;
		public string name;
		public bool isProtected;
		public bool saveLocal;
	}

	private static readonly Dictionary<string, AssetbundleModel> bundles = new Dictionary<string, AssetbundleModel>();
	private static readonly Dictionary<string, Reservation> reservations = new Dictionary<string, Reservation>();
	// Sound bundles stay loaded from page to page: the pages play the BGM and sounds fetched before login.
	private static readonly HashSet<string> soundCategories = new HashSet<string> { "bgm", "se", "story_se", "story_voice" };
	// The reservations not fetched yet; ConnectionTaskManager fetches them.
	internal static readonly DownloadQueue queue = new DownloadQueue(loaded);

	// saveLocal: the bundle file is also kept on the device; reload: fetched again even when loaded.
	public static void ReserveLoad(string category, string name, bool isProtected = false, bool saveLocal = false, bool reload = false)
	{
		// An empty name reserves nothing.
		if (string.IsNullOrEmpty(name)) return;
		string k = key(category, name);
		AssetbundleModel model;
		// Loaded and intact: only protection can be raised here, never dropped.
		if (!reload && bundles.TryGetValue(k, out model) && !destroyed(model))
		{
			model.IsProtected |= isProtected;
			return;
		}
		Reservation r;
		if (!reservations.TryGetValue(k, out r))
		{
			reservations[k] = r = new Reservation { category = category, name = name };
		}
		r.isProtected |= isProtected;
		r.saveLocal |= saveLocal;
		// Queued on every call that gets this far. Example: "bgm" and "title" give
		// <server>/assets/assetbundle/bgm/title.unity3d under key "bgm/title".
		queue.Reserve(k, APIConfig.API_SERVER_URL + "/assets/assetbundle/" + category + "/" + name + ".unity3d");
	}

	/// <summary>
	/// Counts loaded bundles only; one reserved but not yet fetched gives false.
	/// </summary>
	public static bool hasAssetBundle(string category, string name)
	{
		return bundles.ContainsKey(key(category, name));
	}

	public static AssetbundleModel GetAssetbundleModel(string category, string name, bool warning = true)
	{
		AssetbundleModel model;
		if (bundles.TryGetValue(key(category, name), out model)) return model;
		if (warning) Debug.LogWarning("asset bundle not loaded: " + key(category, name));
		return null;
	}

	// The bundle's main asset, or (mainAsset false) its asset named name. A prefab that the game keeps
	// in its Resources under that name, or a bundle that holds nothing, gives the Resources' one.
	public static T getAssetBundle<T>(string category, string name, bool mainAsset = true) where T : Object
	{
		AssetbundleModel model = GetAssetbundleModel(category, name, false);
		// Not loaded: null, without the Resources fallback.
		if (model == null || model.Assetbundle == null) return null;
		GameObject view = typeof(T) == typeof(GameObject) ? Resources.Load<GameObject>(name) : null;
		if (view != null) return view as T;
		AssetBundle bundle = model.Assetbundle;
		T asset = (mainAsset ? bundle.mainAsset : bundle.Load(name, typeof(T))) as T;
		// The other lookup is tried: the named asset when there is no main one, or the main one
		// when the name finds nothing.
		if (asset == null) asset = (mainAsset ? bundle.Load(name, typeof(T)) : bundle.mainAsset) as T;
		return asset != null ? asset : Resources.Load<T>(name);
	}

	// Unloads every bundle but the protected ones and the sounds.
	public static void UnloadAllAssetbundle(bool unloadAllLoadedObjects)
	{
		// A copy is walked, as entries are removed inside the loop.
		foreach (AssetbundleModel model in new List<AssetbundleModel>(bundles.Values))
		{
			if (model.IsProtected || soundCategories.Contains(model.Category)) continue;
			if (model.Assetbundle != null) model.Assetbundle.Unload(unloadAllLoadedObjects);
			bundles.Remove(key(model.Category, model.Name));
		}
	}

	// The bundle's main asset was destroyed under it (the engine was reset): it is loaded anew.
	private static bool destroyed(AssetbundleModel model)
	{
		object main = model.Assetbundle != null ? model.Assetbundle.mainAsset : null;
		// A destroyed Unity object keeps a non-null reference but equals null through
		// UnityEngine.Object's ==; the cast picks that operator.
		return main != null && (Object)main == null;
	}

	private static string key(string category, string name)
	{
		// Example: "page" and "3" give "page/3", also the file name kept on the device.
		return category + "/" + name;
	}

	private static string loaded(string k, WWW www)
	{
		AssetbundleModel current;
		// A reload replaces the loaded bundle; it is unloaded first, keeping the objects already
		// taken from it.
		if (bundles.TryGetValue(k, out current) && current.Assetbundle != null)
		{
			current.Assetbundle.Unload(false);
			bundles.Remove(k);
		}
		AssetBundle bundle = www.assetBundle;
		// On this path the reservation stays, flags and all.
		if (bundle == null) return "not an asset bundle";
		Reservation r = reservations[k];
		if (r.saveLocal)
		{
			FileManager.WriteBinary(FileManager.GetPersistentDataPath("assetbundle/" + k + ".unity3d"), www.bytes);
		}
		bundles[k] = new AssetbundleModel { Category = r.category, Name = r.name, Assetbundle = bundle, IsProtected = r.isProtected };
		// Removed only on success, so flags added while the download ran reach the model.
		reservations.Remove(k);
		return null;
	}
}
