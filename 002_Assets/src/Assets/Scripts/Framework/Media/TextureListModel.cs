/*
 * Caches textures in memory under the key "category/file". Reserving a texture that is already
 * cached calls back at once; otherwise the request is merged into one pending Reservation per key
 * and queued for download. loaded builds the model, writes the bytes to local storage when asked,
 * and fires every collected callback. GetTextureModel only reads the cache, so a texture is there
 * only once its download has finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Textures by category and file, downloaded from <server>/assets/texture/<category>/<file>
// (the file name carries its extension; ".png" is added to one without).
public static class TextureListModel
{
	private class Reservation
	{
		public string category;
		public string fileName;
		public bool isProtected;
		public bool saveLocal;
		/// <summary>
		/// Multicast: the callbacks of every caller that reserved this key are chained here.
		/// </summary>
		public Action<TextureModel> onLoaded;
	}

	private static readonly Dictionary<string, TextureModel> textures = new Dictionary<string, TextureModel>();
	private static readonly Dictionary<string, Reservation> reservations = new Dictionary<string, Reservation>();
	// The reservations not fetched yet; ConnectionTaskManager fetches them.
	internal static readonly DownloadQueue queue = new DownloadQueue(loaded);

	// saveLocal: the file is also kept on the device (atlases).
	public static void ReserveLoad(string category, string fileName, bool isProtected = false, bool saveLocal = false)
	{
		reserve(category, fileName, isProtected, saveLocal, null);
	}

	public static void ReserveLoad(string category, string fileName, Action<TextureModel> onLoaded, bool isProtected = false)
	{
		reserve(category, fileName, isProtected, false, onLoaded);
	}

	public static TextureModel GetTextureModel(string category, string fileName, bool noWarning = false)
	{
		TextureModel model;
		if (textures.TryGetValue(key(category, fileName), out model)) return model;
		if (!noWarning) Debug.LogWarning("texture not loaded: " + key(category, fileName));
		return null;
	}

	// Drops the textures of the pages left; protected ones only when asked.
	public static void UnloadAll(bool unloadProtected)
	{
		foreach (KeyValuePair<string, TextureModel> item in new List<KeyValuePair<string, TextureModel>>(textures))
		{
			if (unloadProtected || !item.Value.IsProtected) textures.Remove(item.Key);
		}
	}

	private static string key(string category, string fileName)
	{
		return category + "/" + fileName;
	}

	private static void reserve(string category, string fileName, bool isProtected, bool saveLocal, Action<TextureModel> onLoaded)
	{
		if (string.IsNullOrEmpty(fileName)) return;
		string k = key(category, fileName);
		TextureModel model;
		if (textures.TryGetValue(k, out model))
		{
			// Protection is sticky: one protected request keeps the texture through
			// UnloadAll(false).
			model.IsProtected |= isProtected;
			if (onLoaded != null) onLoaded(model);
			return;
		}
		Reservation r;
		if (!reservations.TryGetValue(k, out r))
		{
			reservations[k] = r = new Reservation { category = category, fileName = fileName };
		}
		r.isProtected |= isProtected;
		r.saveLocal |= saveLocal;
		// Flags only ever turn on across requests, and callbacks accumulate; a null callback adds
		// nothing.
		r.onLoaded += onLoaded;
		// The key keeps the bare name, so "icon" and "icon.png" are cached separately even though
		// both fetch icon.png.
		string file = fileName.Contains(".") ? fileName : fileName + ".png";
		queue.Reserve(k, APIConfig.API_SERVER_URL + "/assets/texture/" + category + "/" + file);
	}

	private static string loaded(string k, WWW www)
	{
		// Looked up by the queue key, which is the same key reserve stored it under.
		Reservation r = reservations[k];
		TextureModel model = new TextureModel
		{
			Texture = www.texture,
			IsProtected = r.isProtected,
		};
		if (r.saveLocal)
		{
			// Written under TextureModel's local path for this category and file, with folders
			// created as needed.
			FileManager.WriteBinary(FileManager.GetPersistentDataPath(TextureModel.GetLocalPath(r.category, r.fileName)), www.bytes);
		}
		// Cached before the callbacks run, so they and any later reservations find it in the
		// cache.
		textures[k] = model;
		reservations.Remove(k);
		if (r.onLoaded != null) r.onLoaded(model);
		// null tells the DownloadQueue the item is done.
		return null;
	}
}
