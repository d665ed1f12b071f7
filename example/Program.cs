// The host's part, what Unity and the game's scene would do: builds the scene (every public field of
// GameManager, the walls, the canvas scaler, the ball and score prefabs, blank named placeholder sprites
// and clips), runs frames of 1/60 s on typed commands and prints what the screen shows.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // The screen size is taken only when exactly two arguments are given, width first, then
        // height; any other count keeps the size Screen already has, and a non-number makes
        // int.Parse throw before the scene is built.
        if (args.Length == 2)
        {
            Screen.width = int.Parse(args[0]);
            Screen.height = int.Parse(args[1]);
        }
        GameManager manager = Scene.Load();
        string line;
        // The quit flag is checked before each read, so a command that sets it ends the loop
        // without another line being read; end of input (a null line) also ends it.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            Scene.Run(manager, line);
        }
    }
}

public static class Scene
{
    // builds the scene, loads it and runs its first frame
    public static GameManager Load()
    {
        Engine.Reset();
        GameObject prefabs = new GameObject("prefabs");
        // The ball and flying-score templates are built under this inactive object, which sits
        // outside every canvas.
        prefabs.SetActive(false);
        // One Canvas is made per CanvasID name, in the order Enum.GetNames returns them, so
        // canvases[(int)id] is the canvas named after id as long as the ids run 0, 1, 2 and so on.
        Canvas[] canvases = Enum.GetNames(typeof(CanvasID)).Select(name => new GameObject(name).AddComponent<Canvas>()).ToArray();
        GameObject game = canvases[(int)CanvasID.Game].gameObject, menu = canvases[(int)CanvasID.MainMenu].gameObject;
        GameObject ui = canvases[(int)CanvasID.GameUI].gameObject, submit = canvases[(int)CanvasID.SubmitScore].gameObject;
        GameObject list = canvases[(int)CanvasID.HighscoreList].gameObject;

        game.AddComponent<CanvasScaler>();
        game.AddComponent<CanvasScalerAdvanced>();
        // The four wall colliders are added to the Game canvas object itself, not to the walls
        // object, and are handed to ResponsiveScript; their size starts at zero here.
        Add<ResponsiveScript>("walls", game).walls = Enumerable.Range(0, 4).Select(i => game.AddComponent<BoxCollider2D>()).ToArray();

        GameObject managerObject = new GameObject("GameManager");
        GameManager manager = managerObject.AddComponent<GameManager>();
        // Show prints the volumes of the first two AudioSources in the order they were added, so
        // these two must stay first on this object.
        managerObject.AddComponent<AudioSource>(); // music
        managerObject.AddComponent<AudioSource>(); // effects
        manager.canvases = canvases;
        manager.background = Add<Image>("background", game);
        manager.backgrounds = Sprites("background0", "background1", "background2", "background3");

        manager.ratePopup = Add<Image>("ratePopup", menu).gameObject;
        manager.emhButtons = new[] { "easyButton", "mediumButton", "hardButton" }.Select(name => Add<Image>(name, menu).gameObject).ToArray();
        manager.emhOnSprites = Sprites("easy_on", "medium_on", "hard_on");
        manager.emhOffSprites = Sprites("easy_off", "medium_off", "hard_off");
        manager.musicButton = Add<Button>("musicButton", menu);
        // Show reads the music button's sprite from this Image, since Button itself has no sprite
        // field.
        manager.musicButton.gameObject.AddComponent<Image>();
        manager.musicSprites = Sprites("music_off", "music_on");
        manager.errorPopup2 = Add<Image>("errorPopup2", menu).gameObject;
        manager.errorPopup2.SetActive(false);

        manager.timeText = Add<Text>("timeText", ui);
        manager.scoreText = Add<Text>("scoreText", ui);
        manager.levelPopup = Add<Image>("levelPopup", ui).gameObject;
        manager.levelText = Add<Text>("levelText", manager.levelPopup);
        manager.levelText.text = "level";
        manager.levelNumber = Add<Text>("levelNumber", manager.levelPopup);

        manager.wonPointsText = Add<Text>("wonPointsText", canvases[(int)CanvasID.GameOverWon].gameObject);
        manager.wonGameModeText = Add<Text>("wonGameModeText", canvases[(int)CanvasID.GameOverWon].gameObject);
        manager.lostPointsText = Add<Text>("lostPointsText", canvases[(int)CanvasID.GameOverLost].gameObject);
        manager.lostGameModeText = Add<Text>("lostGameModeText", canvases[(int)CanvasID.GameOverLost].gameObject);

        manager.submitScoreText = Add<Text>("submitScoreText", submit);
        manager.submitGameModeText = Add<Text>("submitGameModeText", submit);
        // The name Text is a child of the input field object, and the type command writes straight
        // into it.
        manager.userName = Add<Text>("userName", Add<InputField>("nameInputField", submit).gameObject);
        manager.submitXButton = Add<Button>("submitXButton", submit);
        manager.errorPopup = Add<Image>("errorPopup", submit).gameObject;
        manager.errorPopup.SetActive(false);

        manager.highscoresModeText = Add<Text>("highscoresModeText", list);
        // Each call makes eight Texts named with the suffixes 1 to 8, such as allTimeName1 to
        // allTimeName8.
        manager.allTimeNames = Texts("allTimeName", list);
        manager.allTimeScores = Texts("allTimeScore", list);
        manager.weeklyNames = Texts("weeklyName", list);
        manager.weeklyScores = Texts("weeklyScore", list);

        manager.ballVsBallSounds = Clips("ball_vs_ball_1", "ball_vs_ball_2");
        manager.ballVsWallSounds = Clips("ball_vs_wall_1", "ball_vs_wall_2");
        manager.highScoreSound = Clips("high_score")[0];
        manager.lostSound = Clips("lost")[0];
        manager.pointsSound = Clips("points")[0];
        manager.wonSound = Clips("won")[0];

        manager.ballSprites = Sprites("ball_normal", "ball_track", "ball_found", "ball_wrong");
        GameObject ball = Add<Image>("ball", prefabs).gameObject;
        ball.tag = "Ball";
        // With the stub LayerMask starting from Default alone, Balls becomes layer 1 unless
        // another name was registered first.
        ball.layer = LayerMask.NameToLayer("Balls");
        ball.transform.sizeDelta = new Vector2(100, 100);
        ball.AddComponent<Rigidbody2D>();
        // A radius of 50 is half the 100-pixel size, so the collider covers the ball's image.
        ball.AddComponent<CircleCollider2D>().radius = 50;
        ball.AddComponent<BallScript>();
        manager.ballPrefab = ball;
        manager.scorePrefab = Add<Text>("flyingScore", prefabs).gameObject;
        manager.scorePrefab.GetComponent<Text>().text = "+10";
        manager.scoreAnimCurve = AnimationCurve.Linear(0, 0, 1, 1);

        Engine.Load();
        Engine.Step();
        return manager;
    }

    // one typed command
    public static void Run(GameManager manager, string line)
    {
        // Only the first space splits, so "type my name" gives the command "type" and the argument
        // "my name"; an empty line gives an empty command and falls to the help text.
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "press":
                // This calls a public GameManager method by its exact name with no arguments and
                // runs no frame; an unknown name gives null and nothing happens, while a method
                // that takes parameters makes Invoke throw.
                typeof(GameManager).GetMethod(argument)?.Invoke(manager, null);
                break;
            case "type":
                manager.userName.text = argument;
                break;
            case "click":
                // The argument must hold two numbers separated by one space; a missing Y throws on
                // xy[1].
                string[] xy = argument.Split(' ');
                Input.Click(float.Parse(xy[0]), float.Parse(xy[1]));
                Engine.Step();
                break;
            case "escape":
                Input.Press(KeyCode.Escape);
                Engine.Step();
                break;
            case "wait":
                // The bound is recomputed each pass: "wait 1.5" runs 90 frames, and "wait 0.01"
                // still runs one, since 0 < 0.6; a quit request stops it early.
                for (int frame = 0; frame < float.Parse(argument) * 60 && !Application.quitRequested; frame++)
                {
                    Engine.Step();
                }
                break;
            case "show":
                Show(manager);
                break;
            default:
                Console.WriteLine("commands: press METHOD, type TEXT, click X Y, escape, wait SECONDS, show");
                break;
        }
    }

    private static void Show(GameManager manager)
    {
        for (int i = 0; i < manager.canvases.Length; i++)
        {
            Transform canvas = manager.canvases[i].transform;
            // Only active canvases are listed, in index order.
            if (!canvas.gameObject.activeInHierarchy)
            {
                continue;
            }
            Console.WriteLine("[" + (CanvasID)i + "]");
            // Every Text, Image and InputField at any depth below the canvas is listed, including
            // those whose own object is inactive; other component types print nothing.
            foreach (Component shown in UnityEngine.Object.FindObjectsOfType<Component>().Where(c => Under(c.transform, canvas)))
            {
                string name = shown.gameObject.name;
                if (shown is Text text)
                {
                    Console.WriteLine("  " + name + ": " + text.text);
                }
                else if (shown is Image image)
                {
                    // anchoredPosition is measured from the screen centre, so adding half the
                    // screen gives bottom-left pixels, the frame click and Raycast use; on a
                    // 1080x1920 screen a ball at (0, 0) prints as (540, 960).
                    string at = shown.GetComponent<BallScript>() == null ? "" : " at " + (new Vector2(Screen.width / 2f, Screen.height / 2f) + shown.transform.anchoredPosition);
                    // An image with no sprite prints an empty name.
                    Console.WriteLine("  " + name + ": " + image.sprite?.name + at);
                }
                else if (shown is InputField field)
                {
                    Console.WriteLine("  " + name + (field.isFocused ? ": focused" : ""));
                }
            }
        }
        AudioSource[] sources = manager.GetComponents<AudioSource>();
        Console.WriteLine("music button: " + manager.musicButton.GetComponent<Image>().sprite.name + ", volumes: " + sources[0].volume + " " + sources[1].volume
            + ", canvas match: " + manager.canvases[0].GetComponent<CanvasScaler>().matchWidthOrHeight + ", background scale: " + manager.background.transform.localScale.x);
    }

    private static bool Under(Transform child, Transform root)
    {
        // The search starts at the parent, so components on the root itself never count as under
        // it.
        for (Transform t = child.parent; t != null; t = t.parent)
        {
            if (t == root)
            {
                return true;
            }
        }
        return false;
    }

    private static T Add<T>(string name, GameObject parent) where T : Component, new()
    {
        GameObject created = new GameObject(name);
        created.transform.parent = parent.transform;
        T component = created.AddComponent<T>();
        // Each Image gets a blank sprite named after its object, so Show prints that name until
        // the game assigns another sprite.
        if (component is Image image)
        {
            image.sprite = Sprites(name)[0]; // blank placeholder
        }
        return component;
    }

    private static Text[] Texts(string name, GameObject parent)
    {
        return Enumerable.Range(1, 8).Select(i => Add<Text>(name + i, parent)).ToArray();
    }

    private static Sprite[] Sprites(params string[] names)
    {
        // These sprites carry only a name, which is all Show prints of them.
        return names.Select(name => new Sprite { name = name }).ToArray();
    }

    private static AudioClip[] Clips(params string[] names)
    {
        return names.Select(name => new AudioClip { name = name }).ToArray();
    }
}
