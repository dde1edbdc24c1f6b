using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// The host's part of the game: steps the engine's frames, runs the game server stand-in, creates what the
/// scenes hold for the scripts, starts the game as Unity would, prints the screen and passes taps on.
/// </summary>
public class Player
{
    public const float FrameTime = 1f / 30f;

    public GameServer.Server Server { get; private set; }
    public string Root { get; private set; }
    /// <summary>The app's data folder (Application.persistentDataPath, PlayerPrefs), kept from run to run as on a device.</summary>
    public string AppData { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "game-player");
    /// <summary>The device's language (Application.systemLanguage).</summary>
    public SystemLanguage Language { get; set; } = SystemLanguage.English;

    public Player(string root)
    {
        Root = root;
    }

    /// <summary>Starts the server on the port (a free loopback port if 0) with the data folder, then the game at the terms page
    /// until they are accepted, else at its login page, or at the given debug page as the editor's test scene opens one
    /// (as the debug pages' back buttons load them), logged in as the game logs in.</summary>
    public void Start(string dataFolder = null, int port = 0, string page = null)
    {
        Host.Reset();
        Server = new GameServer.Server();
        Server.Start(port != 0 ? port : GameServer.Server.FreePort(), dataFolder ?? Path.Combine(Root, "stubs/GameServer/data"));
        APIConfig.API_SERVER_URL = Server.Url;
        Host.LogWriter = Environment.GetEnvironmentVariable("GAME_LOG") != null ? Console.Error : null;
        Host.SystemLanguage = Language;
        Host.PersistentDataPath = AppData;
        string resources = Path.Combine(Root, "002_Assets/src/Assets/Resources");
        if (!Host.ResourcesFolders.Contains(resources))
            Host.ResourcesFolders.Add(resources);
        Daldatra.Localization.initialize();

        Host.LevelLoaded -= CreateScene;
        Host.LevelLoaded += CreateScene;
        Application.LoadLevel("main_scene");
        Host.Step(FrameTime);
        Host.Step(FrameTime);

        if (page != null)
        {
            Singleton<LoginManager>.Instance.ReLogin();
            Singleton<PageLoader>.Instance.CleanLoad(page);
        }
        else if (PlayerPrefs.GetInt("UserAgreement") != 1)
            Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "user_agreement_page", PageSwitchManager.Effect.Loading);
        else
            Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "login_page", PageSwitchManager.Effect.Loading, new LoginPagePretask(true));
    }

    /// <summary>Quits the game (Unity writes the PlayerPrefs then) and stops the server.</summary>
    public void Stop()
    {
        Application.Quit();
        Host.LevelLoaded -= CreateScene;
        Host.Reset();
        if (Server != null)
            Server.Stop();
    }

    /// <summary>What the scenes main_scene and battle_scene hold for the scripts.</summary>
    private void CreateScene(string scene)
    {
        new GameObject(scene).AddComponent<SceneRoot>();
        new GameObject("PageLoader").AddComponent<PageLoader>();
        new GameObject("CommonScene").AddComponent<CommonScene>();
        new GameObject("TutorialDebugMode").AddComponent<TutorialDebugMode>();

        GameObject camera = new GameObject("UI Root");
        camera.AddComponent<UIRoot>();
        camera.AddComponent<Camera>();
        camera.AddComponent<UICamera>();

        GameObject netUI = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("net_ui"));
        netUI.name = "net_ui";
        NetUIController netUICon = netUI.GetComponent<NetUIController>();

        PageSwitchManager manager = Singleton<PageSwitchManager>.Instance;
        manager.NetUICon = netUICon;
        manager.DownloadUI = netUICon.DownloadUI;
        manager.ErrorUI = netUICon.ErrorUI;
    }

    /// <summary>Steps frames of game time (fast) until nothing is loading or switching, or the time runs out.</summary>
    public void Run(float maxSeconds = 30f)
    {
        int quiet = 0;
        for (float t = 0; t < maxSeconds && quiet < 10; t += FrameTime)
        {
            bool idle = Host.WaitForRequests(5000) && !Singleton<PageSwitchManager>.Instance.IsPageSwitching();
            Host.Step(FrameTime);
            quiet = idle ? quiet + 1 : 0;
        }
    }

    /// <summary>The active objects whose path ends with the given path (parts separated by '/').</summary>
    public GameObject Find(string path)
    {
        foreach (GameObject go in Active())
        {
            string full = PathOf(go);
            if (full == path || full.EndsWith("/" + path))
                return go;
        }
        return null;
    }

    private int quietFrames;
    private string sampled, shown;

    /// <summary>Called once a frame: the screen when it has changed and then stayed the same for half a second with no request
    /// under way, as when the game waits for the user (a page switch may wait too: error and progress dialogs), else null.</summary>
    public string NewScreen()
    {
        quietFrames = Host.WaitForRequests(0) ? quietFrames + 1 : 0;
        if (quietFrames == 0 || quietFrames % 15 != 0)
            return null;
        string screen = Screen();
        bool settled = screen == sampled;
        sampled = screen;
        if (!settled || screen == shown || screen.Length == 0)
            return null;
        return shown = screen;
    }

    /// <summary>Taps a button as NGUI's cameras would: press, release, click; refused where no camera takes input from its layer.</summary>
    public bool Tap(string path)
    {
        GameObject go = Find(path);
        if (go == null || ColliderOff(go))
            return false;
        UICamera[] cams = UnityEngine.Object.FindObjectsOfType<UICamera>();
        if (cams.Length > 0 && !cams.Any(c => c.enabled && (c.eventReceiverMask.value & (1 << go.layer)) != 0))
            return false;
        UICamera.Notify(go, "OnPress", true);
        UICamera.Notify(go, "OnPress", false);
        UICamera.Notify(go, "OnClick", null);
        return true;
    }

    /// <summary>Drags the object by (dx, dy) screen points, as NGUI's camera reports a swipe (press, drag, release).</summary>
    public bool Drag(string path, float dx, float dy)
    {
        GameObject go = Find(path);
        if (go == null)
            return false;
        UICamera.Notify(go, "OnPress", true);
        UICamera.Notify(go, "OnDrag", new Vector2(dx, dy));
        UICamera.Notify(go, "OnPress", false);
        return true;
    }

    /// <summary>Types the text into the input field, as the device keyboard would.</summary>
    public bool Type(string path, string text)
    {
        GameObject go = Find(path);
        UIInput input = go != null ? go.GetComponent<UIInput>() : null;
        if (input == null)
            return false;
        input.value = text;
        return true;
    }

    /// <summary>The open pages, their visible labels and buttons, and what OnGUI drew.</summary>
    public string Screen()
    {
        var text = new StringBuilder();
        foreach (GameObject go in Active())
        {
            string path = PathOf(go);
            if (go.GetComponent<PageRoot>() != null)
                text.AppendLine("page " + path);
            UILabel label = go.GetComponent<UILabel>();
            if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
                text.AppendLine("  \"" + label.text.Replace("\n", " ") + "\"  (" + path + ")");
            if ((go.GetComponent<UIButtonMessage>() != null || Clickable(go)) && !ColliderOff(go))
                text.AppendLine("  [" + path + "]");
        }
        foreach (string line in Host.GuiLines)
            text.AppendLine("  gui " + line);
        return text.ToString();
    }

    // NGUI's cameras do not hit a disabled collider.
    private static bool ColliderOff(GameObject go)
    {
        Collider collider = go.GetComponent<Collider>();
        return collider != null && !collider.enabled;
    }

    // A collider with a script that takes NGUI's OnClick itself (battle thumbnails and the like), or a slider's drag.
    private static bool Clickable(GameObject go)
    {
        return go.GetComponent<Collider>() != null && (go.GetComponent<UISlider>() != null || go.GetComponents<MonoBehaviour>().Any(b =>
            b.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null));
    }

    private static IEnumerable<GameObject> Active()
    {
        var stack = new Stack<Transform>(Host.RootObjects().Reverse().Select(g => g.transform));
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            if (!t.gameObject.activeSelf)
                continue;
            yield return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--)
                stack.Push(t.GetChild(i));
        }
    }

    // The names from the root down; the second of same-named siblings is "name#2", and so on, so every object has its own path.
    private static string PathOf(GameObject go)
    {
        string path = null;
        for (Transform t = go.transform; t != null; t = t.parent)
            path = path == null ? NameOf(t) : NameOf(t) + "/" + path;
        return path;
    }

    private static string NameOf(Transform t)
    {
        if (t.parent == null)
            return t.name;
        int same = 0;
        for (int i = 0; i < t.parent.childCount && t.parent.GetChild(i) != t; i++)
            if (t.parent.GetChild(i).name == t.name)
                same++;
        return same == 0 ? t.name : t.name + "#" + (same + 1);
    }
}
