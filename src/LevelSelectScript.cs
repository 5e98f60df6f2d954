/*
 * Runs the level select menu. Start clones the LevelPlane template once per level, giving locked
 * levels the locked material. Update then reads input each frame: Pause or QuitGame returns to the
 * title scene, Left and Right move the selection, and Jump either plays a locked sound or stores
 * the level and loads the intermission scene. The camera and planes ease toward the selection.
 * ShowCurrentLevelDetails rewrites the bottom label, so it is called whenever the selection
 * changes.
 */
using Assets;
using Assembly_CSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

public class LevelSelectScript : MonoBehaviour
{
    public GameObject LevelPlane;
    public Material MaterialLevel0_Locked;
    public Material MaterialLevel1_BlockTown;
    public Material MaterialLevel2_Candyland;
    public Material MaterialLevel_PacMansPark;
    public Material MaterialLevel_SpaceBase;
    public Material MaterialLevel_SandboxLand;
    public Material MaterialLevel_IceFortress;
    public Material MaterialLevel_JunglySteps;
    public Material MaterialLevel_HauntedLibrary;
    public AudioClip SoundClip_MenuBeep;
    public AudioClip SoundClip_LevelLocked;
    public UIDocument doc;

    private Label _elementBottomText;
    public InputActionAsset inputActionAsset;
    private InputAction inputActionUp;
    private InputAction inputActionDown;
    private InputAction inputActionLeft;
    private InputAction inputActionRight;
    private InputAction inputActionJump;
    private InputAction inputActionPause;
    private InputAction inputActionQuitGame;
    private AudioSource audioSourceMusic;
    private AudioSource audioSourceEffects;

    /// <summary>
    /// Clones in level order, so index i holds level i + 1.
    /// </summary>
    List<GameObject> LevelPlanes = new List<GameObject>();
    private float baseX, baseY, baseZ;
    private float wobbleSpeed = 1.0f; // base speed
    private float xAmplitude = 10;
    private float yAmplitude = 10;
    private float _levelSpacing = 3.9f;
    /// <summary>
    /// Selection is 1-based; any level above _maxUnlockedLevel counts as locked.
    /// </summary>
    private int _currentLevel = 1;
    private int _maxUnlockedLevel = 1;

    private void Awake()
    {
        GameSettings.SetFullScreenModeFromSetting();
    }

    // Start is called before the first frame update
    void Start()
    {
        _elementBottomText = doc.rootVisualElement.Q<Label>("BottomText");

        // Settings must load before MaxLevelReached and the effects volume are read from
        // GameSettings.
        GameSettings.LoadSettings(inputActionAsset);

        _maxUnlockedLevel = GameSettings.MaxLevelReached;

        var myAudioSourceList = GetComponents<AudioSource>().ToList();
        // Exactly two AudioSource components are required; the first in the list is used for music
        // and the last for effects.
        if (myAudioSourceList.Count != 2)
        {
            throw new Exception($"Couldn't find expected audio sources (expected 2, found {myAudioSourceList.Count})");
        }
        audioSourceMusic = myAudioSourceList.First();
        audioSourceEffects = myAudioSourceList.Last();

        audioSourceEffects.volume = GameSettings.GetVolumeFloatFromVolumeLevel(GameSettings.SoundEffectsVolume);


        inputActionUp = InputSystem.actions.FindAction("Up");
        inputActionDown = InputSystem.actions.FindAction("Down");
        inputActionLeft = InputSystem.actions.FindAction("Left");
        inputActionRight = InputSystem.actions.FindAction("Right");
        inputActionJump = InputSystem.actions.FindAction("Jump");
        inputActionPause = InputSystem.actions.FindAction("Pause");
        inputActionQuitGame = InputSystem.actions.FindAction("QuitGame");

        // The list order defines the level order. Its eight entries match the clamp to 8 in
        // Update.
        var levelMaterialList = new List<Material>() { MaterialLevel1_BlockTown, MaterialLevel2_Candyland, MaterialLevel_PacMansPark, MaterialLevel_SpaceBase, MaterialLevel_SandboxLand, MaterialLevel_IceFortress, MaterialLevel_JunglySteps, MaterialLevel_HauntedLibrary };

        var numLevels = levelMaterialList.Count;
        for (int i = 0; i < numLevels; i++)
        {
            GameObject plane = Instantiate(LevelPlane);
            plane.SetActive(true);
            // Planes sit 3.9 apart on x; the first starts at z 1 and the rest at 5 until Update
            // eases them into place.
            plane.gameObject.transform.position = new Vector3(i * _levelSpacing, 0f, i == 0 ? 1f : 5f);
            // With _maxUnlockedLevel 3, indices 0–2 (levels 1–3) get their own material and the
            // rest get the locked one.
            var materialToUse = (i < _maxUnlockedLevel) ? levelMaterialList[i] : MaterialLevel0_Locked;
            plane.SetObjectMaterial(materialToUse);
            LevelPlanes.Add(plane);
        }
        // Hides the template so only the clones show.
        LevelPlane.SetActive(false);

        ShowCurrentLevelDetails();
    }

    // Update is called once per frame
    void Update()
    {
        if (inputActionPause.WasPressedThisFrame() || inputActionQuitGame.WasPressedThisFrame())
        {
            // Returning skips all other input and animation for this frame.
            UnityEngine.SceneManagement.SceneManager.LoadScene("TitleScene");
            return;
        }

        if (inputActionLeft.WasPressedThisFrame() || inputActionRight.WasPressedThisFrame())
        {
            // If both keys are involved, holding Right decides the direction.
            var dir = inputActionRight.IsPressed() ? 1 : -1;
            _currentLevel += dir;
            _currentLevel = Math.Clamp(_currentLevel, 1, 8);
            ShowCurrentLevelDetails();

            // The beep plays even when the clamp leaves the selection unchanged at either end.
            audioSourceEffects.PlayOneShot(SoundClip_MenuBeep, 1.0f);
        }
        if (inputActionJump.WasPressedThisFrame())
        {
            if (_currentLevel > _maxUnlockedLevel)
            {
                audioSourceEffects.PlayOneShot(SoundClip_LevelLocked, 1.0f);
            }
            else
            {
                // Hands the chosen level to the next scene through GameState.
                GameState.CurrentLevel = _currentLevel;
                UnityEngine.SceneManagement.SceneManager.LoadScene("IntermissionScene");
            }
        }

        var camera = Camera.main;
        // The camera x lines up with the selected plane, e.g. level 3 gives 2 × 3.9 = 7.8.
        var targetCameraPosition = new Vector3((_currentLevel - 1) * _levelSpacing, 0.15f, -2.5f);
        // Covers a fraction of the remaining distance each frame, so the camera eases in rather
        // than snapping.
        camera.transform.position = Vector3.Slerp(camera.transform.position, targetCameraPosition, Time.deltaTime * 8f);


        for (int i = 0; i < LevelPlanes.Count; i++)
        {
            GameObject plane = LevelPlanes[i];

            // Calculate angle using a sine wave and spin over time
            float xAngle = (Time.time * 1.1f + (i * 1.1f)) * wobbleSpeed;
            // The per-index phase puts the planes out of step. baseX, baseY and baseZ keep their
            // default 0, so each plane tilts within ±10 degrees.
            float yAngle = (Time.time * 0.97f + (i * 1.1f)) * wobbleSpeed;

            // Apply rotation using trig functions
            float newX = baseX + Mathf.Sin(xAngle) * xAmplitude;
            float newY = baseY + Mathf.Cos(yAngle) * yAmplitude;
            plane.transform.rotation = Quaternion.Euler(newX, newY, baseZ);

            // The selected plane comes to z 0 and the others sit 2 further back per step, e.g.
            // current level 3 and index 0 gives |0 − 2| × 2 = 4.
            var targetZ = Math.Abs(i - (_currentLevel - 1)) * 2;
            var targetPosition = new Vector3(i * _levelSpacing, 0, targetZ);
            plane.transform.position = Vector3.Slerp(plane.transform.position, targetPosition, Time.deltaTime * 4);
        }
    }

    private void ShowCurrentLevelDetails()
    {
        string levelName;
        if (_currentLevel <= _maxUnlockedLevel)
        {
            var level = LevelBuilder.GetLevelData(_currentLevel);
            var levelType = level.LevelLayout.LevelType;
            levelName = levelType.ToString();
            // Puts a space before each capital and trims the leading one, e.g. "SpaceBase" becomes
            // "Space Base".
            levelName = string.Join("", levelName.Select(ch => $"{(char.IsUpper(ch) ? " " : "")}{ch}")).Trim();
            // Level 3 replaces the split enum name with a fixed display name.
            if (_currentLevel == 3)
                levelName = "PacMan's Park";
        }
        else
        {
            // Names the previous level as the one to finish.
            levelName = $">> Locked <<\nFinish level {_currentLevel - 1} to unlock";
        }
        _elementBottomText.text = $"Level {_currentLevel}\n{levelName}";
    }
}
