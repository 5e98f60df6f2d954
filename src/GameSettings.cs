/*
 * Holds player options and progress in static properties, reads them from PlayerPrefs with
 * LoadSettings and writes them back with SaveSettings, each under a key equal to its property
 * name. Enum settings are stored as their integer values. LoadSettings also applies the saved
 * input binding overrides to the given action asset. The two helper methods turn the volume and
 * window settings into a float and a Unity screen mode.
 */
using UnityEngine;
using UnityEngine.InputSystem;

// Importable settings
static class GameSettings
{
    // internal fields
    internal enum VolumeLevels { Loud, Medium, Quiet, Off };
    internal enum WindowModes { Full_Screen, Borderless_Window, Maximized_Window, Window };
    internal enum CameraTypes { Orthographic, Perspective };
    internal enum CameraZoomLevels { Too_Close, Normal, Far, Too_Far };
    /// <summary>
    /// Initial values act as defaults, because LoadSettings passes each current value as the
    /// fallback, so a missing key leaves it unchanged.
    /// </summary>
    internal static VolumeLevels MusicVolume { get; set; } = VolumeLevels.Loud;
    internal static VolumeLevels SoundEffectsVolume { get; set; } = VolumeLevels.Loud;
    internal static WindowModes WindowMode { get; set; } = WindowModes.Borderless_Window;
    internal static CameraTypes CameraType { get; set; } = CameraTypes.Orthographic;
    internal static CameraZoomLevels CameraZoom { get; set; } = CameraZoomLevels.Normal;
    internal static string InputBindings { get; set; } = "";
    internal static string HighScoreName { get; set; } = "";
    internal static int MaxLevelReached { get; set; } = 1;

    // internal methods
    internal static void LoadSettings(InputActionAsset inputActionAsset)
    {
        // Keys come from nameof, so renaming a property changes its PlayerPrefs key and earlier
        // saved values are no longer found. Loud is 0, so a stored 0 loads as Loud.
        MusicVolume = (VolumeLevels)PlayerPrefs.GetInt(nameof(MusicVolume), (int)MusicVolume);
        SoundEffectsVolume = (VolumeLevels)PlayerPrefs.GetInt(nameof(SoundEffectsVolume), (int)SoundEffectsVolume);
        WindowMode = (WindowModes)PlayerPrefs.GetInt(nameof(WindowMode), (int)WindowMode);
        CameraType = (CameraTypes)PlayerPrefs.GetInt(nameof(CameraType), (int)CameraType);
        CameraZoom = (CameraZoomLevels)PlayerPrefs.GetInt(nameof(CameraZoom), (int)CameraZoom);
        InputBindings = PlayerPrefs.GetString(nameof(InputBindings), InputBindings);
        // Needs a non-null asset. The JSON just read, or the current InputBindings if none was
        // stored, is applied as binding overrides.
        inputActionAsset.LoadBindingOverridesFromJson(InputBindings);
        HighScoreName = PlayerPrefs.GetString(nameof(HighScoreName));
        MaxLevelReached = PlayerPrefs.GetInt(nameof(MaxLevelReached), MaxLevelReached);
    }

    // internal methods
    internal static void SaveSettings()
    {
        PlayerPrefs.SetInt(nameof(MusicVolume), (int)MusicVolume);
        PlayerPrefs.SetInt(nameof(SoundEffectsVolume), (int)SoundEffectsVolume);
        PlayerPrefs.SetInt(nameof(WindowMode), (int)WindowMode);
        PlayerPrefs.SetInt(nameof(CameraType), (int)CameraType);
        PlayerPrefs.SetInt(nameof(CameraZoom), (int)CameraZoom);
        PlayerPrefs.SetString(nameof(InputBindings), InputBindings);
        PlayerPrefs.SetString(nameof(HighScoreName), HighScoreName);
        PlayerPrefs.SetInt(nameof(MaxLevelReached), MaxLevelReached);
        // Writes the values set above to persistent storage now instead of waiting for the
        // application to quit.
        PlayerPrefs.Save();
    }

    // internal methods
    internal static float GetVolumeFloatFromVolumeLevel(VolumeLevels volume)
    {
        switch (volume)
        {
            case VolumeLevels.Loud: return 1f;
            case VolumeLevels.Medium: return 0.5f;
            case VolumeLevels.Quiet: return 0.1f;
            // Off and any value outside the named levels give silence.
            default: return 0f;
        }
    }

    // internal methods
    internal static void SetFullScreenModeFromSetting()
    {
        FullScreenMode fullScreenMode;
        switch (WindowMode)
        {
            case WindowModes.Full_Screen: fullScreenMode = FullScreenMode.ExclusiveFullScreen; break;
            case WindowModes.Borderless_Window: fullScreenMode = FullScreenMode.FullScreenWindow; break;
            case WindowModes.Maximized_Window: fullScreenMode = FullScreenMode.MaximizedWindow; break;
            case WindowModes.Window: fullScreenMode = FullScreenMode.Windowed; break;
            default: fullScreenMode = FullScreenMode.FullScreenWindow; break;
        }
        // Assigns only when the mode differs, so calling this with an unchanged setting leaves the
        // screen alone.
        if (Screen.fullScreenMode != fullScreenMode)
        {
            Screen.fullScreenMode = fullScreenMode;
        }
    }
}
