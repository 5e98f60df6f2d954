using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assembly_CSharp;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the example's own scenes as a player does: keys down and up, frames, and the text screen.
// Each test starts from a clean game state, default settings and an empty data folder.
public abstract class GameTest
{
    /// <summary>
    /// Shared by Play and Do, which clear it first, so each call returns only the text its own
    /// commands printed.
    /// </summary>
    readonly StringWriter screen = new StringWriter();

    /// <summary>
    /// Runs once per test process, before the first test: the data folder is pointed at a temp
    /// folder and the scenes are registered only once.
    /// </summary>
    static GameTest()
    {
        // Must be set before any constructor runs, because the constructor empties this folder.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "paczania-tests");
        Program.RegisterScenes();
    }

    protected GameTest()
    {
        // Only files at the top level are deleted; subfolders stay.
        foreach (string file in Directory.GetFiles(Application.persistentDataPath))
        {
            File.Delete(file);
        }
        // Runs after the delete so each test starts with both memory and disk cleared.
        Restart();
    }

    // What a restart of the program clears: the game's state and settings in memory; the data folder stays
    protected static void Restart()
    {
        GameState.ResetGameState();
        GameSettings.MusicVolume = GameSettings.VolumeLevels.Loud;
        GameSettings.SoundEffectsVolume = GameSettings.VolumeLevels.Loud;
        GameSettings.WindowMode = GameSettings.WindowModes.Borderless_Window;
        GameSettings.CameraType = GameSettings.CameraTypes.Orthographic;
        GameSettings.CameraZoom = GameSettings.CameraZoomLevels.Normal;
        // An empty string together with RemoveAllBindingOverrides below leaves every action on its
        // default keys.
        GameSettings.InputBindings = "";
        GameSettings.HighScoreName = "";
        GameSettings.MaxLevelReached = 1;
        LevelBuilder.AllLevelData = null;
        InputSystem.actions.RemoveAllBindingOverrides();
        Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
        // Reset so a quit requested in one test does not carry into the next.
        Engine.QuitRequested = false;
    }

    // Loads the scene and runs the commands ("KEY [N]", "wait N", "show"); returns what they printed
    protected string Play(string scene, params string[] commands)
    {
        screen.GetStringBuilder().Clear();
        // Commands are joined one per line, and Program reads them in that order.
        Program.Run(new StringReader(string.Join("\n", commands)), screen, scene);
        return screen.ToString();
    }

    // Runs more commands in the current scene
    protected string Do(params string[] commands)
    {
        screen.GetStringBuilder().Clear();
        foreach (string command in commands)
        {
            // Writes go to the writer last given to Program.Run, so Do only works after a Play.
            Program.Execute(command);
        }
        return screen.ToString();
    }

    protected void WaitFor(Func<bool> condition, int maxFrames = 1200)
    {
        // The condition is checked before every frame. With the default of 1200, the test fails if
        // it is still false after 1200 frames.
        for (int frame = 0; frame < maxFrames && !condition(); frame++)
        {
            Do("wait 1");
        }
        Assert.True(condition());
    }

    /// <summary>
    /// Only active objects count, so a hidden object's components are left out.
    /// </summary>
    protected static IEnumerable<T> All<T>() where T : Component => Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>());
    protected static T Find<T>() where T : Component => All<T>().FirstOrDefault();
    /// <summary>
    /// Unlike All, this also finds inactive objects, so activeSelf can be checked. It throws if no
    /// object has the name.
    /// </summary>
    protected static GameObject Named(string name) => Engine.Objects.First(o => o.name == name);
    /// <summary>
    /// Null when the scene has no GameScript. Player and PlayerOnMap then throw.
    /// </summary>
    protected static GameScript Game => Find<GameScript>();
    protected static Transform Player => Find<PlayerScript>().transform;
    protected static List<GhostScript> Ghosts => All<GhostScript>().ToList();
    /// <summary>
    /// The game's own map position, which is set directly to move the player past walls or to a map
    /// edge.
    /// </summary>
    protected static Vector3 PlayerOnMap => Get<Vector3>(Game, "PlayerPositionVector");

    protected static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);
    protected static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);
    /// <summary>
    /// Only fields declared on the runtime type are searched. A misspelt name gives null and fails
    /// at GetValue or SetValue.
    /// </summary>
    static FieldInfo Field(object target, string name) => target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    // Keeps the ghosts where they are, so that only the ghost a test sends touches the player
    protected static void HoldGhosts()
    {
        foreach (GhostScript ghost in Ghosts)
        {
            // A delay of a million seconds is longer than any test runs, so held ghosts never
            // leave.
            ghost.StartDelay = 1e6f;
        }
    }

    protected static void SendGhostToPlayer(GhostScript ghost)
    {
        // The delay is cleared and the ghost is placed on the player's map cell, so the touch
        // happens on the next frames.
        ghost.StartDelay = 0;
        ghost.GhostPositionVector = PlayerOnMap;
    }
}
