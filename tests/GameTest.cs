using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// each test starts the game through example/'s scene, with its own PlayerPrefs and a fresh engine
public abstract class GameTest : IDisposable
{
    protected GameManager manager;
    protected StringWriter output = new StringWriter();
    private TextWriter console = Console.Out;

    protected GameTest()
    {
        PlayerPrefs.path = Path.GetTempFileName();
        Screen.width = 1920;
        Screen.height = 1080;
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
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

    protected void Click(Component ball)
    {
        Vector2 at = ball.transform.anchoredPosition;
        Run($"click {Screen.width / 2f + at.x} {Screen.height / 2f + at.y}");
    }
}
