using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// Plays the game in a terminal: prints the screen when it settles and the addresses the game opens, and reads commands from standard input:
/// tap PATH (a button), type PATH TEXT (an input field), drag PATH DX DY (a swipe), gui CAPTION (an OnGUI button), back (the device back key), quit. Time runs as on a device.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string root = AppContext.BaseDirectory;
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
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        double last = 0, lastCommand = 0;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            Host.Step((float)(now - last));
            last = now;
            string screen = player.NewScreen();
            if (screen != null)
            {
                Console.WriteLine("----");
                Console.Write(screen);
            }
            string line;
            if (!lines.TryTake(out line, 30))
            {
                if (lines.IsCompleted && now - lastCommand > 3)
                    break;
                continue;
            }
            lastCommand = now;
            string[] cmd = line.Trim().Split(' ', 2);
            if (cmd[0] == "quit")
                break;
            else if (cmd[0] == "tap" && cmd.Length > 1)
                Console.WriteLine(player.Tap(cmd[1]) ? "> tapped " + cmd[1] : "> no button " + cmd[1]);
            else if (cmd[0] == "type" && cmd.Length > 1)
            {
                string[] input = cmd[1].Split(' ', 2);
                Console.WriteLine(player.Type(input[0], input.Length > 1 ? input[1] : "") ? "> typed into " + input[0] : "> no input " + input[0]);
            }
            else if (cmd[0] == "drag" && cmd.Length > 1)
            {
                string[] drag = cmd[1].Split(' ');
                float dx, dy;
                bool ok = drag.Length == 3 && float.TryParse(drag[1], out dx) && float.TryParse(drag[2], out dy) && player.Drag(drag[0], dx, dy);
                Console.WriteLine(ok ? "> dragged " + drag[0] : "> no object " + drag[0]);
            }
            else if (cmd[0] == "gui" && cmd.Length > 1)
                Host.TapGui(cmd[1]);
            else if (cmd[0] == "back")
                Host.KeyDown(KeyCode.Escape);
            else if (cmd[0].Length > 0)
                Console.WriteLine("> tap PATH | type PATH TEXT | drag PATH DX DY | gui CAPTION | back | quit");
        }
        player.Stop();
    }
}
