using System;
using System.IO;
using UnityEngine;

/// <summary>The player of example/ on the default server data (or a test's own folder), started at the login page.</summary>
public class PlayerSession : IDisposable
{
    public Player Player { get; private set; }

    public PlayerSession(string dataFolder = null)
    {
        Player = new Player(LocalizationTests.RepoRoot());
        Player.Start(dataFolder);
        Player.Run();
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
