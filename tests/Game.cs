using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The Player started as a player starts it, with the server stand-in in-process (or down), on a
/// data folder of its own; Run types the player's commands and returns what the game printed.
/// </summary>
public sealed class Game : IDisposable
{
    public readonly VoteServer server;
    public readonly string data;
    public readonly int port;
    private readonly bool ownsData;
    private readonly StringWriter output = new StringWriter();

    public Game(bool serverUp = true, string data = null, SystemLanguage language = SystemLanguage.English, int port = 0)
    {
        ownsData = data == null;
        this.data = data ?? Directory.CreateTempSubdirectory().FullName;
        this.port = port > 0 ? port : FreePort();
        if (serverUp && port == 0)
        {
            server = new VoteServer(this.port, Path.Combine(AppContext.BaseDirectory, "votes.txt")) { log = TextWriter.Null };
            server.Start();
        }
        Application.systemLanguage = language;
        Engine.Out = output;
        Player.Start("http://127.0.0.1:" + this.port, this.data);
    }

    /// <summary>
    /// The program started again on the same folder and server.
    /// </summary>
    public Game Restart(SystemLanguage language = SystemLanguage.English)
    {
        return new Game(data: data, language: language, port: port);
    }

    public string Run(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string command in commands)
            Player.Command(command);
        return output.ToString().Substring(start);
    }

    /// <summary>
    /// The value that `show` prints for an object, e.g. "alpha MainScreen" or "text _waifu".
    /// </summary>
    public string Screen(string what)
    {
        string line = Run("show").Split('\n').FirstOrDefault(l => l.StartsWith(what + ": "));
        return line?.Substring(what.Length + 2).TrimEnd();
    }

    public T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// From the menu to the mode screen, the mode, and the first person of the round.
    /// </summary>
    public string Play(bool waifu = true)
    {
        return Run("wait 3", "click MenuController.GoToModeScreen", "wait 5", "click MenuController.GoToDesiredMode " + waifu.ToString().ToLower(), "wait 4");
    }

    /// <summary>
    /// One vote by a swipe, then a tap on the statistics for the next person.
    /// </summary>
    public string Vote(string swipe)
    {
        return Run(swipe, "wait 1.5", "tap", "wait 2.5");
    }

    public void BackToMenu()
    {
        Run("key Escape", "key Escape", "wait 4");
    }

    public void Dispose()
    {
        if (server != null)
            server.Stop();
        if (ownsData)
            Directory.Delete(data, true);
    }

    private static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int free = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return free;
    }
}
