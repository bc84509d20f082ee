// The start: it plays the host's part that Unity and the scene files play. It registers the
// scenes, builds each from the game's own scripts as the Unity editor would have wired them,
// and turns the player's input lines into taps, clicks, typing and time.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Length of one simulated frame in seconds. Each command ends with one such frame, and "wait
    /// s" first runs about s divided by this many frames, so "wait 0" runs only the closing frame.
    /// </summary>
    const float Step = 0.02f;

    public static void Main(string[] args)
    {
        // Application.quitting sets this flag, so the Quit button ends the read loop after that
        // command's screen has been printed.
        bool quit = false;
        Application.quitting += () => quit = true;
        // The scenes must be registered before the first load, because LoadLevel looks the name up
        // in SceneManager.Scenes.
        Register();
        // The first argument, if there is one, names the starting scene; otherwise the game opens
        // on UiStage.
        Application.LoadLevel(args.Length > 0 ? args[0] : "UiStage");
        // One frame before any input lets the new scene's Start methods run and prints the first
        // screen.
        Run("wait 0");
        // The loop also ends when standard input runs out, since ReadLine then gives null.
        string line;
        while (!quit && (line = Console.ReadLine()) != null) Run(line);
    }

    /// <summary>`object Message`, `type object text` or `wait seconds`; then one frame, and the screen.</summary>
    public static void Run(string line)
    {
        // Splitting into at most three parts keeps everything after the second space as one word,
        // so typed text may contain spaces; "type X" with nothing after it types an empty string.
        var words = line.Split(' ', 3);
        // A failing command, such as an unknown object name, a non-numeric wait or a missing word,
        // is printed as its exception type and message, and the screen is still printed after it.
        try
        {
            if (words[0] == "wait") for (int i = 0; i < float.Parse(words[1]) / Step; i++) PlayerLoop.Frame(Step);
            else if (words[0] == "type") Find(words[1]).GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
            else Find(words[0]).SendMessage(words[1]);
            // This frame runs Start, Update, trigger overlaps and due destructions, so a command's
            // effects show on the same screen.
            PlayerLoop.Frame(Step);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.GetType().Name + ": " + e.Message);
        }
        Console.WriteLine($"[{SceneManager.Scenes[Application.loadedLevel].name}] time scale {Time.timeScale}");
        foreach (var text in Object.FindObjectsOfType<Text>()) Console.WriteLine($"  {text.name}: {text.text}");
        var fields = Object.FindObjectsOfType<InputField>().Select(f => f.name + "=" + f.text);
        if (fields.Any()) Console.WriteLine("  fields: " + string.Join(" ", fields));
        // A bubble whose BblType is zero or less is listed as popped instead of by its type.
        var bubbles = Object.FindObjectsOfType<BubbleCtrl>().Select(b => b.name + " " + (b.BblType > 0 ? b.BblType.ToString() : "popped"));
        if (bubbles.Any()) Console.WriteLine("  bubbles: " + string.Join(", ", bubbles));
        var projectiles = Object.FindObjectsOfType<Projectile>().Length;
        if (projectiles > 0) Console.WriteLine($"  projectiles flying: {projectiles}");
        foreach (var tile in Object.FindObjectsOfType<BackGroundTile>()) Console.WriteLine($"  background offset: {tile.offset.x:0.00}, {tile.offset.y:0.00}");
        // Panels are recognised only by a name ending in Panel or Pnl, and FindObjectsOfType sees
        // only objects active in the hierarchy, so a panel is listed only while it is shown.
        foreach (var panel in Object.FindObjectsOfType<Transform>().Where(t => t.name.EndsWith("Panel") || t.name.EndsWith("Pnl")))
            Console.WriteLine($"  open: {panel.name}");
        // Each sound is printed once: isPlaying is cleared after printing, so a sound started by
        // one command does not appear on later screens.
        foreach (var sound in Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying))
        {
            Console.WriteLine($"  sound: {sound.clip.name}");
            sound.isPlaying = false;
        }
    }

    /// <summary>
    /// GameObject.Find finds only active objects, so a hidden or unknown name raises
    /// ArgumentException, which Run prints.
    /// </summary>
    static GameObject Find(string name) => GameObject.Find(name) ?? throw new ArgumentException("no object " + name);

    /// <summary>The build's scenes, and the prefabs they use (assets, outside the scene).</summary>
    public static void Register()
    {
        // The prefabs come from the Resources cache and keep their components, so a second call
        // returns here instead of adding components and scenes again; the tests call this before
        // every test.
        if (SceneManager.Scenes.Count > 0) return;
        var projectile = Resources.Load<GameObject>("Projectile");
        projectile.AddComponent<Projectile>();
        projectile.AddComponent<CircleCollider2D>();
        projectile.layer = LayerMask.NameToLayer("GreenBubble");
        // Ignoring collisions within the projectile layer keeps two projectiles from setting off
        // triggers on each other.
        Physics2D.IgnoreLayerCollision(projectile.layer, projectile.layer);
        var particles = Resources.Load<GameObject>("Explosion");
        particles.AddComponent<ParticleSystem>();
        var bubble = Resources.Load<GameObject>("Bubble");
        var bubbleCtrl = bubble.AddComponent<BubbleCtrl>();
        // The three models are loaded by name and stored in ModelCache in this order.
        bubbleCtrl.ModelCache = new[] { "PurpleModel", "RedModel", "BlackModel" }.Select(Resources.Load<GameObject>).ToArray();
        bubbleCtrl.BubbleCache = new[] { projectile };
        bubbleCtrl.ParticleMan = particles;
        bubble.AddComponent<SpriteRenderer>();
        bubble.AddComponent<CircleCollider2D>();
        // The clip's name is what the screen prints, as "sound: Explosion", when a bubble plays
        // it.
        bubble.AddComponent<AudioSource>().clip = new AudioClip { name = "Explosion" };
        var cell = Resources.Load<GameObject>("Cell");
        cell.tag = "BubblePlaces";
        cell.AddComponent<RectTransform>();
        // The cell prefab's own InputField is the one the level editor receives.
        var cellField = cell.AddComponent<InputField>();

        // A scene's index is its position in this list, so UiStage is 0, BubbletestGround 1 and
        // LevelEditor 2; its build action runs on every load of that scene.
        SceneManager.Scenes.Add(("UiStage", () =>
        {
            MainCamera();
            var background = new GameObject("BackGround");
            background.AddComponent<Renderer>().material = new Material();
            background.AddComponent<BackGroundTile>().speed = new Vector2(0.1f, 0.05f);
            new GameObject("LevelReader").AddComponent<XMlReader>().XmlFileName = "Level";
            new GameObject("UiManager").AddComponent<UiManager>();
        }));
        SceneManager.Scenes.Add(("BubbletestGround", () =>
        {
            MainCamera();
            // The GameController tag is how the tests find the GameManager.
            var controller = new GameObject("GameController") { tag = "GameController" };
            controller.AddComponent<AudioSource>();
            var game = controller.AddComponent<GameManager>();
            game.LevelDesc = Ui<Text>("LevelDesc");
            game.Moves = Ui<Text>("Moves");
            game.BubblePrefab = bubble;
            game.Fail = new AudioClip { name = "Fail" };
            game.Succes = new AudioClip { name = "Succes" };
            // Panel creates these inactive, so they stay hidden and off the screen until the game
            // shows them.
            game.SuccesPanel = Panel("SuccesPanel");
            game.FailPanel = Panel("FailPanel");
            game.TutPanel = Panel("TutPanel");
            // TutManager sits on the tutorial panel itself, and its image and text are made
            // children of it, so they are inactive while the panel is.
            var tutorial = game.TutPanel.AddComponent<TutManager>();
            tutorial.TutImage = Ui<Image>("TutImage", game.TutPanel);
            tutorial.TutText = Ui<Text>("TutText", game.TutPanel);
            new GameObject("UiManager").AddComponent<UiManager>().PausePnl = Panel("PausePnl");
        }));
        SceneManager.Scenes.Add(("LevelEditor", () =>
        {
            var editor = new GameObject("LevelEditor").AddComponent<LevelEditor>();
            editor.InputField = cellField;
            editor.X = Ui<InputField>("X");
            editor.Y = Ui<InputField>("Y");
            editor.LvlId = Ui<InputField>("LvlId");
            editor.LvlTut = Ui<InputField>("LvlTut");
            editor.LvlMove = Ui<InputField>("LvlMove");
        }));
    }

    /// <summary>
    /// The MainCamera tag is what Camera.main searches for.
    /// </summary>
    static void MainCamera() => new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

    static GameObject Panel(string name)
    {
        var panel = new GameObject(name);
        panel.SetActive(false);
        return panel;
    }

    /// <summary>
    /// Each UI element is a new top-level object, or a child of parent when one is given, with a
    /// RectTransform added ahead of the requested component.
    /// </summary>
    static T Ui<T>(string name, GameObject parent = null) where T : Component, new()
    {
        var ui = new GameObject(name);
        ui.AddComponent<RectTransform>();
        ui.transform.SetParent(parent?.transform);
        return ui.AddComponent<T>();
    }
}
