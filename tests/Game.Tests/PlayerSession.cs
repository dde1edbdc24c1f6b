using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using MessagePack;
using UnityEngine;

/// <summary>The player of example/ on the default server data (or a test's own folder), with app data of its own (the terms
/// accepted unless told otherwise), started at the login page (or the terms page, or a debug page).</summary>
public class PlayerSession : IDisposable
{
    public Player Player { get; private set; }

    private readonly string dataFolder, page;

    public PlayerSession(string dataFolder = null, string page = null, bool termsAccepted = true, SystemLanguage language = SystemLanguage.English)
    {
        this.dataFolder = dataFolder;
        this.page = page;
        // Statics are reset before the Player is built, so nothing from an earlier session leaks
        // into this one.
        RestoreStatics();
        Player = new Player(LocalizationTests.RepoRoot());
        // A fresh folder per session; Dispose deletes it, and Restart keeps it.
        Player.AppData = Path.Combine(Path.GetTempPath(), "game-app-" + Guid.NewGuid().ToString("N"));
        Player.Language = language;
        if (termsAccepted)
        {
            // The agreement flag is saved with the persistent data path set to this session's app
            // data, so the game can start past the terms page.
            Host.PersistentDataPath = Player.AppData;
            PlayerPrefs.SetInt("UserAgreement", 1);
            PlayerPrefs.Save();
        }
        Player.Start(dataFolder, Port, page);
        Player.Run();
    }

    /// <summary>Quits the game and starts it again on the same app data, as a new process would.</summary>
    public void Restart()
    {
        // AppData is not replaced here, so saved prefs and files carry over into the new start.
        Player.Stop();
        RestoreStatics();
        Player.Start(dataFolder, Port, page);
        Player.Run();
    }

    // One port for the whole run: the game keeps the server address in static fields once read, as a process would.
    private static readonly int Port = GameServer.Server.FreePort();
    private static Dictionary<FieldInfo, object> initialStatics;

    /// <summary>Gives the game's static fields back the values they had before the first session, as a new process would have them.</summary>
    private static void RestoreStatics()
    {
        const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        // The snapshot is taken only once, before the first Player runs, so every later session
        // gets those first values back.
        if (initialStatics == null)
        {
            initialStatics = new Dictionary<FieldInfo, object>();
            foreach (Type type in typeof(PageSwitchManager).Assembly.GetTypes())
            {
                // Statics of open generic types cannot be read, so they are skipped.
                if (type.ContainsGenericParameters)
                    continue;
                // A type constructor runs once per process, so it is forced here to capture
                // initialized values; later resets rely on SetValue instead.
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo field in type.GetFields(statics))
                    if (!field.IsLiteral && !field.IsInitOnly)
                        initialStatics[field] = field.GetValue(null);
            }
        }
        // The captured objects themselves are put back: a list or dictionary the game filled in
        // place stays filled.
        foreach (KeyValuePair<FieldInfo, object> field in initialStatics)
            field.Key.SetValue(null, field.Value);
    }

    public string Screen { get { return Player.Screen(); } }

    /// <summary>Taps the button and lets the game run until it settles.</summary>
    public void Tap(string path)
    {
        // The screen dump in the message shows what was there instead.
        if (!Player.Tap(path))
            throw new InvalidOperationException("no button " + path + " on the screen:\n" + Player.Screen());
        Player.Run();
    }

    /// <summary>Taps the object as NGUI's cameras would (press, release, click) and lets the game run until it settles.</summary>
    public void Tap(GameObject target)
    {
        // Press, release, then click, in the order a real tap would send them.
        UICamera.Notify(target, "OnPress", true);
        UICamera.Notify(target, "OnPress", false);
        UICamera.Notify(target, "OnClick", null);
        Player.Run();
    }

    /// <summary>Taps the index-th (top to bottom, then left to right) active object named name: lists whose items share a name.</summary>
    public void TapAt(string name, int index)
    {
        var found = new List<GameObject>();
        var stack = new Stack<Transform>(Host.RootObjects().Select(g => g.transform));
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            // An inactive object's children are never pushed, so anything under it is skipped too.
            if (!t.gameObject.activeSelf)
                continue;
            if (t.name == name)
                found.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++)
                stack.Push(t.GetChild(i));
        }
        // localPosition is relative to each parent, so this order holds only for siblings; an
        // index past the end makes ElementAt throw.
        Tap(found.OrderByDescending(g => g.transform.localPosition.y).ThenBy(g => g.transform.localPosition.x).ElementAt(index));
    }

    /// <summary>Taps the list item (unit, materia, book entry) whose LabelProperty shows the text.</summary>
    public void TapItem(string text)
    {
        UILabel label = UnityEngine.Object.FindObjectsOfType<UILabel>()
            .FirstOrDefault(l => l.name == "LabelProperty" && l.text == text && l.gameObject.activeInHierarchy);
        if (label == null)
            throw new InvalidOperationException("no item " + text + " on the screen:\n" + Player.Screen());
        Transform item = label.transform.parent;
        // Climbs to the nearest ancestor with a UIButtonMessage; with none it stops at the root
        // and taps that.
        while (item.GetComponent<UIButtonMessage>() == null && item.parent != null)
            item = item.parent;
        Tap(item.gameObject);
    }

    /// <summary>Lets game time pass, frame by frame, and no more: a battle goes on exactly that long.</summary>
    public void PassTime(float seconds)
    {
        // Whole frames only: with a FrameTime of 0.25, PassTime(1) takes four steps; float sums
        // can add one more.
        for (float t = 0; t < seconds; t += Player.FrameTime)
        {
            Host.WaitForRequests(5000);     // the server answers within the frame, however busy the machine
            Host.Step(Player.FrameTime);
        }
    }

    /// <summary>Lets game time pass (delayed buttons, effects, walks, springs), then lets the game settle.</summary>
    public void Wait(float seconds)
    {
        PassTime(seconds);
        Player.Run();
    }

    /// <summary>The API paths the server stand-in received, in order.</summary>
    public string[] Requests()
    {
        return Player.Server.Requests.ConvertAll(r => r.Path).ToArray();
    }

    /// <summary>The query of the last request the server stand-in received on the path.</summary>
    public string LastQuery(string path)
    {
        return LastRequest(path).Query;
    }

    /// <summary>The body (a MessagePack map) of the last request the server stand-in received on the path, as JSON.</summary>
    public string LastBody(string path)
    {
        // The body is MessagePack bytes, so it is converted to JSON for string assertions.
        return MessagePackSerializer.ConvertToJson(LastRequest(path).Body);
    }

    private GameServer.ReceivedRequest LastRequest(string path)
    {
        GameServer.ReceivedRequest request = Player.Server.Requests.LastOrDefault(r => r.Path == path);
        if (request == null)
            throw new InvalidOperationException("no request " + path);
        return request;
    }

    /// <summary>The server stand-in's default data folder.</summary>
    public static readonly string DefaultData = Path.Combine(LocalizationTests.RepoRoot(), "stubs/GameServer/data");

    /// <summary>The text of a file of the default data (path relative to the data folder).</summary>
    public static string DefaultDataText(string file)
    {
        return File.ReadAllText(Path.Combine(DefaultData, file));
    }

    /// <summary>A copy of the default data in a new temporary folder, with the given files (data-relative path, JSON) written over.</summary>
    public static string DataWith(params (string file, string json)[] files)
    {
        // A new folder per call; the caller deletes it, as Dispose does not.
        string folder = Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
        foreach (string file in Directory.GetFiles(DefaultData, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(folder, Path.GetRelativePath(DefaultData, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        foreach (var (file, json) in files)
            File.WriteAllText(Path.Combine(folder, file), json);
        return folder;
    }

    /// <summary>Copies the default data's file back over the one in the folder.</summary>
    public static void RestoreData(string folder, string file)
    {
        // Overwrite is on, since the folder already holds the file.
        File.Copy(Path.Combine(DefaultData, file), Path.Combine(folder, file), true);
    }

    public void Dispose()
    {
        Player.Stop();
        // Only the app data is deleted; data folders from DataWith are left to the test.
        if (Directory.Exists(Player.AppData))
            Directory.Delete(Player.AppData, true);
    }
}
