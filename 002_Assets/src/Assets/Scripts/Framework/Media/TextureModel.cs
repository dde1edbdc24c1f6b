using UnityEngine;

// A downloaded texture.
public class TextureModel
{
	public Texture2D Texture;
	// Kept when textures are unloaded.
	public bool IsProtected;

	// Where a texture saved on the device lies, under the persistent data path.
	public static string GetLocalPath(string category, string fileName)
	{
		return "texture/" + category + "/" + fileName;
	}
}
