using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// each test starts the game through example/'s scene, with its own PlayerPrefs and a fresh engine;
// the high-score requests go through http_proxy to a free local port, where HighscoreTests start the server
public abstract class GameTest : IDisposable
{
    protected static int serverPort;
    protected HighscoreServer server;
    protected GameManager manager;
    protected StringWriter output = new StringWriter();
    private TextWriter console = Console.Out;

    /// <summary>
    /// Binding port 0 lets the system pick a free port, which is released at once so
    /// HighscoreServer can bind it later. The proxy variable is set here so it is in place before
    /// any test's first request.
    /// </summary>
    static GameTest()
    {
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        serverPort = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + serverPort);
    }

    protected GameTest()
    {
        // Each test gets its own prefs file. GetTempFileName creates it empty, and an empty file
        // reads as no keys.
        PlayerPrefs.path = Path.GetTempFileName();
        // Screen is static and StartTests changes it, so every test starts again at 1920x1080.
        Screen.width = 1920;
        Screen.height = 1080;
        // The stubs print sounds and opened URLs to the console, so tests assert on this captured
        // text.
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        // Only tests that started a server have one. Closing the listener makes its thread return.
        server?.Stop();
        File.Delete(PlayerPrefs.path);
    }

    protected void Start()
    {
        GameManager.instance = null;
        manager = Scene.Load();
    }

    protected void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Scene.Run(manager, command);
        }
    }

    protected string[] ActiveCanvases()
    {
        return manager.canvases.Where(c => c.gameObject.activeInHierarchy).Select(c => c.gameObject.name).ToArray();
    }

    protected static string SpriteOf(Component component)
    {
        return component.GetComponent<Image>().sprite.name;
    }

    protected static BallScript[] Balls(string sprite = null)
    {
        return UnityEngine.Object.FindObjectsOfType<BallScript>().Where(b => sprite == null || SpriteOf(b) == sprite).ToArray();
    }

    // plays a round until the balls freeze: the marked ones first, then the normal ones
    protected BallScript[] PlayUntilFrozen()
    {
        Run("press playButtonClicked");
        BallScript[] balls = Balls("ball_track").Concat(Balls("ball_normal")).ToArray();
        Run("wait 10.1");
        return balls;
    }

    protected void Click(Component ball)
    {
        Vector2 at = ball.transform.anchoredPosition;
        // anchoredPosition is counted from the screen centre, clicks from the bottom-left: at
        // (100, -50) on 1920x1080 this clicks (1060, 490).
        Run($"click {Screen.width / 2f + at.x} {Screen.height / 2f + at.y}");
    }
}
