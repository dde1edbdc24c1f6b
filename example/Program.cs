using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// Plays the game in a terminal: prints the screen when it settles and the addresses the game opens, and reads commands from standard input:
/// tap PATH (a button), type PATH TEXT (an input field), drag PATH DX DY (a swipe), add PATH COMPONENT and set PATH FIELD VALUE
/// (the editor's part for the debug components), gui CAPTION (an OnGUI button), back (the device back key), quit. Time runs as on a device.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string root = AppContext.BaseDirectory;
        // Walks up from the build output folder to the folder that holds Game.csproj.
        while (!File.Exists(Path.Combine(root, "Game.csproj")))
            root = Path.GetDirectoryName(root);
        var player = new Player(root);
        string dataFolder = null, page = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--page" && i + 1 < args.Length)
                page = args[++i];
            else if (args[i] == "--language" && i + 1 < args.Length)
                player.Language = Enum.Parse<SystemLanguage>(args[++i], true);
            else
                dataFolder = args[i];
        }
        Host.UrlOpened += url => Console.WriteLine("> opened URL " + url);
        player.Start(dataFolder, 0, page);

        var lines = new BlockingCollection<string>();
        // Input is read on its own thread so the loop below keeps stepping the game while waiting
        // for a line. Background, so it never holds the process open. CompleteAdding marks the end
        // of input.
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        double last = 0, lastCommand = 0;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            // Passes the real seconds since the last step, for example 0.031 after a 30 ms wait,
            // so time runs as on a device.
            Host.Step((float)(now - last));
            last = now;
            string screen = player.NewScreen();
            if (screen != null)
            {
                Console.WriteLine("----");
                Console.Write(screen);
            }
            string line;
            // Waits at most 30 ms, so the game is stepped even when no command arrives.
            if (!lines.TryTake(out line, 30))
            {
                // Once input has ended, as with a piped script, the loop runs on for 3 seconds
                // after the last command, so the game can settle and print its final screen.
                if (lines.IsCompleted && now - lastCommand > 3)
                    break;
                continue;
            }
            lastCommand = now;
            // Splits only once so the rest, including spaces, reaches the command intact.
            string[] cmd = line.Trim().Split(' ', 2);
            if (cmd[0] == "quit")
                break;
            else if (cmd[0] == "tap" && cmd.Length > 1)
                Console.WriteLine(player.Tap(cmd[1]) ? "> tapped " + cmd[1] : "> no button " + cmd[1]);
            else if (cmd[0] == "type" && cmd.Length > 1)
            {
                // The text may contain spaces. A missing text types an empty string.
                string[] input = cmd[1].Split(' ', 2);
                Console.WriteLine(player.Type(input[0], input.Length > 1 ? input[1] : "") ? "> typed into " + input[0] : "> no input " + input[0]);
            }
            else if (cmd[0] == "drag" && cmd.Length > 1)
            {
                // Splits on every space, so this path cannot contain spaces and exactly three
                // parts are needed.
                string[] drag = cmd[1].Split(' ');
                float dx, dy;
                bool ok = drag.Length == 3 && float.TryParse(drag[1], out dx) && float.TryParse(drag[2], out dy) && player.Drag(drag[0], dx, dy);
                Console.WriteLine(ok ? "> dragged " + drag[0] : "> no object " + drag[0]);
            }
            else if (cmd[0] == "add" && cmd.Length > 1)
            {
                string[] add = cmd[1].Split(' ');
                Console.WriteLine(add.Length == 2 && AddComponent(player, add[0], add[1]) ? "> added " + add[1] + " to " + add[0] : "> no component " + cmd[1]);
            }
            else if (cmd[0] == "set" && cmd.Length > 1)
            {
                // Only the value may contain spaces.
                string[] set = cmd[1].Split(' ', 3);
                Console.WriteLine(set.Length == 3 && SetField(player, set[0], set[1], set[2]) ? "> set " + set[1] + " of " + set[0] : "> no field " + cmd[1]);
            }
            else if (cmd[0] == "gui" && cmd.Length > 1)
                Host.TapGui(cmd[1]);
            else if (cmd[0] == "back")
                Host.KeyDown(KeyCode.Escape);
            else if (cmd[0].Length > 0)
                Console.WriteLine("> tap PATH | type PATH TEXT | drag PATH DX DY | add PATH COMPONENT | set PATH FIELD VALUE | gui CAPTION | back | quit");
        }
        player.Stop();
    }

    /// <summary>Puts the game's component of that name on the object at the path (a new object of that name if none), as the editor's Add Component does.</summary>
    public static bool AddComponent(Player player, string path, string typeName)
    {
        // Looks the name up in the game's assembly, so it must be the full type name.
        Type type = typeof(PageSwitchManager).Assembly.GetType(typeName);
        if (type == null || !typeof(Component).IsAssignableFrom(type))
            return false;
        (player.Find(path) ?? new GameObject(path)).AddComponent(type);
        return true;
    }

    /// <summary>Sets the public field (or property) of that name on a component of the object at the path, as the editor's Inspector does.</summary>
    public static bool SetField(Player player, string path, string name, string value)
    {
        GameObject go = player.Find(path);
        if (go == null)
            return false;
        // The first component whose member accepts the value is set. If the value fails to parse,
        // the next component is tried.
        foreach (Component component in go.GetComponents<Component>())
        {
            FieldInfo field = component.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            PropertyInfo property = component.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            // A field wins over a property of the same name. Read-only properties are skipped.
            Type type = field != null ? field.FieldType : property != null && property.CanWrite ? property.PropertyType : null;
            if (type == null)
                continue;
            object parsed;
            // Invariant culture, so "0.5" parses in any locale. Enum names are case-sensitive.
            try { parsed = type.IsEnum ? Enum.Parse(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture); }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException) { continue; }
            if (field != null)
                field.SetValue(component, parsed);
            else
                property.SetValue(component, parsed);
            return true;
        }
        return false;
    }
}
