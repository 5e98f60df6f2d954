// The start: does Unity's part for the game's scripts. It registers the four scenes, built from the project's own
// scripts with their fields wired (blank placeholders stand in for the art), loads TitleScene and runs 1/60 s frames
// driven by commands read one a line from standard input: "KEY [N]", "wait N" and "show".
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

/// <summary>
/// Holds the state shared by the whole run: output is the writer every message goes to, and
/// SceneName names the last scene built. Main calls RegisterScenes before Run so the first load
/// finds its builder.
/// </summary>
public static class Program
{
    /// <summary>
    /// One frame is about 0.0167 s, and every command advances the game only in steps of this size,
    /// so "wait 60" is one second of game time.
    /// </summary>
    public const float FrameTime = 1f / 60f;

    /// <summary>
    /// Starts as the console until Run swaps in its writer. The wrappers from Register read it at
    /// load time, so "Scene:" lines go to whichever writer Run was given.
    /// </summary>
    static TextWriter output = Console.Out;

    public static string SceneName { get; private set; }

    public static void Main()
    {
        RegisterScenes();
        Run(Console.In, Console.Out);
    }

    // Loads the title (or the scene given), then runs the commands until the input ends or the game quits
    public static void Run(TextReader input, TextWriter writer, string firstScene = "TitleScene")
    {
        output = writer;
        SceneManager.LoadScene(firstScene);
        // One frame right after loading sends Start to the woken scripts and runs their first
        // Update and LateUpdate, so the first command already sees a started scene.
        Frames(1);
        string line;
        // The quit flag is checked before reading, so no line is consumed once a script has quit.
        // The loop also ends when ReadLine returns null at the end of input.
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            Execute(line);
        }
    }

    public static void Execute(string line)
    {
        // Runs of spaces collapse: "  wait   3 " gives ["wait", "3"], and a blank line gives no
        // words and does nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        // The optional number defaults to 1 when it is missing or not an integer: "wait 5" gives 5
        // and "wait x" gives 1. A zero or negative count runs no frames.
        int count = words.Length > 1 && int.TryParse(words[1], out int number) ? number : 1;
        switch (words[0])
        {
            case "show":
                Show();
                break;
            case "wait":
                Frames(count);
                break;
            default:
                // Command words are case-sensitive but the key lookup is not, so "UPARROW" holds
                // upArrow while "Show" is reported as unknown.
                if (Keyboard.current[words[0]] == null)
                {
                    output.WriteLine($"Unknown command or key: {words[0]}");
                    return;
                }
                // Hold the key for N frames, then release it for a frame
                Engine.SetKey(words[0], true);
                // The key's new state is picked up at the start of the next Step. So "w 3" keeps w
                // down for three frames, with its press seen only in the first, while "w 0" sets
                // and clears the key before any frame and no press is seen.
                Frames(count);
                Engine.SetKey(words[0], false);
                // The release frame lets scripts see the key up, so two commands for the same key
                // count as two presses rather than one long hold.
                Frames(1);
                break;
        }
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count && !Engine.QuitRequested; i++)
        {
            Engine.Step(FrameTime);
        }
    }

    // The screen as text: the scene, the shown texts of the enabled UI documents, floating score texts, player and ghosts
    static void Show()
    {
        output.WriteLine($"== {SceneName}");
        // Only documents on active objects are shown, in the order their objects were created.
        foreach (UIDocument document in Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<UIDocument>()))
        {
            ShowElement(document.rootVisualElement, document.rootVisualElement?.focusController.focusedElement);
        }
        foreach (GameObject gameObject in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            if (gameObject.GetComponent<TextMeshPro>() is TextMeshPro score)
            {
                output.WriteLine($"Score text {score.text} at {gameObject.transform.position}");
            }
            if (gameObject.GetComponent<PlayerScript>() != null)
            {
                output.WriteLine($"Player at {gameObject.transform.position}");
            }
            if (gameObject.GetComponent<GhostScript>() != null)
            {
                // Ghosts are told apart by material name: placeholders start with a material named
                // after their object, and a Material supplied by Fill carries its field's name.
                output.WriteLine($"Ghost {gameObject.GetComponent<Renderer>().material.name} at {gameObject.transform.position}");
            }
        }
    }

    static void ShowElement(VisualElement element, VisualElement focused)
    {
        // Returning here hides the whole subtree, so the children of an invisible, undisplayed or
        // fully transparent element are never printed, even when they are visible themselves.
        if (element == null || !element.visible || element.style.display.value == DisplayStyle.None || element.style.opacity.value <= 0)
        {
            return;
        }
        if (element is TextElement textElement && !string.IsNullOrEmpty(textElement.text))
        {
            // The focused element gets "> " even when it is a button. Other buttons get two spaces
            // so they line up with it, and plain text gets no indent.
            string marker = element == focused ? "> " : element is Button ? "  " : "";
            string label = element.name != null ? element.name + ": " : "";
            // Newlines become " / " so each element stays on one output line; for example,
            // "Score\n100" prints as "Score / 100".
            output.WriteLine(marker + label + textElement.text.Replace("\n", " / "));
        }
        foreach (VisualElement child in element.Children())
        {
            ShowElement(child, focused);
        }
    }

    public static void RegisterScenes()
    {
        Register("TitleScene", BuildTitleScene);
        Register("LevelSelectScene", BuildLevelSelectScene);
        Register("IntermissionScene", BuildIntermissionScene);
        Register("PacZaniaScene", BuildGameScene);
    }

    static void Register(string name, Action build)
    {
        // The wrapper runs inside Engine.Load while the scene is being built, so the name is set
        // and announced before any object exists and before any Awake.
        Engine.Scenes[name] = () =>
        {
            SceneName = name;
            output.WriteLine($"Scene: {name}");
            build();
        };
    }

    static void BuildTitleScene()
    {
        MainCamera();
        Placeholder("Logo").AddComponent<LogoScript>();
        GameObject ghostLeft = Placeholder("GhostLeft");
        GameObject ghostRight = Placeholder("GhostRight");
        var menuObject = new GameObject("Menu");
        Document(menuObject, "TitleMenu");
        MainMenuScript menu = menuObject.AddComponent<MainMenuScript>();
        menuObject.AddComponent<AudioSource>();
        menuObject.AddComponent<AudioSource>();
        // These fields are set before Fill, which touches only public fields that are still null,
        // so the wiring here is kept and Fill supplies the rest.
        menu.IsInGameMenu = false;
        menu.inputActionAsset = InputSystem.actions;
        menu.GhostLeft = ghostLeft;
        menu.GhostRight = ghostRight;
        Fill(menu);
    }

    static void BuildLevelSelectScene()
    {
        MainCamera();
        var gameObject = new GameObject("LevelSelect");
        LevelSelectScript levelSelect = gameObject.AddComponent<LevelSelectScript>();
        levelSelect.doc = Document(gameObject, "LevelSelect");
        gameObject.AddComponent<AudioSource>();
        gameObject.AddComponent<AudioSource>();
        levelSelect.inputActionAsset = InputSystem.actions;
        Fill(levelSelect);
    }

    static void BuildIntermissionScene()
    {
        MainCamera();
        Light mainLight = Placeholder("MainLight").AddComponent<Light>();
        var gameObject = new GameObject("Intermission");
        IntermissionScript intermission = gameObject.AddComponent<IntermissionScript>();
        intermission.IntermissionUI = Document(gameObject, "Intermission");
        gameObject.AddComponent<AudioSource>();
        gameObject.AddComponent<AudioSource>();
        intermission.MainLight = mainLight;
        intermission.PlayerObject = Player();
        Fill(intermission);
    }

    static void BuildGameScene()
    {
        MainCamera().gameObject.AddComponent<CameraScript>();
        Light mainLight = Placeholder("MainLight").AddComponent<Light>();
        GameObject backBoard = Placeholder("BackBoardObject");
        backBoard.transform.localScale = new Vector3(40f, 1f, 40f);
        backBoard.transform.position = new Vector3(0f, -0.5f, 0f);

        var gameObject = new GameObject("Game");
        GameScript game = gameObject.AddComponent<GameScript>();
        gameObject.AddComponent<AudioSource>();
        gameObject.AddComponent<AudioSource>();
        game.MainLight = mainLight;
        game.BackBoardObject = backBoard;
        game.PlayerObject = Player();
        // Each template is filled before GameScript so its own fields get placeholders. The
        // templates stay in the scene as ordinary objects, so Engine.Load wakes and updates their
        // scripts like any other.
        game.GhostObject = Fill(Create<GhostScript>("GhostObject")).gameObject;
        game.GhostObjectSmall = Fill(Create<GhostScript>("GhostObjectSmall")).gameObject;
        game.PickUpDot = Create<PickupScript>("PickUpDot").gameObject;
        game.PickUpPowerPill = Create<PickupScript>("PickUpPowerPill").gameObject;
        game.PickUpPowerPill.tag = "PowerPill";
        game.FruitBonus = Fill(Create<FruitBonusScript>("FruitBonus")).gameObject;
        game.LegoBlockObject = Fill(Create<LegoBlockScript>("LegoBlockObject")).gameObject;
        IceblockScript iceBlock = Create<IceblockScript>("IceFortressBlockObject");
        game.IceFortressBlockObject = iceBlock.gameObject;
        game.IceFortressBlockObjectSub1 = Placeholder("IceFortressBlockObjectSub1");
        game.IceFortressBlockObjectSub2 = Placeholder("IceFortressBlockObjectSub2");
        game.IceFortressBlockObjectSub3 = Placeholder("IceFortressBlockObjectSub3");
        // Slot 0 is the block itself, so when Engine.Clone copies the block that slot is remapped
        // to the copy. The three Sub objects lie outside its hierarchy and keep pointing at these
        // originals.
        iceBlock.AlternateBlocks = new[] { iceBlock.gameObject, game.IceFortressBlockObjectSub1, game.IceFortressBlockObjectSub2, game.IceFortressBlockObjectSub3 };
        game.IceFortressMist1 = Create<IceMistScript>("IceFortressMist1").gameObject;
        game.IceFortressMist2 = Create<IceMistScript>("IceFortressMist2").gameObject;
        LanternScript lantern = Create<LanternScript>("LibraryLantern");
        // The Light sits on the lantern's own object, so a clone of the lantern gets its own Light
        // remapped into the Light field.
        lantern.Light = lantern.gameObject.AddComponent<Light>();
        game.LibraryLantern = lantern.gameObject;
        game.SpaceBaseSatelliteDish = Create<SatelliteDishScript>("SpaceBaseSatelliteDish").gameObject;
        game.ScoreTextObject = Placeholder("ScoreTextObject");
        // With a TextMeshPro on it, the score template itself shows up among Show's "Score text"
        // lines while it is active.
        game.ScoreTextObject.AddComponent<TextMeshPro>();
        game.ScoreTextObject.AddComponent<ScoreTextScript>();
        game.PacManParkWall = Placeholder("PacManParkWall", "Left", "Right", "Bottom", "Top");
        game.SpaceBasePlatform = Placeholder("SpaceBasePlatform", "EdgeLeft", "EdgeRight", "EdgeBottom", "EdgeTop",
            "CornerBottomLeft", "CornerBottomRight", "CornerTopLeft", "CornerTopRight");

        game.InGameUI = Document(new GameObject("InGameUI"), "InGameUI");
        game.CreditsUI = Document(new GameObject("CreditsUI"), "Credits");
        game.CreditsUI.gameObject.AddComponent<CreditsScript>();
        game.InGameMenu = Document(new GameObject("InGameMenu"), "TitleMenu");
        MainMenuScript pauseMenu = game.InGameMenu.gameObject.AddComponent<MainMenuScript>();
        pauseMenu.IsInGameMenu = true;
        pauseMenu.InGameGameScript = game;
        pauseMenu.inputActionAsset = InputSystem.actions;
        Fill(pauseMenu);
        // GameScript is filled last, so only the fields left null above get placeholders.
        Fill(game);
    }

    static Camera MainCamera()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        return camera.AddComponent<Camera>();
    }

    static GameObject Player()
    {
        GameObject player = Placeholder("PlayerObject", "Outer", "Inner");
        PlayerScript playerScript = player.AddComponent<PlayerScript>();
        playerScript.Outer = player.transform.Find("Outer");
        playerScript.Inner = player.transform.Find("Inner");
        return player;
    }

    static UIDocument Document(GameObject gameObject, string view)
    {
        UIDocument document = gameObject.AddComponent<UIDocument>();
        document.visualTreeAsset = Resources.Load<VisualTreeAsset>("UI/" + view);
        return document;
    }

    static T Create<T>(string name) where T : MonoBehaviour, new() => Placeholder(name).AddComponent<T>();

    // Blank placeholder art: an object with a renderer, and children of the given names
    static GameObject Placeholder(string name, params string[] children)
    {
        var gameObject = new GameObject(name);
        // Every placeholder, children included, gets a renderer whose material carries its own
        // name, which Show prints for ghosts.
        gameObject.AddComponent<Renderer>().material = new Material { name = name };
        foreach (string child in children)
        {
            Placeholder(child).transform.SetParent(gameObject.transform);
        }
        return gameObject;
    }

    // Fills every still-empty public GameObject, Material, AudioClip and Light field with a placeholder named after it
    static T Fill<T>(T script) where T : Component
    {
        // Only public instance fields that are null are touched. Value-type fields and fields of
        // other types stay as they are, and each placeholder made here is a new scene object of
        // its own.
        foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.GetValue(script) == null))
        {
            if (field.FieldType == typeof(GameObject))
            {
                field.SetValue(script, Placeholder(field.Name));
            }
            else if (field.FieldType == typeof(Material))
            {
                field.SetValue(script, new Material { name = field.Name });
            }
            else if (field.FieldType == typeof(AudioClip))
            {
                field.SetValue(script, new AudioClip { name = field.Name });
            }
            else if (field.FieldType == typeof(Light))
            {
                field.SetValue(script, Placeholder(field.Name).AddComponent<Light>());
            }
        }
        return script;
    }
}
