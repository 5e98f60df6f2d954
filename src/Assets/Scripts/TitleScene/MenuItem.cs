namespace Assets.Scripts.TitleScene;

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

/// <summary>
/// Represents an item in the title screen menus.
/// </summary>
internal class MenuItem
{
    /// <summary>
    /// The menu actions.
    /// </summary>
    internal enum MenuItemActions
    {
        /// <summary>
        /// The action is not specified.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Start game from main menu.
        /// </summary>
        StartGame,

        /// <summary>
        /// Navigate to the settings menu from the main menu.
        /// </summary>
        NavigateToSettings,

        /// <summary>
        /// Display high scores.
        /// </summary>
        ViewHighScores,

        /// <summary>
        /// Display credits from main menu.
        /// </summary>
        Credits,

        /// <summary>
        /// Go to my Buy me a Coffee page.
        /// </summary>
        BuyMeACoffee,

        /// <summary>
        /// Quit the game completely.
        /// </summary>
        QuitGame,

        /// <summary>
        /// Continue the paused from current game.
        /// </summary>
        InGameContinue,

        /// <summary>
        /// Exit the current game and go back to the main menu.
        /// </summary>
        InGameExit,

        /// <summary>
        /// Navigate to the display settings menu.
        /// </summary>
        SettingsNavigateToDisplay,

        /// <summary>
        /// Navigate to the audio settings menu.
        /// </summary>
        SettingsNavigateToAudio,

        /// <summary>
        /// Navigate to the edit controls menu.
        /// </summary>
        SettingsEditControls,

        /// <summary>
        /// Navigate back to the main menu from the settings menu.
        /// </summary>
        SettingsNavigateToMainMenu,

        /// <summary>
        /// Toggle the display mode.
        /// </summary>
        SettingsDisplayWindowMode,

        /// <summary>
        /// Toggle the display camera type.
        /// </summary>
        SettingsDisplayCameraType,

        /// <summary>
        /// Toggle the display camera zoom.
        /// </summary>
        SettingsDisplayCameraZoom,

        /// <summary>
        /// Navigate back to the settings menu from the display menu.
        /// </summary>
        SettingsDisplayReturnToSettings,

        /// <summary>
        /// Changes the music volume.
        /// </summary>
        SettingsAudioMusicVolume,

        /// <summary>
        /// Changes the sound effects volume.
        /// </summary>
        SettingsAudioSoundEffectsVolume,

        /// <summary>
        /// Navigate back to the settings menu from the audio menu.
        /// </summary>
        SettingsAudioReturnToSettings,

        /// <summary>
        /// Changes the control scheme for the player.
        /// </summary>
        EditControlsControllerSelect,

        /// <summary>
        /// Changes the up control.
        /// </summary>
        EditControlsUp,

        /// <summary>
        /// Changes the down control.
        /// </summary>
        EditControlsDown,

        /// <summary>
        /// Changes the left control.
        /// </summary>
        EditControlsLeft,

        /// <summary>
        /// Changes the right control.
        /// </summary>
        EditControlsRight,

        /// <summary>
        /// Changes the jump control.
        /// </summary>
        EditControlsJump,

        /// <summary>
        /// Changes the pause control.
        /// </summary>
        EditControlsPause,

        /// <summary>
        /// Changes the music and sfx reset button.
        /// </summary>
        EditControlsReset,

        /// <summary>
        /// Navigate back to the settings menu from the edit controls menu.
        /// </summary>
        EditControlsNavigateToSettings,

        /// <summary>
        /// Display the list of high scores.
        /// </summary>
        HighScoresList,

        /// <summary>
        /// Display a high score item.
        /// </summary>
        HighScoresItem,

        /// <summary>
        /// Navigate back to the main menu.
        /// </summary>
        HighScoresNavivigateToMainMenu,

        /// <summary>
        /// Where the player enters their name.
        /// </summary>
        HighScoresNameEntry,
    }

    /// <summary>
    /// Gets or sets the action.
    /// </summary>
    internal MenuItemActions Action { get; set; }

    /// <summary>
    /// Gets or sets text to display in the ui.
    /// </summary>
    internal string Text { get; set; }

    /// <summary>
    /// Gets or sets the padding to add to the left of the text when displaying in a ui.
    /// </summary>
    internal int Padding { get; set; } = 20;

    /// <summary>
    /// Gets or sets a value indicating whether the option is enabled and can be highlighted.
    /// </summary>
    internal bool Enabled { get; set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether the option is visible and can be highlighted.
    /// </summary>
    internal bool Visible { get; set; } = true;
    /// <summary>
    /// Gets or sets the options available.
    /// </summary>
    internal List<string> Options { get; set; }

    /// <summary>
    /// Gets or sets which option is currently selected.
    /// </summary>
    internal int CurrentOption { get; set; }

    /// <summary>
    /// Gets or sets the value of the field entered by the person.
    /// </summary>
    internal string Value { get; set; }

    /// <summary>
    /// Gets or sets the the input action which can bound to this element.
    /// </summary>
    internal InputAction KeyBindInputAction { get; set; }

    /// <summary>
    /// Gets or sets the colour of the item.
    /// </summary>
    internal StyleColor? Colour { get; set; }
}
