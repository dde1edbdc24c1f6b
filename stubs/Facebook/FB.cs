// Stand-in for the Facebook Unity SDK (FB): never signed in; every request answers with an error.
using System.Collections.Generic;
using UnityEngine;

public delegate void FacebookDelegate(FBResult result);
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isGameShown);

public class FBResult
{
    public FBResult(string text, string error)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }
    public string Error { get; private set; }
}

public static class FB
{
    const string Unavailable = "Facebook is not available";

    public static bool IsLoggedIn { get { return false; } }
    public static string UserId { get { return string.Empty; } }

    /// <summary>
    /// onHideUnity is ignored here, while the SDK calls it when its overlays hide or show the game;
    /// onInitComplete runs at once, inside Init.
    /// </summary>
    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        if (onInitComplete != null) onInitComplete();
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        Fail(callback);
    }

    public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback = null, WWWForm formData = null)
    {
        Fail(callback);
    }

    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "",
        string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "",
        string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null,
        FacebookDelegate callback = null)
    {
        Fail(callback);
    }

    static void Fail(FacebookDelegate callback)
    {
        if (callback != null) callback(new FBResult(null, Unavailable));
    }

    // App events go to Facebook's servers; with no SDK nothing is sent.
    public static class AppEvents
    {
        public static void LogEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) { }

        public static void LogPurchase(float logPurchase, string currency = "USD", Dictionary<string, object> parameters = null) { }
    }
}

namespace Facebook
{
    /// <summary>
    /// Only POST exists here; the SDK's HttpMethod also has GET and DELETE.
    /// </summary>
    public enum HttpMethod { POST }
}
