// Stand-in behind the native app launcher: no other app is installed here.
public static class AndroidUtil
{
	// Opens url in the app packageName; false when the app is not there.
	public static bool openApp(string packageName, string url)
	{
		return false;
	}
}
