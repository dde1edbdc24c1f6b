using UnityEngine;

// A downloaded asset bundle.
public class AssetbundleModel
{
	public string Category;
	public string Name;
	public AssetBundle Assetbundle;
	// Kept when bundles are unloaded.
	public bool IsProtected;
}
