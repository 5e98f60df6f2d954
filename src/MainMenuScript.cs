/*
 * Runs a title-screen or pause menu built from UI Toolkit buttons, driven by mouse, keyboard,
 * gamepad and named input actions. InitialiseMenuSystem loads settings, locates UI elements, audio
 * sources and input actions, builds every menu's item list with BuildMenus, then either shows the
 * main menu or, after a finished game, the high-score table or a name-entry screen. DisplayMenu
 * rebuilds the button container from a MenuItem list, and OnMenuButtonClicked maps each item's
 * action to settings changes, scene loads or further menus. Update re-sends space/gamepad/Jump
 * presses to the focused button as navigation-submit events, handles Escape, and diverts to
 * Update_HighScore while a name is being entered. Menu state, the current menu and the high-score
 * editing fields are shared between these methods through instance fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp;
using Assets.Scripts.TitleScene;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

/// <summary>
/// One component serves two setups. IsInGameMenu false means title screen with music and spinning
/// ghosts, and true means an overlay whose Continue item resumes InGameGameScript.
/// </summary>
public class MainMenuScript : MonoBehaviour
{
    public AudioClip SoundClip_MenuBeep;
    /// <summary>
    /// When true, Start skips initialisation, so InitialiseMenuSystem must be called explicitly
    /// before Update can use the UI fields.
    /// </summary>
    public bool IsInGameMenu;
    public GameObject GhostLeft;
    public GameObject GhostRight;
    public GameScript InGameGameScript;

    private UIDocument _doc;
    private VisualElement _elementMainBackground;
    private VisualElement _elementButtonContainer;
    private VisualElement _elementGameInfo;
    private Button _buttonTemplate;
    private Label _versionLabel;

    /// <summary>
    /// Last seen window size; Update compares against it to rescale fonts only when the window
    /// changes.
    /// </summary>
    private Vector2 _screenSize;

    /// <summary>
    /// Chooses whether the Edit Controls screen lists keyboard bindings or the other bindings; its
    /// int value doubles as the selector item's option index.
    /// </summary>
    private ControllerSelect _currentController;
    private enum ControllerSelect { Keyboard, Controller }

    /// <summary>
    /// Item lists per menu, filled once by BuildMenus; MenuItem objects persist, so CurrentOption
    /// and Value survive menu switches.
    /// </summary>
    private Dictionary<MenuTypes, List<MenuItem>> Menus;
    private MenuTypes CurrentMenu;
    private enum MenuTypes { Main, Settings, SettingsDisplay, SettingsAudio, EditControls, HighScores }

    public InputActionAsset inputActionAsset;

    private InputAction inputActionUp;
    private InputAction inputActionDown;
    private InputAction inputActionLeft;
    private InputAction inputActionRight;
    private InputAction inputActionJump;
    private InputAction inputActionPause;
    private InputAction inputDummyForRebinding;

    private AudioSource audioSourceMusic;
    private AudioSource audioSourceEffects;
    /// <summary>
    /// Multiplier on font size: DisplayMenu sets 0.8 for the high-score table and
    /// OnMenuButtonClicked resets it to 1.0 before every action.
    /// </summary>
    private float fontScale = 1.0f;
    /// <summary>
    /// Seconds left during which OnMenuButtonClicked drops clicks; DisplayMenu sets it to 0.2 each
    /// time a menu is shown.
    /// </summary>
    private float ignoreClicksTime;

    public void Awake()
    {
        // Applied before the first frame; Update re-applies it every frame as well.
        GameSettings.SetFullScreenModeFromSetting();
    }

    private void Start()
    {
        if (!IsInGameMenu)
        {
            InitialiseMenuSystem();
        }
    }

    internal void InitialiseMenuSystem(List<AudioSource> audioSources = null)
    {
        // Settings are loaded first because BuildMenus reads the stored window mode, camera and
        // volume values as each option's starting index.
        GameSettings.LoadSettings(inputActionAsset);

        _doc = GetComponent<UIDocument>();
        _elementMainBackground = _doc.rootVisualElement.Q<VisualElement>("LeftSection");
        _elementButtonContainer = _doc.rootVisualElement.Q<VisualElement>("Buttons");
        _elementGameInfo = _doc.rootVisualElement.Q<VisualElement>("GameInfo");
        _buttonTemplate = _doc.rootVisualElement.Q<Button>("ButtonTemplate");
        // The template is hidden and serves only as a source of CSS classes and inline styles for
        // generated buttons.
        _buttonTemplate.style.display = DisplayStyle.None;
        _versionLabel = _doc.rootVisualElement.Q<Label>("VersionLabel");
        _versionLabel.text = "v" + Application.version;

        _screenSize = new Vector2(Screen.width, Screen.height);

        if (audioSources == null)
        {
            // Without an explicit list the sources come from this GameObject in component order.
            audioSources = GetComponents<AudioSource>().ToList();
        }

        // Exactly two sources are required; the first becomes music and the last sound effects, so
        // their order matters.
        if (audioSources.Count != 2)
        {
            throw new Exception($"Couldn't find expected audio sources (expected 2, found {audioSources.Count})");
        }

        audioSourceMusic = audioSources.First();
        audioSourceEffects = audioSources.Last();

        // Only the title menu loads and starts looping music here; the in-game overlay instead
        // gets a translucent background and hides the game info panel.
        if (!IsInGameMenu)
        {
            var clip = Resources.Load<AudioClip>("Music/MainMenuMusic");
            audioSourceMusic.clip = clip;
            audioSourceMusic.loop = true;
            SetMusicVolume();
            SetSoundEffectsVolume();
        }
        else
        {
            _elementMainBackground.style.backgroundColor = new Color(0, 0, 0, 0.6f);
            _elementGameInfo.visible = false;
        }

        // Actions are looked up by name before BuildMenus, because the Edit Controls items capture
        // these references when they are created.
        inputActionUp = InputSystem.actions.FindAction("Up");
        inputActionDown = InputSystem.actions.FindAction("Down");
        inputActionLeft = InputSystem.actions.FindAction("Left");
        inputActionRight = InputSystem.actions.FindAction("Right");
        inputActionJump = InputSystem.actions.FindAction("Jump");
        inputActionPause = InputSystem.actions.FindAction("Pause");
        inputDummyForRebinding = InputSystem.actions.FindAction("DummyActionForRebinding");

        BuildMenus();

        // Scores are loaded before ranking so GetRankForScore compares against the saved table.
        HighScoreManager.Load();
        // A positive score means a game has just ended; the title menu then records progress and
        // shows either the table or name entry instead of the main menu.
        if (GameState.PlayerScore > 0 && !IsInGameMenu)
        {
            if (GameState.CurrentLevel > GameSettings.MaxLevelReached)
            {
                GameSettings.MaxLevelReached = GameState.CurrentLevel;
                GameSettings.SaveSettings();
            }

            // A rank of -1 is treated as not making the table, so the list is shown directly; any
            // other value is later compared with zero-based row numbers to highlight the new
            // entry.
            HighScoreAddedPosition = HighScoreManager.GetRankForScore(GameState.PlayerScore);
            if (HighScoreAddedPosition == -1)
            {
                AddHighScoresToMenu();
                DisplayMenu(MenuTypes.HighScores);
            }
            else
            {
                GetNameForHighScore();
            }
        }
        else
        {
            DisplayMenu(MenuTypes.Main);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // ignore clicks just after loading
        if (ignoreClicksTime > 0)
        {
            // Counts down to zero or slightly below; only its sign is checked.
            ignoreClicksTime -= Time.deltaTime;
        }

        Button buttonToTrigger = null;

        GameSettings.SetFullScreenModeFromSetting();

        Vector2 size = new Vector2(Screen.width, Screen.height);

        if (size != _screenSize)
        {
            _screenSize = size;
            // Font size depends on Screen.width, so a resize triggers a recalculation for the
            // current buttons.
            SetUIFontSizes();
        }

        if (!IsInGameMenu)
        {
            RotateGhosts();
        }

        // High Score name entry mode
        if (HighScoreEditMode)
        {
            // Name entry consumes all input this frame, so the button triggering and Escape
            // handling below are skipped.
            Update_HighScore();
            return;
        }

        // Check key / controller presses
        if ((Keyboard.current?.spaceKey.wasPressedThisFrame ?? false) ||
            (Gamepad.current?.buttonSouth.wasPressedThisFrame ?? false) ||
            inputActionJump.WasPressedThisFrame())
        {
            // Trigger actual focused button
            var focusedElement = GetComponent<UIDocument>().rootVisualElement.focusController.focusedElement;
            // Only a focused Button is triggered; other focused elements or no focus leave
            // buttonToTrigger null.
            if (focusedElement != null && focusedElement is Button)
            {
                buttonToTrigger = focusedElement as Button;
            }
        }

        if (Keyboard.current?.escapeKey.wasPressedThisFrame ?? false)
        {
            // Escape on the title main menu does nothing; on the in-game main menu it triggers the
            // first item (Continue); on any other menu it triggers the last item, which BuildMenus
            // makes Back in every submenu.
            if (CurrentMenu == MenuTypes.Main)
            {
                // In game main menu
                if (IsInGameMenu)
                {
                    buttonToTrigger = _elementButtonContainer.Children().OfType<Button>().First();
                }
            }
            else
            {
                buttonToTrigger = _elementButtonContainer.Children().OfType<Button>().Last();
            }
        }

        if (buttonToTrigger != null)
        {
            // K/B or controller activated this button - generate fake nav event
            var navigationSubmitEvent = new NavigationSubmitEvent();
            // The event is sent straight to the button so its normal clicked handler runs,
            // including the ignoreClicksTime check.
            navigationSubmitEvent.target = buttonToTrigger;
            using (navigationSubmitEvent)
            {
                buttonToTrigger.SendEvent(navigationSubmitEvent);
            }
        }
    }

    /// <summary>
    /// Working name during entry, always HighScoreNameLength characters with underscores standing
    /// for blanks.
    /// </summary>
    private string HighScoreEditName = "";
    /// <summary>
    /// Runs each frame while HighScoreEditMode is set: moves the cursor, cycles the character under
    /// it through HighScoreValidCharacters, draws a blinking cursor and commits the name once Jump
    /// passes the last position.
    /// </summary>
    private void Update_HighScore()
    {
        if (inputActionLeft.WasPressedThisFrame())
        {
            HighScoreEditPosition--;
        }

        if (inputActionRight.WasPressedThisFrame())
        {
            HighScoreEditPosition++;
        }

        // Keeps the cursor on the 7-character name, range 0 to 6; a Jump increment past the end is
        // committed below before this clamp can run again.
        HighScoreEditPosition = Math.Clamp(HighScoreEditPosition, 0, HighScoreEditName.Length - 1);

        var currentChar = HighScoreValidCharacters.IndexOf(HighScoreEditName[HighScoreEditPosition]);
        if (currentChar < 0)
        {
            // A character not in the valid set, such as a lowercase letter from a saved name, is
            // treated as index 0 ('_') so the first step moves from there.
            currentChar = 0;
        }

        bool charChanged = false;
        if (inputActionUp.IsPressed() || inputActionDown.IsPressed())
        {
            int incOrDec = inputActionUp.IsPressed() ? 1 : -1;

            // The first frame of a press changes the character at once and sets a delay of 3 × 0.2
            // = 0.6 s before auto-repeat begins.
            if (!HighScoreIsHoldingUpDown)
            {
                currentChar += incOrDec;
                charChanged = true;

                HighScoreIsHoldingUpDown = true;
                HighScoreUpDownNextRepeat = Time.time + (HighScoreBlinkRate * 3);
            }
            else if (Time.time >= HighScoreUpDownNextRepeat)
            {
                currentChar += incOrDec;
                charChanged = true;

                // While held, repeats every 0.3 × 0.2 = 0.06 s; resetting the blink timer keeps
                // the character visible while it scrolls.
                HighScoreUpDownNextRepeat = Time.time + (HighScoreBlinkRate * 0.3f);
                HighScoreBlinkCurrent = 0;
            }
        }
        else
        {
            HighScoreIsHoldingUpDown = false;
        }

        if (charChanged)
        {
            // Wraps both ends: stepping down from '_' gives '!', stepping up from '!' gives '_'.
            if (currentChar < 0)
            {
                currentChar = HighScoreValidCharacters.Length - 1;
            }
            if (currentChar >= HighScoreValidCharacters.Length)
            {
                currentChar = 0;
            }

            // Rebuilds the string with only the cursor character replaced, keeping its length at
            // 7.
            HighScoreEditName = HighScoreEditName.Substring(0, HighScoreEditPosition) + HighScoreValidCharacters[currentChar] + HighScoreEditName.Substring(HighScoreEditPosition + 1, HighScoreEditName.Length - (HighScoreEditPosition + 1));
        }

        var editTextDisplay = HighScoreEditName;
        bool cursorAndCharacterVisible = true;

        HighScoreBlinkCurrent += Time.deltaTime;
        // Blink cycle is 0.2 s; the character is shown for the first 0.1 s and hidden for the
        // rest.
        if (HighScoreBlinkCurrent > HighScoreBlinkRate)
        {
            HighScoreBlinkCurrent = 0;
        }

        if (HighScoreBlinkCurrent > (HighScoreBlinkRate / 2))
        {
            cursorAndCharacterVisible = false;
        }

        if (!cursorAndCharacterVisible)
        {
            // The hidden character becomes a non-breaking space so the displayed text keeps the
            // same width.
            editTextDisplay = editTextDisplay.Substring(0, HighScoreEditPosition) + "\u00A0" + editTextDisplay.Substring(HighScoreEditPosition + 1, editTextDisplay.Length - (HighScoreEditPosition + 1));
        }

        editTextDisplay = ">  " + editTextDisplay + "  <";

        HighScoreNameButton.text = editTextDisplay;

        if (inputActionJump.WasPressedThisFrame())
        {
            HighScoreEditPosition++;

            // Jump on the last position saves; underscores become spaces and the ends are trimmed,
            // so "AB_____" is stored as "AB" and "A_B____" as "A B".
            if (HighScoreEditPosition >= HighScoreEditName.Length)
            {
                var editName = HighScoreEditName.Replace('_', ' ').Trim();

                HighScoreManager.AddScore(editName, GameState.PlayerScore, GameState.CurrentLevel);
                HighScoreManager.Save();

                // The entered name is kept as the starting text for the next name entry.
                GameSettings.HighScoreName = editName;
                GameSettings.SaveSettings();

                AddHighScoresToMenu();
                DisplayMenu(MenuTypes.HighScores);
                HighScoreEditMode = false;
                _elementGameInfo.visible = true;
            }
        }
    }

    /// <summary>
    /// Zero-based table position of the just-added score, or -1; AddHighScoresToMenu colours the
    /// row whose index equals it.
    /// </summary>
    private int HighScoreAddedPosition = -1;

    private bool HighScoreEditMode = false;
    private int HighScoreEditPosition = 0;
    private Button HighScoreNameButton;
    /// <summary>
    /// Name length used both for entry and for padding the name column in the table.
    /// </summary>
    private const int HighScoreNameLength = 7;
    private float HighScoreBlinkRate = 0.2f;
    private float HighScoreBlinkCurrent;
    private bool HighScoreIsHoldingUpDown;
    private float HighScoreUpDownNextRepeat;
    /// <summary>
    /// Cycle order for name characters; index 0 ('_') is the blank character and is turned into a
    /// space on save.
    /// </summary>
    private string HighScoreValidCharacters = "_ABCDEFGHIJKLMNOPQRSTUVWXYZ1234567890*?!";

    /// <summary>Display a menu</summary>
    /// <param name="menuType">Type of menu to display</param>
    /// <param name="focusAction">[optional] Menu item that should have focus</param>
    private void DisplayMenu(MenuTypes menuType, MenuItem.MenuItemActions? focusAction = null)
    {
        // CurrentMenu drives Escape handling in Update, so it is set before the buttons are
        // rebuilt.
        CurrentMenu = menuType;

        _elementButtonContainer.Clear();

        var menuItems = Menus[menuType];

        // Special cases
        if (menuType == MenuTypes.EditControls)
        {
            // Refreshes each binding item's Value before buttons are created, so rebinding and
            // controller-type changes show up.
            ShowControlBindings(menuItems);
        }

        foreach (var menuItem in menuItems)
        {
            Button addedButton = DisplayMenu_CreateButton(menuItem);

            // The first enabled item is focused by default; a later item matching focusAction is
            // focused afterwards and so ends up with focus. Each menu needs at least one enabled
            // item, otherwise First throws.
            if (menuItem == menuItems.Where(mi => mi.Enabled).First())
            {
                // Default focus button to first menu item
                addedButton.Focus();
            }
            else if (menuItem.Action == focusAction)
            {
                // But if we were passed a preferred button, register that
                addedButton.Focus();
            }
        }

        ignoreClicksTime = 0.2f;

        // Bit of a special case for the high score list because we have to show an extra line
        if (menuType == MenuTypes.HighScores)
        {
            fontScale = 0.8f;
        }

        // Newly created buttons have no font size yet, so sizing runs after every rebuild.
        SetUIFontSizes();
    }

    /// <summary>
    /// Creates a button styled like the hidden template and returns it even when the item is
    /// invisible and left out of the container.
    /// </summary>
    private Button DisplayMenu_CreateButton(MenuItem menuItem)
    {
        var newButton = new Button();
        foreach (var name in _buttonTemplate.GetClasses())
        {
            newButton.AddToClassList(name);
        }

        string buttonText = menuItem.Text;

        if (menuItem.Options?.Count > 0)
        {
            // Wraps a stored option into range before indexing, e.g. 5 with 3 options becomes 2.
            menuItem.CurrentOption = menuItem.CurrentOption % menuItem.Options.Count;
            // Enum names with underscores are shown with spaces instead.
            buttonText += ": " + menuItem.Options[menuItem.CurrentOption].Replace('_', ' ');
        }

        if (!string.IsNullOrEmpty(menuItem.Value))
        {
            buttonText += ": " + menuItem.Value;
        }

        newButton.text = buttonText;
        newButton.style.unityFontStyleAndWeight = _buttonTemplate.style.unityFontStyleAndWeight;
        newButton.style.color = menuItem.Colour ?? _buttonTemplate.style.color;
        newButton.style.marginLeft = _buttonTemplate.style.marginLeft;
        newButton.style.marginRight = _buttonTemplate.style.marginRight;
        newButton.style.marginTop = _buttonTemplate.style.marginTop;
        newButton.style.marginBottom = _buttonTemplate.style.marginBottom;
        newButton.style.paddingLeft = _buttonTemplate.style.paddingLeft;
        newButton.style.paddingRight = _buttonTemplate.style.paddingRight;
        newButton.style.paddingTop = 0;
        // Top padding is zeroed and bottom padding comes from the item, which is how the
        // high-score rows and binding rows get their spacing.
        newButton.style.paddingBottom = menuItem.Padding;

        // Only enabled items get click and focus handlers; disabled ones serve as labels.
        if (menuItem.Enabled)
        {
            newButton.clicked += () => OnMenuButtonClicked(menuItem, newButton);
            newButton.RegisterCallback<FocusInEvent, Button>(OnListElementFocus, newButton);
        }
        else
        {
            newButton.SetEnabled(false);
        }

        if (menuItem.Visible)
        {
            _elementButtonContainer.Add(newButton);
        }

        return newButton;
    }

    private void OnMenuButtonClicked(MenuItem menuItem, Button button)
    {
        // Drops clicks within 0.2 s of a menu being displayed.
        if (ignoreClicksTime > 0)
        {
            // Ignoring single clicks straight after a menu loads
            return;
        }

        // Option items advance one step and wrap, e.g. option 2 of 3 becomes 0; the text is
        // updated in place without rebuilding the menu.
        if (menuItem.Options?.Count > 0)
        {
            menuItem.CurrentOption += 1;
            menuItem.CurrentOption %= menuItem.Options.Count;
            button.text = menuItem.Text + ": " + menuItem.Options[menuItem.CurrentOption].Replace('_', ' ');
        }

        bool playSound = true;
        fontScale = 1.0f;

        switch (menuItem.Action)
        {
            case MenuItem.MenuItemActions.StartGame:
                GameState.ResetGameState();
                
                // The level select scene is used only once a level above 1 has been reached.
                if (GameSettings.MaxLevelReached > 1)
                {
                    SceneManager.LoadScene("LevelSelectScene");
                }
                else
                {
                    SceneManager.LoadScene("IntermissionScene");
                }

                break;
            case MenuItem.MenuItemActions.NavigateToSettings:
                DisplayMenu(MenuTypes.Settings);
                // Navigation actions skip the click beep; the rebuilt menu focuses a button and
                // OnListElementFocus beeps then.
                playSound = false;
                break;
            case MenuItem.MenuItemActions.ViewHighScores:
                AddHighScoresToMenu();
                DisplayMenu(MenuTypes.HighScores);
                break;
            case MenuItem.MenuItemActions.Credits:
                GameState.ResetGameState();
                GameState.CreditsMode = true;
                SceneManager.LoadScene("PacZaniaScene");
                break;
            case MenuItem.MenuItemActions.BuyMeACoffee:
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.buymeacoffee.com/examplecreator") { UseShellExecute = true });
                break;
            case MenuItem.MenuItemActions.QuitGame:
                Application.Quit();
                break;
            case MenuItem.MenuItemActions.InGameContinue:
                InGameGameScript.ResumeGame();
                break;
            case MenuItem.MenuItemActions.InGameExit:
                GameState.ResetGameState();
                SceneManager.LoadScene("TitleScene");
                break;
            case MenuItem.MenuItemActions.SettingsNavigateToDisplay:
                DisplayMenu(MenuTypes.SettingsDisplay);
                playSound = false;
                break;
            case MenuItem.MenuItemActions.SettingsNavigateToAudio:
                DisplayMenu(MenuTypes.SettingsAudio);
                playSound = false;
                break;
            case MenuItem.MenuItemActions.SettingsEditControls:
                DisplayMenu(MenuTypes.EditControls);
                playSound = false;
                break;
            case MenuItem.MenuItemActions.SettingsNavigateToMainMenu:
                // Back actions pass the action of the item that opened the submenu so focus
                // returns to it.
                DisplayMenu(MenuTypes.Main, MenuItem.MenuItemActions.NavigateToSettings);
                playSound = false;
                break;
            case MenuItem.MenuItemActions.SettingsDisplayWindowMode:
                // The option index is cast straight to the enum, so this relies on the enum values
                // matching the positions of its names in Enum.GetNames.
                GameSettings.WindowMode = (GameSettings.WindowModes)menuItem.CurrentOption;
                GameSettings.SaveSettings();
                GameSettings.SetFullScreenModeFromSetting();
                break;
            case MenuItem.MenuItemActions.SettingsDisplayCameraType:
                GameSettings.CameraType = (GameSettings.CameraTypes)menuItem.CurrentOption;
                GameSettings.SaveSettings();
                // Camera changes are pushed to the running game only when this is the in-game
                // overlay.
                if (IsInGameMenu)
                {
                    InGameGameScript.ApplyGameSettings();
                }

                break;
            case MenuItem.MenuItemActions.SettingsDisplayCameraZoom:
                GameSettings.CameraZoom = (GameSettings.CameraZoomLevels)menuItem.CurrentOption;
                GameSettings.SaveSettings();
                if (IsInGameMenu)
                {
                    InGameGameScript.ApplyGameSettings();
                }

                break;
            case MenuItem.MenuItemActions.SettingsDisplayReturnToSettings:
                DisplayMenu(MenuTypes.Settings, MenuItem.MenuItemActions.SettingsNavigateToDisplay);
                playSound = false;
                break;
            case MenuItem.MenuItemActions.SettingsAudioMusicVolume:
                GameSettings.MusicVolume = (GameSettings.VolumeLevels)menuItem.CurrentOption;
                GameSettings.SaveSettings();
                SetMusicVolume();
                break;
            case MenuItem.MenuItemActions.SettingsAudioSoundEffectsVolume:
                GameSettings.SoundEffectsVolume = (GameSettings.VolumeLevels)menuItem.CurrentOption;
                GameSettings.SaveSettings();
                SetSoundEffectsVolume();
                break;
            case MenuItem.MenuItemActions.SettingsAudioReturnToSettings:
                DisplayMenu(MenuTypes.Settings, MenuItem.MenuItemActions.SettingsNavigateToAudio);
                playSound = false;
                break;
            case MenuItem.MenuItemActions.EditControlsControllerSelect:
                _currentController = (ControllerSelect)menuItem.CurrentOption;
                // Binding text depends on _currentController, so the menu is redrawn with focus
                // kept on the selector.
                ShowControlBindings(Menus[MenuTypes.EditControls]);
                DisplayMenu(MenuTypes.EditControls, MenuItem.MenuItemActions.EditControlsControllerSelect);
                break;
            case MenuItem.MenuItemActions.EditControlsUp:
            case MenuItem.MenuItemActions.EditControlsDown:
            case MenuItem.MenuItemActions.EditControlsLeft:
            case MenuItem.MenuItemActions.EditControlsRight:
            case MenuItem.MenuItemActions.EditControlsJump:
            case MenuItem.MenuItemActions.EditControlsPause:
                // All six binding items share one path; each carries its own InputAction in
                // KeyBindInputAction.
                RebindKey(menuItem);
                break;
            case MenuItem.MenuItemActions.EditControlsReset:
                // Drops every runtime override and clears the saved override string, returning to
                // the asset's defaults.
                inputActionAsset.RemoveAllBindingOverrides();
                GameSettings.InputBindings = "";
                GameSettings.SaveSettings();
                DisplayMenu(MenuTypes.EditControls, MenuItem.MenuItemActions.EditControlsReset);
                playSound = false;
                break;
            case MenuItem.MenuItemActions.EditControlsNavigateToSettings:
                DisplayMenu(MenuTypes.Settings, MenuItem.MenuItemActions.SettingsEditControls);
                playSound = false;
                break;
            case MenuItem.MenuItemActions.HighScoresNavivigateToMainMenu:
                DisplayMenu(MenuTypes.Main, MenuItem.MenuItemActions.StartGame);
                playSound = false;
                break;
            default:
                // Generic
                Debug.Log(menuItem.Action.ToString() + " button clicked");
                break;
        }

        if (playSound)
        {
            // Play only one NEW sound effect, and play it immediately
            audioSourceEffects.PlayOneShot(SoundClip_MenuBeep, 1);
        }
    }

    /// <summary>Raised whenever a list item gains focus</summary>
    private void OnListElementFocus(FocusInEvent focusInEvent, Button button)
    {
        audioSourceEffects.PlayOneShot(SoundClip_MenuBeep, 1);

        // Starts the ghosts turning towards 40 degrees at 150 degrees per second; RotateGhosts
        // later eases them back.
        GhostRotateTarget = 40f;
        GhostRotateSpeed = 150f;
    }

    /// <summary>
    /// Replaces the menu with a prompt and listens for one non-mouse control, then writes that
    /// control's path over the keyboard or gamepad binding of the item's action.
    /// </summary>
    private void RebindKey(MenuItem keybindMenuItem)
    {
        _elementButtonContainer.Clear();
        MenuItem promptMenuItem = new MenuItem() { Text = "Press key or button for '" + keybindMenuItem.Text + "'\nor press Escape to cancel", Enabled = false };
        DisplayMenu_CreateButton(promptMenuItem);
        SetUIFontSizes();

        // The Input System requires actions to be disabled while rebinding; both the target and
        // the dummy listening action are disabled here and re-enabled in both callbacks.
        keybindMenuItem.KeyBindInputAction.Disable();
        inputDummyForRebinding.Disable();

        // Listening happens on the dummy action, so the real action changes only through the
        // explicit ApplyBindingOverride below; Escape cancels and can therefore never be bound.
        inputDummyForRebinding.PerformInteractiveRebinding()
            .WithControlsExcluding("Mouse")
            .WithCancelingThrough("<Keyboard>/escape")
            .OnComplete(operation =>
            {
                int bindingToReplace = RebindKey_FindBindingToReplace(keybindMenuItem.KeyBindInputAction, operation.selectedControl);
                if (bindingToReplace >= 0)
                {
                    // Replace the appropriate binding
                    keybindMenuItem.KeyBindInputAction.ApplyBindingOverride(bindingToReplace, operation.selectedControl.path);
                    // The controller view follows the kind of binding just replaced, so the list
                    // shown afterwards includes the new binding.
                    if (keybindMenuItem.KeyBindInputAction.bindings[bindingToReplace].path.Contains("Keyboard", StringComparison.OrdinalIgnoreCase))
                    {
                        _currentController = ControllerSelect.Keyboard;
                    }
                    else
                    {
                        _currentController = ControllerSelect.Controller;
                    }
                }

                // Find controller select menu item and switch the current mode accordingly
                var controllerSelectMenuItem = Menus.SelectMany(m => m.Value).FirstOrDefault(item => item.Action == MenuItem.MenuItemActions.EditControlsControllerSelect);
                if (controllerSelectMenuItem != null)
                {
                    controllerSelectMenuItem.CurrentOption = (int)_currentController;
                }

                // The rebinding operation is disposed in both callbacks once it has finished.
                operation.Dispose();

                keybindMenuItem.KeyBindInputAction.Enable();
                inputDummyForRebinding.Enable();
                // All overrides on the asset are saved as JSON for GameSettings to store.
                GameSettings.InputBindings = inputActionAsset.SaveBindingOverridesAsJson();
                GameSettings.SaveSettings();

                DisplayMenu(MenuTypes.EditControls, keybindMenuItem.Action);
            }).OnCancel((operation) =>
            {
                operation.Dispose();

                keybindMenuItem.KeyBindInputAction.Enable();
                inputDummyForRebinding.Enable();

                DisplayMenu(MenuTypes.EditControls, keybindMenuItem.Action);
            })
            .Start();
    }

    /// <summary>
    /// Returns 0 for a keyboard key and 1 for any other control, so each rebindable action is
    /// expected to hold its keyboard binding at index 0 and its other binding at index 1.
    /// </summary>
    private int RebindKey_FindBindingToReplace(InputAction action, InputControl control)
    {
        if (control is KeyControl)
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }

    /// <summary>
    /// Scales a 40-point base by window width against 1920 and by fontScale, clamped to 16–40: 1280
    /// wide gives 26.7, or 21.3 on the high-score table; 640 wide gives 13.3, raised to 16.
    /// </summary>
    private void SetUIFontSizes()
    {
        float baseFontSize = 40;

        float windowScale = (float)Screen.width / 1920;

        windowScale *= fontScale;

        float scaledFontSize = baseFontSize * windowScale;
        scaledFontSize = Mathf.Clamp(scaledFontSize, 16, 40);

        foreach (var element in _elementButtonContainer.Children())
        {
            if (element is Button)
            {
                var button = element as Button;
                button.style.fontSize = scaledFontSize;
            }
        }
    }

    /// <summary>
    /// Rebuilds every menu's items from scratch; the main menu differs between title and in-game
    /// use, and option items start at the current stored settings.
    /// </summary>
    private void BuildMenus()
    {
        Menus = new Dictionary<MenuTypes, List<MenuItem>>();

        List<MenuItem> menu;

        if (IsInGameMenu)
        {
            menu = new List<MenuItem>
            {
                new MenuItem { Action = MenuItem.MenuItemActions.InGameContinue, Text = "Continue" },
                new MenuItem { Action = MenuItem.MenuItemActions.NavigateToSettings, Text = "Settings" },
                new MenuItem { Action = MenuItem.MenuItemActions.BuyMeACoffee, Text = "Buy me a Coffee" },
                new MenuItem { Action = MenuItem.MenuItemActions.InGameExit, Text = "Exit Game" }
            };
        }
        else
        {
            menu = new List<MenuItem>
            {
                new MenuItem { Action = MenuItem.MenuItemActions.StartGame, Text = "Start Game" },
                new MenuItem { Action = MenuItem.MenuItemActions.NavigateToSettings, Text = "Settings" },
                new MenuItem { Action = MenuItem.MenuItemActions.ViewHighScores, Text = "View Highscores" },
                new MenuItem { Action = MenuItem.MenuItemActions.Credits, Text = "Credits" },
                new MenuItem { Action = MenuItem.MenuItemActions.BuyMeACoffee, Text = "Buy me a Coffee" },
                new MenuItem { Action = MenuItem.MenuItemActions.QuitGame, Text = "Quit Game" }
            };
        }

        Menus.Add(MenuTypes.Main, menu);

        menu = new List<MenuItem>
        {
            new MenuItem { Action = MenuItem.MenuItemActions.SettingsNavigateToDisplay, Text = "Display Settings" },
            new MenuItem { Action = MenuItem.MenuItemActions.SettingsNavigateToAudio, Text = "Audio Settings" },
            new MenuItem { Action = MenuItem.MenuItemActions.SettingsEditControls, Text = "Edit Controls" },
            new MenuItem { Action = MenuItem.MenuItemActions.SettingsNavigateToMainMenu, Text = "Back" }
        };

        Menus.Add(MenuTypes.Settings, menu);

        menu = new List<MenuItem>
        {
            new MenuItem { Action = MenuItem.MenuItemActions.SettingsDisplayWindowMode, Text = "Window Mode", Options = new List<string>(Enum.GetNames(typeof(GameSettings.WindowModes))), CurrentOption = (int)GameSettings.WindowMode },
            new MenuItem { Action = MenuItem.MenuItemActions.SettingsDisplayCameraType, Text = "Camera Type", Options = new List<string>(Enum.GetNames(typeof(GameSettings.CameraTypes))), CurrentOption = (int)GameSettings.CameraType },
            new MenuItem { Action = MenuItem.MenuItemActions.SettingsDisplayCameraZoom, Text = "Camera Zoom", Options = new List<string>(Enum.GetNames(typeof(GameSettings.CameraZoomLevels))), CurrentOption = (int)GameSettings.CameraZoom },
            new MenuItem { Action = MenuItem.MenuItemActions.SettingsDisplayReturnToSettings, Text = "Back" }
        };

        Menus.Add(MenuTypes.SettingsDisplay, menu);

        menu = new List<MenuItem>
        {
            new MenuItem { Action = MenuItem.MenuItemActions.SettingsAudioMusicVolume, Text = "Music Volume", Options = new List<string>(Enum.GetNames(typeof(GameSettings.VolumeLevels))), CurrentOption = (int)GameSettings.MusicVolume },
            new MenuItem { Action = MenuItem.MenuItemActions.SettingsAudioSoundEffectsVolume, Text = "Sound Effects Volume", Options = new List<string>(Enum.GetNames(typeof(GameSettings.VolumeLevels))), CurrentOption = (int)GameSettings.SoundEffectsVolume },
            new MenuItem { Action = MenuItem.MenuItemActions.SettingsAudioReturnToSettings, Text = "Back" }
        };

        Menus.Add(MenuTypes.SettingsAudio, menu);

        menu = new List<MenuItem>
        {
            new MenuItem { Action = MenuItem.MenuItemActions.EditControlsControllerSelect, Text = "Show controls for", Options = new List<string>(Enum.GetNames(typeof(ControllerSelect))), CurrentOption = 0 },
            new MenuItem { Action = MenuItem.MenuItemActions.EditControlsUp, Text = "Up", KeyBindInputAction = inputActionUp, Padding = 3 },
            new MenuItem { Action = MenuItem.MenuItemActions.EditControlsDown, Text = "Down", KeyBindInputAction = inputActionDown, Padding = 3 },
            new MenuItem { Action = MenuItem.MenuItemActions.EditControlsLeft, Text = "Left", KeyBindInputAction = inputActionLeft, Padding = 3 },
            new MenuItem { Action = MenuItem.MenuItemActions.EditControlsRight, Text = "Right", KeyBindInputAction = inputActionRight, Padding = 3 },
            new MenuItem { Action = MenuItem.MenuItemActions.EditControlsJump, Text = "Jump", KeyBindInputAction = inputActionJump, Padding = 3 },
            new MenuItem { Action = MenuItem.MenuItemActions.EditControlsPause, Text = "Pause", KeyBindInputAction = inputActionPause },
            new MenuItem { Action = MenuItem.MenuItemActions.EditControlsReset, Text = "Reset to defaults" },
            new MenuItem { Action = MenuItem.MenuItemActions.EditControlsNavigateToSettings, Text = "Back" },
        };

        Menus.Add(MenuTypes.EditControls, menu);

        // The invisible, disabled HighScoresList item is only an anchor for AddHighScoresToMenu to
        // insert rows around.
        menu = new List<MenuItem>
        {
            new MenuItem { Action = MenuItem.MenuItemActions.HighScoresList, Text = "High Scores Go Here", Enabled = false, Visible = false },
            new MenuItem { Action = MenuItem.MenuItemActions.HighScoresNavivigateToMainMenu, Text = "Back" },
        };

        // The player's score line is decided when menus are built, from the score at that moment.
        if (GameState.PlayerScore > 0)
        {
            menu.Insert(0, new MenuItem { Text = string.Format("Your score: {0}", GameState.PlayerScore), Enabled = false, Colour = Color.yellow });
        }

        Menus.Add(MenuTypes.HighScores, menu);
    }

    private void ShowControlBindings(List<MenuItem> menuItems)
    {
        foreach (var menuItem in menuItems)
        {
            ShowControlBindings(menuItem);
        }
    }

    /// <summary>
    /// Only items carrying an InputAction get binding text, shown after ": " on the button.
    /// </summary>
    private void ShowControlBindings(MenuItem menuItem)
    {
        if (menuItem.KeyBindInputAction is InputAction action)
        {
            var bindingText = GetInputActionBindingString(action);
            menuItem.Value = bindingText;
        }
    }

    /// <summary>Builds a string of all key bindings for an action (separated by / )</summary>
    private string GetInputActionBindingString(InputAction inputAction)
    {
        List<string> keyCombinations = new List<string>();

        // List all binding paths - and omit composite control paths
        int index = 0;
        // index counts every binding, including composite parts, because GetBindingDisplayString
        // takes a position in the full bindings array.
        foreach (var binding in inputAction.bindings)
        {
            if (!binding.isPartOfComposite)
            {
                // A binding counts as keyboard when its path contains "keyboard" in any case;
                // every other non-composite-part binding is listed under Controller.
                bool isKeyboard = binding.path.Contains("keyboard", StringComparison.OrdinalIgnoreCase);
                bool selectKeyboard = _currentController == ControllerSelect.Keyboard;

                if (isKeyboard == selectKeyboard)
                {
                    var displayString = inputAction.GetBindingDisplayString(index, InputBinding.DisplayStringOptions.DontUseShortDisplayNames);
                    keyCombinations.Add(displayString);
                }
            }

            index++;
        }

        return string.Join(" / ", keyCombinations);
    }

    /// <summary>
    /// Replaces earlier score rows so repeated calls don't stack up, then lists a header before the
    /// placeholder and each entry after it in table order.
    /// </summary>
    private void AddHighScoresToMenu()
    {
        var menu = Menus[MenuTypes.HighScores];
        var scorePlaceholder = menu.First(mi => mi.Action == MenuItem.MenuItemActions.HighScoresList);

        menu.RemoveAll(i => i.Action == MenuItem.MenuItemActions.HighScoresItem);

        HighScoreManager.Load();
        var scoreEntries = HighScoreManager.GetHighScores();

        // Add title line
        var menuItem = new MenuItem { Action = MenuItem.MenuItemActions.HighScoresItem, Text = "POS NAME   LEVEL     SCORE", Enabled = false, Padding = 8, Colour = Color.red };
        menu.Insert(menu.IndexOf(scorePlaceholder), menuItem);

        int addedItems = 0;
        foreach (var se in scoreEntries)
        {
            // Rows are numbered from 1 by list position.
            int pos = scoreEntries.IndexOf(se) + 1;
            string levelString = se.Level > 0 ? se.Level.ToString() : "";

            menuItem = new MenuItem();
            menuItem.Action = MenuItem.MenuItemActions.HighScoresItem;
            // Fixed-width row: rank 3, name "AB", level 5, score 12345 gives " 3. AB" padded to 7,
            // two spaces, "  5", two spaces, "   12345"; level 0 shows as blank.
            menuItem.Text = pos.ToString().PadLeft(2, ' ') + ". " + se.Name.PadRight(HighScoreNameLength, ' ') + "  " + levelString.PadLeft(3, ' ') + "  " + se.Score.ToString().PadLeft(8, ' ');
            menuItem.Enabled = false;
            // The tenth row gets extra bottom padding to space it from the Back item.
            menuItem.Padding = pos == 10 ? 7 : 2;

            // addedItems is zero-based here, matching HighScoreAddedPosition.
            if (HighScoreAddedPosition == addedItems)
            {
                menuItem.Colour = Color.yellow;
            }

            addedItems++;
            menu.Insert(menu.IndexOf(scorePlaceholder) + addedItems, menuItem);
        }
    }

    /// <summary>
    /// Builds the name-entry screen directly as disabled buttons, without DisplayMenu, so no button
    /// is focused and Update_HighScore handles all input.
    /// </summary>
    private void GetNameForHighScore()
    {
        var menuItem = new MenuItem() { Text = string.Format("Your score was {0}", GameState.PlayerScore), Enabled = false };
        DisplayMenu_CreateButton(menuItem);

        menuItem = new MenuItem() { Text = "You got a new high score!", Enabled = false };
        DisplayMenu_CreateButton(menuItem);

        menuItem = new MenuItem() { Text = "", Enabled = false };
        DisplayMenu_CreateButton(menuItem);

        menuItem = new MenuItem() { Text = "Enter your name:", Enabled = false };
        DisplayMenu_CreateButton(menuItem);

        // Starts from the previously saved name, cut or padded to 7 with blanks as underscores,
        // e.g. "BOB" becomes "BOB____".
        HighScoreEditName = GameSettings.HighScoreName;

        if (HighScoreEditName.Length > HighScoreNameLength)
        {
            HighScoreEditName = HighScoreEditName.Substring(0, HighScoreNameLength);
        }
        HighScoreEditName = HighScoreEditName.PadRight(HighScoreNameLength, ' ');
        HighScoreEditName = HighScoreEditName.Replace(' ', '_');

        menuItem = new MenuItem() { Action = MenuItem.MenuItemActions.HighScoresNameEntry, Text = HighScoreEditName, Enabled = false };
        // This button's text is rewritten every frame by Update_HighScore.
        HighScoreNameButton = DisplayMenu_CreateButton(menuItem);

        menuItem = new MenuItem() { Text = "", Enabled = false };
        DisplayMenu_CreateButton(menuItem);

        menuItem = new MenuItem() { Text = "Use left/right/up/down to select\nJump to save character and continue", Enabled = false };
        DisplayMenu_CreateButton(menuItem);

        SetUIFontSizes();

        HighScoreEditMode = true;
        // The info panel stays hidden until Update_HighScore commits the name.
        _elementGameInfo.visible = false;
    }

    /// <summary>
    /// Ghost turn state in degrees: current angle, the angle it moves toward, its speed per second,
    /// and a hold time before easing back.
    /// </summary>
    float GhostRotateSpeed = 1f;
    float GhostRotateCurrent = 0;
    float GhostRotateTarget = 0;
    float GhostRelaxTime = 0;

    /// <summary>
    /// Moves the current angle toward the target at the set speed, holds 3 s after reaching a
    /// raised target, then returns to 0 at 20 degrees per second; e.g. a focus change reaches 40 in
    /// about 0.27 s and returns in 2 s.
    /// </summary>
    private void RotateGhosts()
    {
        if (GhostRotateCurrent < GhostRotateTarget)
        {
            GhostRotateCurrent += GhostRotateSpeed * Time.deltaTime;
            if (GhostRotateCurrent >= GhostRotateTarget)
            {
                GhostRotateCurrent = GhostRotateTarget;
                GhostRelaxTime = 3;
            }
        }

        if (GhostRotateCurrent > GhostRotateTarget)
        {
            GhostRotateCurrent -= GhostRotateSpeed * Time.deltaTime;
            if (GhostRotateCurrent <= GhostRotateTarget)
            {
                GhostRotateCurrent = GhostRotateTarget;
            }
        }

        if (GhostRelaxTime > 0)
        {
            GhostRelaxTime -= Time.deltaTime;
            if (GhostRelaxTime <= 0)
            {
                GhostRelaxTime = 0;
                GhostRotateTarget = 0;
                GhostRotateSpeed = 20;
            }
        }

        // At rest the ghosts face 35 and -35 degrees; at 40 they face -5 and 5, mirrored about the
        // centre.
        Vector3 newAngle = new Vector3(0, 35 - GhostRotateCurrent, 0);
        GhostLeft.transform.eulerAngles = newAngle;

        newAngle = new Vector3(0, -35 + GhostRotateCurrent, 0);
        GhostRight.transform.eulerAngles = newAngle;

    }

    private void SetMusicVolume()
    {
        float volume = GameSettings.GetVolumeFloatFromVolumeLevel(GameSettings.MusicVolume);
        // A zero volume pauses the music rather than stopping it, and a later non-zero volume
        // resumes it if it isn't playing.
        if (volume > 0)
        {
            audioSourceMusic.volume = volume;
            if (!audioSourceMusic.isPlaying)
            {
                audioSourceMusic.Play();
            }
        }
        else
        {
            audioSourceMusic.volume = 0;
            audioSourceMusic.Pause();
        }
    }

    private void SetSoundEffectsVolume()
    {
        float volume = GameSettings.GetVolumeFloatFromVolumeLevel(GameSettings.SoundEffectsVolume);
        audioSourceEffects.volume = volume;
    }
}
