// Stand-in for Unity: time, screen, application, saved preferences, JSON, resources, audio (state only), lights,
// cameras, renderers and TextMeshPro, as the game's scripts call them. Nothing is drawn and no sound is played.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed size here; Unity reports the real screen or window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
    }

    public static class Application
    {
        static string _persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", "PacZania");

        public static string version => "1.0";

        /// <summary>
        /// Unity's persistentDataPath is read-only; this stub allows setting it, and each read
        /// creates the folder.
        /// </summary>
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(_persistentDataPath).FullName;
            set => _persistentDataPath = value;
        }

        public static void Quit() => Engine.QuitRequested = true;
    }

    // Kept in a file in the persistent data folder, written by Save
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> unsaved = new Dictionary<string, string>();

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Read()
        {
            var values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> value in unsaved)
            {
                values[value.Key] = value.Value;
            }
            return values;
        }

        public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out string value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number) ? number : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Read().TryGetValue(key, out string value) ? value : defaultValue;
        public static void SetInt(string key, int value) => unsaved[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetString(string key, string value) => unsaved[key] = value;

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Read()));
            unsaved.Clear();
        }
    }

    // Public fields, as Unity serializes them
    public static class JsonUtility
    {
        static JsonSerializerOptions Options(bool prettyPrint) => new JsonSerializerOptions { IncludeFields = true, WriteIndented = prettyPrint };

        /// <summary>
        /// System.Text.Json writes public properties as well as fields, whereas Unity's JsonUtility
        /// keeps to serializable fields.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint = false) => JsonSerializer.Serialize(obj, obj.GetType(), Options(prettyPrint));
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options(false));
    }

    // Loads from Assets/Resources/ beside the program
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string basePath = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path);
            Object asset = null;
            // Only audio clips, UXML trees and input action files are found and any other type
            // gives null, where Unity loads any asset type; the clip holds no sound data.
            if (typeof(T).IsAssignableFrom(typeof(AudioClip)))
            {
                if (new[] { ".wav", ".ogg", ".mp3" }.Any(extension => File.Exists(basePath + extension)))
                {
                    asset = new AudioClip();
                }
            }
            else if (typeof(T) == typeof(VisualTreeAsset) && File.Exists(basePath + ".uxml"))
            {
                asset = new VisualTreeAsset(basePath + ".uxml");
            }
            else if (typeof(T) == typeof(InputActionAsset) && File.Exists(basePath + ".inputactions"))
            {
                asset = InputActionAsset.FromJson(File.ReadAllText(basePath + ".inputactions"));
            }
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
            }
            return asset as T;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public class AudioClip : Object
    {
    }

    // Keeps the state a script can read back; plays nothing
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        /// <summary>
        /// Stays true after Play until Stop or Pause, even for a clip that does not loop; in Unity
        /// it turns false when the clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            Played(clip);
        }

        /// <summary>
        /// The delay is ignored and the clip starts at once, unlike Unity.
        /// </summary>
        public void PlayDelayed(float delay) => Play();
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Played(clip);
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;

        static void Played(AudioClip clip)
        {
            if (clip != null)
            {
                Engine.SoundsPlayed.Add(clip.name);
            }
        }
    }

    public enum LightType
    {
        Spot,
        Directional,
        Point
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Directional;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; }
    }

    public class Camera : Behaviour
    {
        // The active camera tagged MainCamera
        public static Camera main => Engine.Objects.Where(o => o.activeInHierarchy && o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
    }

    public static class RenderSettings
    {
        public static Rendering.AmbientMode ambientMode { get; set; }
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f);
        public static Material skybox { get; set; } = new Material();
        public static float reflectionIntensity { get; set; } = 1f;
    }

    public class Material : Object
    {
        public Vector2 mainTextureScale { get; set; } = new Vector2(1, 1);
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    // A unit cube placeholder mesh: its bounds are the object's world scale
    public class Renderer : Component
    {
        public Material material { get; set; } = new Material();
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

        public Bounds bounds
        {
            // Rotation is ignored, so a turned object keeps the same size, whereas Unity's
            // axis-aligned bounds grow with rotation.
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Bounds { size = new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)) };
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode
    {
        Skybox,
        Trilight,
        Flat,
        Custom
    }

    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Carried out at the end of the frame (at once outside a frame)
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Component
    {
        public string text { get; set; } = "";
        public UnityEngine.Color color { get; set; } = UnityEngine.Color.white;
    }
}
