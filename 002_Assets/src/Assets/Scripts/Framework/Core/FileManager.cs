/*
 * Thin file access over System.IO, with paths built relative to Unity's persistent data folder.
 */
using System.IO;
using UnityEngine;

public static class FileManager
{
	public static string GetPersistentDataPath(string relativePath)
	{
		return Path.Combine(Application.persistentDataPath, relativePath);
	}

	public static bool Exists(string path)
	{
		return File.Exists(path);
	}

	public static byte[] ReadBinary(string path)
	{
		return File.ReadAllBytes(path);
	}

	public static void WriteBinary(string path, byte[] data)
	{
		// Creates any missing parent folders first, e.g. screenshot/, so the first write into a
		// new folder doesn't fail.
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, data);
	}
}
