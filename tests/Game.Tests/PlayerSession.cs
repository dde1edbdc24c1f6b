using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.IO;
using UnityEngine;

/// <summary>The player of example/ on the default server data (or a test's own folder), started at the login page.</summary>
public class PlayerSession : IDisposable
{
    public Player Player { get; private set; }

    public PlayerSession(string dataFolder = null)
    {
        RestoreStatics();
        Player = new Player(LocalizationTests.RepoRoot());
        Player.Start(dataFolder, Port);
        Player.Run();
    }

    // One port for the whole run: the game keeps the server address in static fields once read, as a process would.
    private static readonly int Port = GameServer.Server.FreePort();
    private static Dictionary<FieldInfo, object> initialStatics;

    /// <summary>Gives the game's static fields back the values they had before the first session, as a new process would have them.</summary>
    private static void RestoreStatics()
    {
        const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        if (initialStatics == null)
        {
            initialStatics = new Dictionary<FieldInfo, object>();
            foreach (Type type in typeof(PageSwitchManager).Assembly.GetTypes())
            {
                if (type.ContainsGenericParameters)
                    continue;
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo field in type.GetFields(statics))
                    if (!field.IsLiteral && !field.IsInitOnly)
                        initialStatics[field] = field.GetValue(null);
            }
        }
        foreach (KeyValuePair<FieldInfo, object> field in initialStatics)
            field.Key.SetValue(null, field.Value);
    }

    public string Screen { get { return Player.Screen(); } }

    /// <summary>Taps the button and lets the game run until it settles.</summary>
    public void Tap(string path)
    {
        if (!Player.Tap(path))
            throw new InvalidOperationException("no button " + path + " on the screen:\n" + Player.Screen());
        Player.Run();
    }

    /// <summary>The API paths the server stand-in received, in order.</summary>
    public string[] Requests()
    {
        return Player.Server.Requests.ConvertAll(r => r.Path).ToArray();
    }

    public void Dispose()
    {
        Player.Stop();
    }
}
