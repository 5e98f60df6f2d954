/*
 * Runs one round of a grid-based maze chase as a single Unity component. Start loads the level for
 * GameState.CurrentLevel and sets up audio, settings and input. LoadLevel then builds the maze
 * from the level's character map by cloning themed template objects, with extra copies one
 * level-width to each side on wrapped levels. Each frame, Update moves through pause, the death
 * sequence, a freeze countdown and normal play. Player input, pickups and ghost AI all work in
 * grid coordinates, which are shifted by LevelXOffset and LevelZOffset only when written to
 * transforms. Score, lives and level live in the static GameState and are mirrored into UI Toolkit
 * labels; credits mode reuses a level with no pickups or player and puts the camera on a ghost.
 */
using System;
using System.Collections.Generic;
using System.Linq;  // For .First() and .Last()
using Assets;
using Assembly_CSharp;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

/// <summary>
/// Expects exactly two AudioSource components on its own GameObject, and an InputSystem action
/// asset defining the actions looked up in Start.
/// </summary>
public class GameScript : MonoBehaviour
{
    /// <summary>
    /// Most objects from here to FruitBonus are templates. LoadLevel clones them while they are
    /// still active and deactivates them afterwards, because clones copy their source's active
    /// state at Instantiate time.
    /// </summary>
    public GameObject BackBoardObject;
    public GameObject LegoBlockObject;
    public GameObject LegoBlockSpacerObject;
    public GameObject LegoBlockGhostHouse;
    public GameObject PacManParkWall;
    public GameObject PacManParkSpacer;
    public GameObject SandblockPyramid;
    public GameObject SandblockSpacer;
    public GameObject JunglyStep;
    public GameObject JunglyStepDescender;
    public GameObject JunglyStepGhostHouse;
    public GameObject IceFortressBlockObject;
    public GameObject IceFortressBlockObjectSub1;
    public GameObject IceFortressBlockObjectSub2;
    public GameObject IceFortressBlockObjectSub3;
    public GameObject IceFortressMist1;
    public GameObject IceFortressMist2;
    public GameObject Snowfall;
    public GameObject LibraryBookBlockObject;
    public GameObject LibraryLantern;
    public GameObject SpaceBasePlatform;
    public GameObject SpaceBasePortal;
    public GameObject SpaceBaseSatelliteDish;
    public GameObject SpaceBaseScaffold;
    public GameObject CandyAllsortsRound1;
    public GameObject CandyAllsortsRound2;
    public GameObject CandyAllsortsSquare1;
    public GameObject CandyAllsortsSquare2;
    public GameObject CandyLollipop1;
    public GameObject CandyLollipop2;
    public GameObject CandyChocolate;
    public GameObject PickUpDot;
    public GameObject PickUpPowerPill;
    public GameObject PlayerObject;
    public GameObject GhostObject;
    public GameObject GhostObjectSmall;
    public GameObject ScoreTextObject;
    public GameObject FruitBonus;
    /// <summary>
    /// Repositioned under the player every frame by Update_SetPlayerPosition. Switched off entirely
    /// on HauntedLibrary levels.
    /// </summary>
    public Light MainLight;

    Quaternion mainLightRotation;

    public Material MaterialSandblockPyramidBlue;
    public Material MaterialSandblockSpacer;
    public Material MaterialBackBoardWater, MaterialBackBoardGrass, MaterialBackBoardIce, MaterialBackBoardCarpet, MaterialBackBoardSpace, MaterialBackBoardCandy;

    public UIDocument InGameUI;
    public UIDocument CreditsUI;
    public UIDocument InGameMenu;

    public AudioClip SoundClip_PickupDot;
    public AudioClip SoundClip_PickupPowerPill;
    public AudioClip SoundClip_PowerPillActive;
    public AudioClip SoundClip_GhostEaten;
    public AudioClip SoundClip_ExtraLife;
    public AudioClip SoundClip_FruitAppears;

    public AudioClip SoundClip_PlayerDied;
    public AudioClip SoundClip_LevelClear;
    public AudioClip SoundClip_Applause;
    public AudioClip SoundClip_Jump;
    public AudioClip SoundClip_GameOver;
    public AudioClip SoundClip_Pause;

    AudioSource audioSourceMusic;    // Background music
    AudioSource audioSourceEffects;  // Sound effects

    /// <summary>
    /// Grid tiles per second. It is multiplied by 1.25 while GameState.SpeedUpActive is set, giving
    /// 3.75.
    /// </summary>
    float PlayerSpeed = 3f;
    Vector3 PlayerMovementVector = new Vector3(-1f, 0f, 0f);  // Left
    /// <summary>
    /// PlayerMovementVector drives motion and becomes zero when the player stops at a wall.
    /// PlayerFacingVector only changes when a non-zero direction is taken, so it keeps the last
    /// heading for Pinky's and Inky's targeting.
    /// </summary>
    Vector3 PlayerFacingVector = new Vector3(-1f, 0f, 0f);  // Left

    PlayerScript _playerScript;

    /// <summary>
    /// Player position in map grid units, with tile centres at whole numbers and z counting up from
    /// the bottom map row; y carries the jump height. The world position is this value minus
    /// (LevelXOffset, 0, LevelZOffset).
    /// </summary>
    Vector3 PlayerPositionVector;

    float CameraOrthographicTargetSize;
    /// <summary>
    /// CameraOrthographicTargetSize comes from the zoom setting. This velocity is the state
    /// Mathf.SmoothDamp carries between frames while easing camera.orthographicSize toward that
    /// target.
    /// </summary>
    float CameraOrthographicTargetVelocity;
    /// <summary>
    /// Recomputed from camera.orthographicSize on every perspective camera update, so this initial
    /// value only lasts until the first such update.
    /// </summary>
    Vector3 CameraPerspectiveOffset = new Vector3(0f, 4.4f, -2.7f);
    float CameraPerspectiveRotation = 5.75f;
    Vector3 CameraOrthographicOffset = new Vector3(0.59f, 1.32f, -2.04f);
    Vector3 CameraOrthographicRotation = new Vector3(40f, -17.7f, -11.6f);

    float MusicDisplayTime = 5f;
    /// <summary>
    /// The music credit label stays for MusicDisplayTime seconds and then fades at one opacity unit
    /// per second. Update stops calling update_MusicText once the opacity reaches zero.
    /// </summary>
    float MusicOpacity = 1f;

    LevelData LevelData;
    List<GameObject> Ghosts = new List<GameObject>();
    List<GameObject> Pickups = new List<GameObject>();
    /// <summary>
    /// PickupsMirrorLeft and PickupsMirrorRight are filled only on wrapped levels, and in the same
    /// order as Pickups. One index therefore names the same pickup in all three lists, and
    /// Update_CollectPickUps removes from all of them by that shared index.
    /// </summary>
    List<GameObject> PickupsMirrorLeft = new List<GameObject>();
    List<GameObject> PickupsMirrorRight = new List<GameObject>();

    /// <summary>
    /// Overwritten from GameState.CreditsMode at the start of Start.
    /// </summary>
    bool IsInCreditsMode = true;

    /// <summary>
    /// The order matters for ghost AI. Equal-distance choices go to the earliest entry here (Up,
    /// Right, Down, Left), because only a strictly smaller distance replaces the current best
    /// direction.
    /// </summary>
    static readonly List<Vector3> PossibleMovementDirections = new List<Vector3>
    {
        new Vector3(0f, 0f, 1f),  // Up
        new Vector3(1f, 0f, 0f),  // Right
        new Vector3(0f, 0f, -1f), // Down
        new Vector3(-1f, 0f, 0f), // Left
    };

    /// <summary>
    /// Half the map size in tiles, computed with integer division. For example, width 28 gives (28
    /// - 1) / 2 = 13 and depth 31 gives 15; subtracting these centres the maze on the world origin.
    /// </summary>
    float LevelXOffset;
    float LevelZOffset;
    int PlayerStartPosX;
    /// <summary>
    /// Taken from the 's' and 'x' map cells. LoadLevel scans top row to bottom and left to right,
    /// so if a character appears more than once, the last one scanned wins.
    /// </summary>
    int PlayerStartPosZ;
    int GhostStartPosX;
    int GhostStartPosZ;
    /// <summary>
    /// Counts the dots and power pills eaten in this scene. ResetLevel does not reset them, so they
    /// carry over after a lost life and keep the bonus thresholds in Update_CollectPickUps moving.
    /// </summary>
    int PickupCountDots;
    int PickupCountPowerPills;

    /// <summary>
    /// BackboardTileSizeX is the world width of one texture repeat on the backboard.
    /// BackboardXOffset is changed by a full level width each time the player wraps, and
    /// Update_SetPlayerPosition reduces it into one tile width for the Candy backboard.
    /// </summary>
    float BackboardTileSizeX;
    float BackboardXOffset;

    // Timers
    float LevelTime;
    /// <summary>
    /// Seconds of frightened mode left; zero or below means no power pill is active.
    /// </summary>
    float FrightenedTime;
    /// <summary>
    /// Ghosts eaten in the current frightened streak, which GetScoreForEatenGhost turns into
    /// points.
    /// </summary>
    int FrightenedEatenCount;
    /// <summary>
    /// While positive, Update skips input, pickups, the next-level check and ghost movement, but
    /// still updates the player transform and camera.
    /// </summary>
    float FreezeTime;
    bool PlayerDied;
    float PlayerDiedTime;
    float GameOverTime;
    float ExtendTextTime;
    bool LevelNumberTextDisplayed;
    float LevelNumberTextTime;
    bool GamePaused;

    /// <summary>
    /// Pickups carrying this tag count as power pills; every other pickup counts as a dot.
    /// </summary>
    const string Tag_PowerPill = "PowerPill";

    InputAction inputActionUp;
    InputAction inputActionDown;
    InputAction inputActionLeft;
    InputAction inputActionRight;
    InputAction inputActionJump;
    InputAction inputActionPause;
    InputAction inputActionQuitGame;

    // Start is called before the first frame update
    void Start()
    {
        // Read once here; every later branch on credits mode uses this copy.
        IsInCreditsMode = GameState.CreditsMode;
        // Loads the level data for the current level. Everything from map building to ghost roster
        // and bonus items reads from it.
        LevelData = LevelBuilder.GetLevelData(GameState.CurrentLevel);

        // Get the music and sound effects AudioSources
        AudioSource[] audioSources = GetComponents<AudioSource>();
        // Exactly two sources are needed. Their roles come from GetComponents order: the first
        // plays music and the last plays effects.
        if (audioSources.Length != 2)
        {
            ThrowException($"Couldn't find expected audio sources (expected 2, found {audioSources.Length})");
        }
        // Both sources must be assigned before ApplyGameSettings runs below, because it sets their
        // volumes.
        audioSourceMusic = audioSources.First();
        audioSourceEffects = audioSources.Last();

        // Load the background music for this level
        if (!IsInCreditsMode)
        {
            // The music clip is loaded from Resources by the level type's name. It is set to loop,
            // and ResetLevel starts it.
            AudioClip audioClip = Resources.Load<AudioClip>($"Music/{LevelData.LevelLayout.LevelType}");
            audioSourceMusic.clip = audioClip;
            audioSourceMusic.loop = true;
        }

        // Prepare the audio effects player
        audioSourceEffects.clip = SoundClip_PowerPillActive;

        // Apply initial settings
        ApplyGameSettings();

        // The script for the player
        _playerScript = PlayerObject.GetComponent<PlayerScript>();

        // Initialise the input system
        inputActionUp = InputSystem.actions.FindAction("Up");
        // Update and WasAnyKeyOrButtonPressedThisFrame call these actions without null checks, so
        // each name must exist in InputSystem.actions.
        inputActionDown = InputSystem.actions.FindAction("Down");
        inputActionLeft = InputSystem.actions.FindAction("Left");
        inputActionRight = InputSystem.actions.FindAction("Right");
        inputActionJump = InputSystem.actions.FindAction("Jump");
        inputActionPause = InputSystem.actions.FindAction("Pause");
        inputActionQuitGame = InputSystem.actions.FindAction("QuitGame");

        // Setup the level
        LoadLevel();

        // Reset UI
        PlayerScoreIncrement(0);
        // With zero, PlayerLivesIncrement only redraws the life icons from GameState and sets the
        // info label, which ShowLevelNumber replaces straight after.
        PlayerLivesIncrement(0);
        ShowLevelNumber(true);
        ShowHighScore();
        ShowMusicCredits();

        mainLightRotation = MainLight.transform.rotation;

        if (IsInCreditsMode)
        {
            // Get the camera
            Camera camera = Camera.main;

            // Attach the camera to the first ghost
            GameObject ghost = Ghosts.First();
            // This needs at least one ghost. ResetLevel, run inside LoadLevel, adds at least four.
            camera.transform.SetParent(ghost.transform);

            // Set the camera's local position relative to the ghost
            camera.transform.localPosition = new Vector3(0f, -0.1f, 0f);

            // Set the camera's rotation so it's level with the ghost's head
            camera.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            // Ghost transforms are turned to face the opposite of their travel direction, so the
            // 180-degree local yaw points this camera along the way the ghost moves. The
            // perspective and near-plane values match the perspective branch of ApplyGameSettings.
            camera.orthographic = false;
            camera.nearClipPlane = 0.05f;
            // Credits mode has no player. Update_MoveCamera also returns early in this mode, which
            // leaves the camera on the ghost.
            PlayerObject.SetActive(false);
        }
    }

    void LoadLevel()
    {
        // Both offsets must be set before the loop, because every mapPositionVector below
        // subtracts them.
        LevelXOffset = (LevelData.LevelLayout.LevelWidth - 1) / 2;
        LevelZOffset = LevelData.LevelLayout.LevelDepth / 2;

        // Create blocks in-game for each on-screen block
        // The levels are drawn from top to bottom, left to right, so -y is our -z
        for (int editorPositionZ = LevelData.LevelLayout.LevelDepth - 1; editorPositionZ >= 0; editorPositionZ--)
        {
            // z is the grid row with 0 at the bottom, so counting down visits the map string from
            // its first row. GetLevelItemAt converts back from grid row to string row.
            for (int editorPositionX = 0; editorPositionX < LevelData.LevelLayout.LevelWidth; editorPositionX++)
            {
                char levelItem = GetLevelItemAt(editorPositionX, editorPositionZ);
                // Tile centre in world space. With width 28 and depth 31, tile (0, 30) lands at
                // (-13, 0, 15).
                Vector3 mapPositionVector = new Vector3(editorPositionX - LevelXOffset, 0f, editorPositionZ - LevelZOffset);

                // Off-map neighbours come back as '#', and on wrapped levels the x lookup wraps,
                // so an edge tile sees the far side of the map as its neighbour. Only the
                // PacManPark and SpaceBase builders use these flags.
                bool wallAtLeft = IsWall(GetLevelItemAt(editorPositionX - 1, editorPositionZ));
                bool wallAtRight = IsWall(GetLevelItemAt(editorPositionX + 1, editorPositionZ));
                bool wallAtBottom = IsWall(GetLevelItemAt(editorPositionX, editorPositionZ - 1));
                bool wallAtTop = IsWall(GetLevelItemAt(editorPositionX, editorPositionZ + 1));

                // Each theme decides what geometry a map character gets. Unlisted level types fall
                // back to the BlockTown builder.
                switch (LevelData.LevelLayout.LevelType)
                {
                    case LevelBuilder.LevelTypes.BlockTown:
                        LoadLevel_AddWall_BlockTown(levelItem, mapPositionVector);
                        break;
                    case LevelBuilder.LevelTypes.PacManPark:
                        LoadLevel_AddWall_PacmanPark(levelItem, mapPositionVector, wallAtLeft, wallAtRight, wallAtBottom, wallAtTop);
                        break;
                    case LevelBuilder.LevelTypes.SandboxLand:
                        LoadLevel_AddWall_Sandbox(levelItem, mapPositionVector);
                        break;
                    case LevelBuilder.LevelTypes.JunglySteps:
                        LoadLevel_AddWall_JunglySteps(levelItem, mapPositionVector);
                        break;
                    case LevelBuilder.LevelTypes.IceFortress:
                        LoadLevel_AddWall_IceFortress(levelItem, mapPositionVector);
                        break;
                    case LevelBuilder.LevelTypes.HauntedLibrary:
                        LoadLevel_AddWall_HauntedLibrary(levelItem, mapPositionVector);
                        break;
                    case LevelBuilder.LevelTypes.SpaceBase:
                        LoadLevel_AddWall_SpaceBase(levelItem, mapPositionVector, wallAtLeft, wallAtRight, wallAtBottom, wallAtTop);
                        break;
                    case LevelBuilder.LevelTypes.Candyland:
                        LoadLevel_AddWall_Candyland(levelItem, mapPositionVector);
                        break;

                    default:
                        LoadLevel_AddWall_BlockTown(levelItem, mapPositionVector);
                        break;
                }

                // Marks the ghost start tile, which also acts as the ghost house door in
                // Update_MoveGhosts.
                if (levelItem == 'x')
                {
                    GhostStartPosX = editorPositionX;
                    GhostStartPosZ = editorPositionZ;
                }

                // No pickups are created in credits mode, so Pickups stays empty there. Update's
                // next-level check excludes credits mode.
                if ((levelItem == '.') || (levelItem == ',') || (levelItem == 'o'))
                {
                    if (!IsInCreditsMode)
                    {
                        // Add the current pick-up
                        GameObject pickupToAdd = (levelItem == 'o') ? PickUpPowerPill : PickUpDot;
                        (GameObject currentGameObject, GameObject mirrorLeftGameObject, GameObject mirrorRightGameObject) = InstantiateWithLevelMirrors(pickupToAdd, mapPositionVector);
                        
                        // Each copy, mirrors included, is given the main tile's map coordinate
                        // rather than its own shifted one.
                        Pickups.Add(currentGameObject);
                        SetPickUpFloatCoordinate(currentGameObject, mapPositionVector);

                        // Mirrors exist only on wrapped levels. Appending them in the same
                        // iteration as the main pickup keeps the three lists index-aligned.
                        if (mirrorLeftGameObject != null)
                        {
                            PickupsMirrorLeft.Add(mirrorLeftGameObject);
                            SetPickUpFloatCoordinate(mirrorLeftGameObject, mapPositionVector);
                        }

                        if (mirrorRightGameObject != null)
                        {
                            PickupsMirrorRight.Add(mirrorRightGameObject);
                            SetPickUpFloatCoordinate(mirrorRightGameObject, mapPositionVector);
                        }
                    }
                }

                // Player start tile, used by ResetLevel at every reset.
                if (levelItem == 's')
                {
                    PlayerStartPosX = editorPositionX;
                    PlayerStartPosZ = editorPositionZ;
                }

                // The fruit bonus spot is only recorded here; FruitBonusScript.ActivateBonusType
                // shows the bonus later.
                if (levelItem == 'f')
                {
                    // Position of the fruit bonus
                    FruitBonus.GetComponent<FruitBonusScript>().SetBonusPosition(mapPositionVector);
                }
            }
        }

        // Odd one out is space base, which has these scaffolding structures spread around
        if (LevelData.LevelLayout.LevelType == LevelBuilder.LevelTypes.SpaceBase)
        {
            // Ten scaffolds at random world positions. The int overload of Random.Range excludes
            // its maximum, giving x from -5 to 2, y of -3 or -2, and z from -3 to 6. Each gets a
            // yaw of 0 or 90 degrees, and they are mirrored on wrapped levels like tiles.
            for (int i = 0; i < 10; i++)
            {
                // Generate a random position
                Vector3 position = new Vector3(
                    UnityEngine.Random.Range(-5, 3),
                    UnityEngine.Random.Range(-3, -1),
                    UnityEngine.Random.Range(-3, 7)
                );

                // Generate a random rotation angle based on possibility space
                Quaternion rotation = 
                    (UnityEngine.Random.Range(0, 2) == 0) 
                        ? Quaternion.identity
                        : Quaternion.Euler(0f, 90f, 0f);

                // Instantiate the object
                InstantiateWithLevelMirrors(SpaceBaseScaffold, position, null, 1, rotation);
            }
        }

        // Places the player and spawns the ghosts. On later calls the ghost templates are already
        // inactive, which is why ResetLevel activates each clone.
        ResetLevel();

        // Hide all the templates
        LegoBlockObject.SetActive(false);
        // The templates can only be hidden here, after all cloning above, because a clone of an
        // inactive template would itself start inactive.
        LegoBlockGhostHouse.SetActive(false);
        LegoBlockSpacerObject.SetActive(false);

        PacManParkSpacer.SetActive(false);
        PacManParkWall.SetActive(false);

        SandblockPyramid.SetActive(false);
        SandblockSpacer.SetActive(false);

        JunglyStep.SetActive(false);
        JunglyStepDescender.SetActive(false);
        JunglyStepGhostHouse.SetActive(false);

        IceFortressBlockObject.SetActive(false);
        IceFortressBlockObjectSub1.SetActive(false);
        IceFortressBlockObjectSub2.SetActive(false);
        IceFortressBlockObjectSub3.SetActive(false);

        LibraryBookBlockObject.SetActive(false);
        LibraryLantern.SetActive(false);

        SpaceBasePlatform.SetActive(false);
        SpaceBasePortal.SetActive(false);
        SpaceBaseSatelliteDish.SetActive(false);
        SpaceBaseScaffold.SetActive(false);

        CandyAllsortsRound1.SetActive(false);
        CandyAllsortsRound2.SetActive(false);
        CandyAllsortsSquare1.SetActive(false);
        CandyAllsortsSquare2.SetActive(false);
        CandyLollipop1.SetActive(false);
        CandyLollipop2.SetActive(false);
        CandyChocolate.SetActive(false);

        PickUpDot.SetActive(false);
        PickUpPowerPill.SetActive(false);

        GhostObject.SetActive(false);
        GhostObjectSmall.SetActive(false);

        ScoreTextObject.SetActive(false);

        // The mist and snow objects stay active only on IceFortress levels.
        if (LevelData.LevelLayout.LevelType != LevelBuilder.LevelTypes.IceFortress)
        {
            // Hide the snow, as not an ice level
            IceFortressMist1.SetActive(false);
            IceFortressMist2.SetActive(false);
            Snowfall.SetActive(false);

        }

        // HauntedLibrary is lit only by a light carried by the player. Flat black ambient, no
        // skybox, no reflections and the main light switched off remove every other light source.
        if (LevelData.LevelLayout.LevelType == LevelBuilder.LevelTypes.HauntedLibrary)
        {
            RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
            RenderSettings.ambientLight = Color.black;
            RenderSettings.skybox = null;
            RenderSettings.reflectionIntensity = 0f;

            MainLight.gameObject.SetActive(false);

            // Create a candle light
            GameObject lightObject = new GameObject("PlayerCandleLight")
            {
                transform =
                {
                    parent = PlayerObject.transform,
                    localPosition = new Vector3(0, 1.0f, 0)
                }
            };
            // Warm point light, range 16, intensity 2.2, with soft shadows. Being parented to the
            // player, it travels with them.
            Light candleLight = lightObject.AddComponent<Light>();
            candleLight.type = LightType.Point;
            candleLight.color = new Color(1f, 0.73f, 0.45f);
            candleLight.range = 16.0f;
            candleLight.intensity = 2.2f;
            candleLight.shadows = LightShadows.Soft;

            // The light sits one unit up inside the player. Turning off shadow casting on the
            // player's renderers stops the player's own meshes from shadowing it.
            var renderers = PlayerObject.GetComponentsInChildren<Renderer>();
            foreach (var rend in renderers)
            {
                rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }

        // Hide the in-game menu
        InGameMenu.gameObject.SetActive(false);

        // Level-specific sprites
        Vector3 backBoardScale;
        Vector2 textureScale;
        // Invisible deactivates the backboard and Default keeps its scene material. An unknown
        // type throws, which stops the level from loading.
        switch (LevelData.LevelLayout.BackBoardType)
        {
            case LevelBuilder.BackBoardTypes.Invisible:
                BackBoardObject.SetActive(false);
                break;
            case LevelBuilder.BackBoardTypes.Grass:
                BackBoardObject.SetObjectMaterial(MaterialBackBoardGrass);
                break;
            case LevelBuilder.BackBoardTypes.Water:
                BackBoardObject.SetObjectMaterial(MaterialBackBoardWater);
                break;
            case LevelBuilder.BackBoardTypes.Ice:
                BackBoardObject.SetObjectMaterial(MaterialBackBoardIce);
                break;
            case LevelBuilder.BackBoardTypes.Carpet:
                BackBoardObject.SetObjectMaterial(MaterialBackBoardCarpet);
                break;
            case LevelBuilder.BackBoardTypes.Candy:
                BackBoardObject.SetObjectMaterial(MaterialBackBoardCandy);
                break;
            case LevelBuilder.BackBoardTypes.Space:
                BackBoardObject.SetObjectMaterial(MaterialBackBoardSpace);
                // Starts 5 units below the player. Update_SetPlayerPosition then keeps its x and z
                // on the player.
                BackBoardObject.transform.position = new Vector3(PlayerObject.transform.position.x, -5, PlayerObject.transform.position.z);
                break;
            case LevelBuilder.BackBoardTypes.Default:
                break;
            default:
                throw new Exception($"Unknown BackBoardType: {LevelData.LevelLayout.BackBoardType}");
        }

        // Work out the on-screen size of the backboard, in unit space
        backBoardScale = BackBoardObject.GetComponent<Renderer>().bounds.size;
        // The texture repeat count across the backboard is used with the world bounds below to
        // size one tile.
        textureScale = BackBoardObject.GetComponent<Renderer>().material.mainTextureScale;

        // World units per texture repeat. Bounds 40 units wide with mainTextureScale.x 4 gives 10;
        // a zero scale yields 0 instead of dividing by zero.
        BackboardTileSizeX = textureScale.x != 0
            ? backBoardScale.x / textureScale.x
            : 0f;

        // Credits mode hides the in-game HUD; normal play hides the credits UI instead.
        if (IsInCreditsMode)
        {
            InGameUI.rootVisualElement.style.display = DisplayStyle.None;
        }
        else
        {
            CreditsUI.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Every tile gets either a full block ('#' and 'D') or a spacer block. 'D' adds a second block
    /// half a unit higher, and 'H' adds a ghost-house piece on top of its spacer.
    /// </summary>
    void LoadLevel_AddWall_BlockTown(char levelItem, Vector3 mapPositionVector)
    {
        if ((levelItem == '#') || (levelItem == 'D'))
        {
            InstantiateWithLevelMirrors(LegoBlockObject, mapPositionVector);
        }
        else
        {
            InstantiateWithLevelMirrors(LegoBlockSpacerObject, mapPositionVector);
        }

        if (levelItem == 'D')
        {
            Vector3 positionAbove = mapPositionVector + new Vector3(0, 0.5f, 0);
            InstantiateWithLevelMirrors(LegoBlockObject, positionAbove);
        }

        if (levelItem == 'H')
        {
            InstantiateWithLevelMirrors(LegoBlockGhostHouse, mapPositionVector);
        }
    }

    /// <summary>
    /// Builds one wall cube per wall-like tile. Faces that touch a neighbouring wall are removed,
    /// so only faces bordering paths remain; non-wall tiles get a spacer.
    /// </summary>
    void LoadLevel_AddWall_PacmanPark(char levelItem, Vector3 mapPositionVector, bool wallAtLeft, bool wallAtRight, bool wallAtBottom, bool wallAtTop)
    {
        // Auto-wall the ghost houses
        if (levelItem == 'h')
        {
            // Ghost-house tiles lose all four faces.
            wallAtTop = wallAtRight = wallAtLeft = wallAtBottom = true;
        }

        // Auto-delete the ghost house spawn point, which is walled in on all but one side
        if (levelItem == 'x')
        {
            // The door tile keeps only its bottom face.
            wallAtTop = wallAtLeft = wallAtRight = true;
            wallAtBottom = false;
        }

        if ((levelItem == '#') || (levelItem == 'D') || (levelItem == 'h') || (levelItem == 'H') || (levelItem == 'x'))
        {
            // A scratch copy is edited so the shared template keeps all four faces for the next
            // tile.
            GameObject wallObjectToAdd = Instantiate(PacManParkWall);
            if (wallAtLeft)
            {
                RemoveChild(wallObjectToAdd, "Left");
            }

            if (wallAtRight)
            {
                RemoveChild(wallObjectToAdd, "Right");
            }

            if (wallAtBottom)
            {
                RemoveChild(wallObjectToAdd, "Bottom");
            }

            if (wallAtTop)
            {
                RemoveChild(wallObjectToAdd, "Top");
            }

            // The clones, and their mirrors, are taken from the trimmed scratch copy. RemoveChild
            // deletes children immediately, so the removed faces are already gone when this copy
            // is cloned.
            InstantiateWithLevelMirrors(wallObjectToAdd, mapPositionVector);
            // The scratch copy has served as a template for this tile only.
            Destroy(wallObjectToAdd);
        }
        else
        {
            InstantiateWithLevelMirrors(PacManParkSpacer, mapPositionVector);
        }
    }

    /// <summary>
    /// 'D' and 'H' get a plain pyramid and '#' a blue one. Any other non-space character gets a
    /// spacer with its own material, and ' ' gets nothing.
    /// </summary>
    void LoadLevel_AddWall_Sandbox(char levelItem, Vector3 mapPositionVector)
    {
        if ((levelItem == 'D') || (levelItem == 'H'))
        {
            InstantiateWithLevelMirrors(SandblockPyramid, mapPositionVector);
        }
        else if (levelItem == '#')
        {
            InstantiateWithLevelMirrors(SandblockPyramid, mapPositionVector, MaterialSandblockPyramidBlue);
        }
        else if (levelItem != ' ')
        {
            InstantiateWithLevelMirrors(SandblockSpacer, mapPositionVector, MaterialSandblockSpacer);
        }
    }

    /// <summary>
    /// Wall characters '#', 'D' and 'H' get no geometry, so walls show as gaps between steps. 'h'
    /// gets a ghost-house step, ',' a step plus a descender, and everything else, spaces included,
    /// a plain step.
    /// </summary>
    void LoadLevel_AddWall_JunglySteps(char levelItem, Vector3 mapPositionVector)
    {
        if ((levelItem != 'D') && (levelItem != '#') && (levelItem != 'H'))
        {
            if (levelItem == 'h')
            {
                InstantiateWithLevelMirrors(JunglyStepGhostHouse, mapPositionVector);
            }
            else if (levelItem == ',')
            {
                InstantiateWithLevelMirrors(JunglyStep, mapPositionVector);
                InstantiateWithLevelMirrors(JunglyStepDescender, mapPositionVector);
            }
            else
            {
                InstantiateWithLevelMirrors(JunglyStep, mapPositionVector);
            }
        }
    }

    /// <summary>
    /// Wall tiles get an ice block half a unit below the grid at scale 1.5. Ghost-house and door
    /// tiles get a smaller 0.4 block at the same height, and other tiles get nothing.
    /// </summary>
    void LoadLevel_AddWall_IceFortress(char levelItem, Vector3 mapPositionVector)
    {
        if ((levelItem == '#') || (levelItem == 'D') || (levelItem == 'H'))
        {
            // Create a floor at y=-0.5
            InstantiateWithLevelMirrors(IceFortressBlockObject, mapPositionVector + new Vector3(0f, -0.5f, 0f), null, 1.5f);
        }

        // The scale reaches IceblockScript.SetObject through InstantiateWithLevelMirrors.
        if ((levelItem == 'h') || (levelItem == 'x'))
        {
            // Create a floor at y=-0.5, smaller in size (like a raised platform)
            InstantiateWithLevelMirrors(IceFortressBlockObject, mapPositionVector + new Vector3(0f, -0.5f, 0f), null, 0.4f);
        }
    }

    /// <summary>
    /// A random rotation is drawn for every tile but used only for wall book blocks. The yaw is a
    /// multiple of 90 degrees plus -10 to 9 degrees of jitter, with an optional 180-degree roll
    /// about x and an optional 90-degree turn about z.
    /// </summary>
    void LoadLevel_AddWall_HauntedLibrary(char levelItem, Vector3 mapPositionVector)
    {
        // Random rotation, supporting 3D
        Quaternion randomRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0, 4) * 90 + UnityEngine.Random.Range(-10, 10), Vector3.up);
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            randomRotation = randomRotation * Quaternion.AngleAxis(180, Vector3.right);
        }
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            randomRotation = randomRotation * Quaternion.AngleAxis(90, Vector3.forward);
        }

        if ((levelItem == '#') || (levelItem == 'D') || (levelItem == 'H'))
        {
            // Book blocks sit 0.2 below the grid plane, with the random rotation.
            InstantiateWithLevelMirrors(LibraryBookBlockObject, mapPositionVector + new Vector3(0f, -0.2f, 0f), null, 1, randomRotation);
        }

        if (levelItem == 'D')
        {
            InstantiateWithLevelMirrors(LibraryLantern, mapPositionVector + new Vector3(0f, 1f, 0f));
        }

        // Ghost-house and door tiles get an unrotated book block lower down, at -0.7.
        if ((levelItem == 'h') || (levelItem == 'x'))
        {
            InstantiateWithLevelMirrors(LibraryBookBlockObject, mapPositionVector + new Vector3(0f, -0.7f, 0f));
        }
    }

    /// <summary>
    /// Wall tiles '#' and 'H' get no object. Every path tile gets a platform clone trimmed to its
    /// surroundings, which the walls show through.
    /// </summary>
    void LoadLevel_AddWall_SpaceBase(char levelItem, Vector3 mapPositionVector, bool wallAtLeft, bool wallAtRight, bool wallAtBottom, bool wallAtTop)
    {
        if ((levelItem == '#') || (levelItem == 'H'))
        {
            // Walls and other spacer blocks are physical
        }
        else if (levelItem == 'D')
        {
            // Add the rotating satellite dish
            InstantiateWithLevelMirrors(SpaceBaseSatelliteDish, mapPositionVector);
        }
        else if ((levelItem == 'h') || (levelItem == 'x'))
        {
            // Ghost house or ghost house entrance
            GameObject currentPlatform = Instantiate(SpaceBasePlatform);

            // The door 'x' keeps its bottom edge; house tiles 'h' lose it too. Both lose the top
            // edge and all corners.
            if (levelItem == 'h')
            {
                RemoveChild(currentPlatform, "EdgeBottom");
            }

            RemoveChild(currentPlatform, "EdgeTop");

            RemoveChild(currentPlatform, "CornerBottomLeft");
            RemoveChild(currentPlatform, "CornerBottomRight");
            RemoveChild(currentPlatform, "CornerTopLeft");
            RemoveChild(currentPlatform, "CornerTopRight");

            InstantiateWithLevelMirrors(currentPlatform, mapPositionVector);

            if (levelItem == 'h')
            {
                InstantiateWithLevelMirrors(SpaceBasePortal, mapPositionVector + new Vector3(-0.295f, -0.4f, 0.4f));
            }

            Destroy(currentPlatform);
        }
        else
        {
            // It's a standard space base platform tile
            GameObject currentPlatform = Instantiate(SpaceBasePlatform);
            // Edges stay on sides facing a wall. A corner stays only when both of its adjoining
            // sides are open: with a wall on the left only, EdgeLeft remains, both left corners
            // go, and both right corners stay.
            if (!wallAtLeft)
            {
                RemoveChild(currentPlatform, "EdgeLeft");
            }

            if (!wallAtRight)
            {
                RemoveChild(currentPlatform, "EdgeRight");
            }

            if (!wallAtBottom)
            {
                RemoveChild(currentPlatform, "EdgeBottom");
            }

            if (!wallAtTop)
            {
                RemoveChild(currentPlatform, "EdgeTop");
            }

            if (wallAtLeft | wallAtBottom)
            {
                RemoveChild(currentPlatform, "CornerBottomLeft");
            } 

            if (wallAtRight | wallAtBottom)
            {
                RemoveChild(currentPlatform, "CornerBottomRight");
            }

            if (wallAtLeft | wallAtTop)
            {
                RemoveChild(currentPlatform, "CornerTopLeft");
            }

            if (wallAtRight | wallAtTop)
            {
                RemoveChild(currentPlatform, "CornerTopRight");
            }

            InstantiateWithLevelMirrors(currentPlatform, mapPositionVector);
            Destroy(currentPlatform);

        }
    }

    /// <summary>
    /// The product rotation flips 0 or 180 degrees about the left axis, then adds a yaw of -15 to
    /// 15 degrees. Only the square candies use it.
    /// </summary>
    void LoadLevel_AddWall_Candyland(char levelItem, Vector3 mapPositionVector)
    {
        Quaternion productRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0, 2) * 180, Vector3.left);
        productRotation *= Quaternion.AngleAxis(UnityEngine.Random.Range(-15f, 15f), Vector3.up);

        if (levelItem == '#')
        {
            // Add some candy
            GameObject candyToSpawn = null;
            bool useProductRotation = false;

            // The int Random.Range(0, 4) yields 0 to 3, so one case always assigns candyToSpawn.
            switch (UnityEngine.Random.Range(0, 4))
            {                
                case 0:
                    candyToSpawn = CandyAllsortsRound1;
                    break;
                case 1:
                    candyToSpawn = CandyAllsortsRound2;
                    break;
                case 2:
                    candyToSpawn = CandyAllsortsSquare1;
                    useProductRotation = true;
                    break;
                case 3:
                    candyToSpawn = CandyAllsortsSquare2;
                    useProductRotation = true;
                    break;                
            }

            // Round candies pass a null rotation, which InstantiateWithLevelMirrors turns into
            // identity.
            InstantiateWithLevelMirrors(candyToSpawn, mapPositionVector + new Vector3(0f, -0.2f, 0f), null, 1f, useProductRotation ? productRotation : null);
        }

        if (levelItem == 'D')
        {
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                InstantiateWithLevelMirrors(CandyLollipop1, mapPositionVector + new Vector3(0f, 0f, 0f));
            }
            else
            {
                InstantiateWithLevelMirrors(CandyLollipop2, mapPositionVector + new Vector3(0f, 0f, 0f));
            }
        }

        // Ghost-house, house-wall and door tiles all get a chocolate piece; other characters may
        // get nothing.
        if ((levelItem == 'H') || (levelItem == 'h') || (levelItem == 'x'))
        {
            InstantiateWithLevelMirrors(CandyChocolate, mapPositionVector + new Vector3(0f, 0f, 0f));
        }
    }

    // Adds the object, usually a wall, with its mirror images for levels that are wrapped left-to-right
    (GameObject currentGameObject, GameObject mirrorLeftGameObject, GameObject mirrorRightGameObject) InstantiateWithLevelMirrors(GameObject objectToInstantiate, Vector3 mapPositionVector, Material material = null, float scale = 1, Quaternion? rotation = null)
    {
        GameObject currentGameObject;
        GameObject mirrorLeftGameObject = null;
        GameObject mirrorRightGameObject = null;
        
        // Ensure that rotation is default identity if not provided
        if (!rotation.HasValue)
        {
            // Assuming Quaternion.identity is the appropriate default
            rotation = Quaternion.identity;
        }

        // These hold the random look chosen for the main copy, so both mirrors can be given the
        // same one.
        Material legobrickrandomMaterial = null;
        int randomBlockIndex = 0;

        // Add the requested object
        currentGameObject = Instantiate(objectToInstantiate);
        currentGameObject.transform.position = mapPositionVector;
        currentGameObject.transform.rotation = rotation.Value;
        LegoBlockScript legoBlockScript = currentGameObject.GetComponent<LegoBlockScript>();
        if (legoBlockScript != null)
        {
            // With null, the block script picks the material itself and returns it; the same
            // material is handed to the mirrors below.
            legobrickrandomMaterial = legoBlockScript.SetMaterial(null);
        }
        IceblockScript iceScript = currentGameObject.GetComponent<IceblockScript>();
        if (iceScript != null)
        {
            // The index returned for the main copy is passed to both mirrors, so all three ice
            // blocks match.
            randomBlockIndex = iceScript.SetObject(-1, scale);
        }

        // Assign a material, if required
        if (material != null)
        {
            // An explicit material is applied after the script setup, so it overrides whatever the
            // scripts chose.
            currentGameObject.SetObjectMaterial(material);
        }

        if (LevelData.LevelLayout.IsWrapped)
        {
            // Add mirror images, which will help with things wrapping co ordinates left-to-right
            mirrorLeftGameObject = Instantiate(objectToInstantiate);
            // Mirrors sit exactly one level width left and right. With width 28, a tile at x = -13
            // gets copies at -41 and 15, so geometry is already in place beyond either edge when
            // the player wraps.
            mirrorLeftGameObject.transform.position = mapPositionVector + new Vector3(-LevelData.LevelLayout.LevelWidth, 0f, 0f);
            mirrorLeftGameObject.transform.rotation = rotation.Value;

            mirrorRightGameObject = Instantiate(objectToInstantiate);
            mirrorRightGameObject.transform.position = mapPositionVector + new Vector3(LevelData.LevelLayout.LevelWidth, 0f, 0f);
            mirrorRightGameObject.transform.rotation = rotation.Value;

            // Whether the main copy had these scripts decides whether the mirrors are set up,
            // since all three come from the same source object.
            if (legoBlockScript != null)
            {
                legoBlockScript = mirrorLeftGameObject.GetComponent<LegoBlockScript>();
                legoBlockScript.SetMaterial(legobrickrandomMaterial);

                legoBlockScript = mirrorRightGameObject.GetComponent<LegoBlockScript>();
                legoBlockScript.SetMaterial(legobrickrandomMaterial);
            }

            if (iceScript != null)
            {
                iceScript = mirrorLeftGameObject.GetComponent<IceblockScript>();
                iceScript.SetObject(randomBlockIndex, scale); //resets the pallet based on pre-set number

                iceScript = mirrorRightGameObject.GetComponent<IceblockScript>();
                iceScript.SetObject(randomBlockIndex, scale); //resets the pallet based on pre-set number
            }

            if (material != null)
            {
                mirrorLeftGameObject.SetObjectMaterial(material);
                mirrorRightGameObject.SetObjectMaterial(material);
            }
        }

        // On unwrapped levels both mirror entries are null, which callers check before use.
        return (currentGameObject, mirrorLeftGameObject, mirrorRightGameObject);
    }

    void SetPickUpFloatCoordinate(GameObject PickUpObject, Vector3 mapPosition)
    {
        // The world position of the tile centre is cast to int, with whole-number offsets giving
        // whole coordinates.
        PickUpObject.GetComponent<PickupScript>().SetFloatCoordinate((int)mapPosition.x, (int)mapPosition.z);
    }

    void ResetLevel()
    {
        // The start position is in grid units; the level offsets are applied only when the
        // transform is written.
        PlayerPositionVector = new Vector3(PlayerStartPosX, 0, PlayerStartPosZ);
        BackboardXOffset = 0;

        // Undoes the shrink from the death sequence.
        PlayerObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        PlayerObject.SetActive(true);
        _playerScript.ResetJump();

        // Destroy any remaining ghosts
        foreach (GameObject currentObject in Ghosts)
        {
            // Ghosts are rebuilt from scratch, so any eaten or frightened state from the last life
            // is dropped.
            Destroy(currentObject);
        }
        Ghosts.Clear();

        // Set the ghosts present
        List<GhostScript.GhostNames> ghostNamesToAdd = new List<GhostScript.GhostNames>
        {
            GhostScript.GhostNames.Blinky,
            GhostScript.GhostNames.Pinky,
            GhostScript.GhostNames.Inky,
            GhostScript.GhostNames.Clyde,
        };

        // Sue and the Funky ghosts come only together, with FunkyCount Funkies (zero adds none).
        // Spunky is independent of both.
        if (LevelData.SuePresent)
        {
            ghostNamesToAdd.Add(GhostScript.GhostNames.Sue);
            for (int i = 0; i < LevelData.FunkyCount; i++)
            {
                ghostNamesToAdd.Add(GhostScript.GhostNames.Funky);
            }
        }

        if (LevelData.SpunkyPresent)
        {
            ghostNamesToAdd.Add(GhostScript.GhostNames.Spunky);
        }

        // Add the ghosts
        foreach (GhostScript.GhostNames currentGhostName in ghostNamesToAdd)
        {
            // Create an object of the relevant type
            GameObject currentObject = Instantiate((currentGhostName == GhostScript.GhostNames.Funky) ? GhostObjectSmall : GhostObject);
            // The templates are inactive after LoadLevel, so each clone must be activated.
            // InitialiseGhost places every ghost on the door tile.
            currentObject.SetActive(true);
            currentObject.GetComponent<GhostScript>().InitialiseGhost(currentGhostName, GhostStartPosX, GhostStartPosZ);
            Ghosts.Add(currentObject);
        }

        // One ghost pass writes the new ghosts' transforms before the first frame draws.
        Update_MoveGhosts();

        // Play starts after a 2-second freeze, and the round text stays for 5 seconds.
        FreezeTime = 2f;
        LevelNumberTextTime = 5f;

        // Extend
        LevelTime = 0f;
        // With LevelTime back at zero, IsScatterMode is true again for the first 4 seconds after
        // every reset.
        ExtendTextTime = 0f;
        FrightenedTime = 0f;
        FrightenedEatenCount = 0;
        PlayerDied = false;
        PlayerDiedTime = 0f;
        // The player always restarts heading left.
        PlayerMovementVector = new Vector3(-1f, 0f, 0f);

        // Stop any sound effects
        audioSourceEffects.Stop();

        // Play the audio clip with a delay
        if (GameState.PlayerLives > 0)
        {
            // Restarts music that SetPlayerDied paused. Music plays only while lives remain, so
            // the game-over reset stays silent.
            audioSourceMusic.PlayDelayed(0.5f);
        }

        if (IsInCreditsMode)
        {
            // Credits mode starts moving at once.
            FreezeTime = 0;
        }
    }

    void MoveToNextLevel()
    {
        // Move to new level
        GameState.CurrentLevel++;
        LevelBuilder.GetLevelData(GameState.CurrentLevel);

        // Levels 1 to 8 go through the intermission scene; beyond that the PacZania scene is
        // loaded.
        if (GameState.CurrentLevel <= 8)
        {
            // Done level
            SceneManager.LoadScene("IntermissionScene");
        }
        else
        {
            // Loop back to first level
            SceneManager.LoadScene("PacZaniaScene");
        }
    }

    // Update is called once per frame
    void Update()
    {
        // In credits mode, any key, mouse button or bound action returns to the title.
        if (IsInCreditsMode && WasAnyKeyOrButtonPressedThisFrame())
        {
            SceneManager.LoadScene("TitleScene");
            return;
        }

        // Popup text
        if (MusicOpacity > 0)
        {
            update_MusicText();
        }

        // Counts up only while no lives remain; after 8 seconds the title scene is loaded.
        if (GameState.PlayerLives == 0)
        {
            GameOverTime += Time.deltaTime;
            if (GameOverTime > 8)
            {
                // Game over time elapsed? Transition to title screen.
                SceneManager.LoadScene("TitleScene");
            }
        }

        if (inputActionPause.WasPressedThisFrame() ||
            inputActionQuitGame.WasPressedThisFrame())
        {
            // Pausing is ignored during a freeze or while the death sequence runs.
            if ((FreezeTime <= 0) && (!PlayerDied))
            {
                PauseGame();
            }
        }

        // Rotate the backboard manually depending on what type it is
        if (LevelData.LevelLayout.LevelType == LevelBuilder.LevelTypes.SpaceBase)
        {
            // Turns the backboard at one degree per second about world y. This runs before the
            // pause check, so it keeps turning while paused.
            BackBoardObject.transform.Rotate(0f, 1 * Time.deltaTime, 0, Space.World);
        }

        // While paused, timers, movement and the death sequence all stand still; only the camera
        // updates.
        if (GamePaused)
        {
            // It's all about where the camera is, as everything else stops
            Update_MoveCamera();
            return;
        }

        // LevelTime keeps running during the death sequence, which matters only for IsScatterMode.
        LevelTime += Time.deltaTime;

        // The player has died
        if (PlayerDied)
        {
            Update_PlayerDied(); // Keep updating the player death sequence until the next level starts
            Update_MoveCamera(); // Keep updating the camera position
            return;
        }

        // The label blinks every half second: at 4.9 s, (int)(9.8) is 9, odd, so it is blank; at
        // 4.2 s it is 8, even, so the text shows.
        if (ExtendTextTime > 0)
        {
            ExtendTextTime -= Time.deltaTime;
            if (ExtendTextTime <= 0)
            {
                ExtendTextTime = 0;
                ShowInfoLabelText("");
            }
            else if ((int)(ExtendTextTime * 2) % 2 == 0)
            {
                ShowInfoLabelText("! E X T E N D !");
            }
            else
            {
                ShowInfoLabelText("");
            }
        }

        if (LevelNumberTextTime > 0)
        {
            LevelNumberTextTime -= Time.deltaTime;
            // The round text is cleared only if it is still on screen when its 5 seconds run out.
            if ((LevelNumberTextTime <= 0) & (LevelNumberTextDisplayed))
            {
                ShowLevelNumber(false);
            }
        }

        // The freeze suspends everything below, including the next-level check.
        if (FreezeTime > 0)
        {
            FreezeTime -= Time.deltaTime;
        }
        else
        {
            // Check whether we've just moved to a new level
            if ((Pickups.Count == 0) && (!IsInCreditsMode))
            {
                // Move to new levels
                MoveToNextLevel();
                
                // RoundClear sets a 10-second freeze, so this check fires once that freeze ends.
                // Returning skips the position and camera updates while the next scene loads.
                return;
            }
            else
            { 
                // With no lives left, input and pickups stop, but the ghosts below keep moving.
                if (GameState.PlayerLives > 0)
                {
                    // Later checks overwrite earlier ones, so when several keys are held, Right
                    // beats Left, Left beats Down and Down beats Up. With no key held the vector
                    // stays zero and the current direction continues.
                    Vector3 desiredMovementVector = Vector3.zero;
                    bool jump = false;

                    if (inputActionUp.IsPressed())
                    {
                        desiredMovementVector = new Vector3(0f, 0f, 1f);
                    }

                    if (inputActionDown.IsPressed())
                    {
                        desiredMovementVector = new Vector3(0f, 0f, -1f);
                    }

                    if (inputActionLeft.IsPressed())
                    {
                        desiredMovementVector = new Vector3(-1f, 0f, 0f);
                    }

                    if (inputActionRight.IsPressed())
                    {
                        desiredMovementVector = new Vector3(1f, 0f, 0f);
                    }

                    if (inputActionJump.IsPressed())
                    {
                        jump = true;
                    }

                    // The player moves before pickups are tested, so a pickup is taken on the same
                    // frame the player reaches it.
                    Update_MovePlayer(desiredMovementVector, jump);
                    Update_CollectPickUps();
                }

                // Handle any power pill time left, also running the ghost AI (so they don't leap to chase when power pill runs out) but only if the player isn't dying
                if (FrightenedTime > 0)
                {
                    // PowerPillEnd runs on the frame the countdown crosses zero, not on frames
                    // where it was already zero.
                    FrightenedTime -= Time.deltaTime;
                    if (FrightenedTime <= 0)
                    {
                        PowerPillEnd();
                    }
                }
                // Runs on every unfrozen frame, including after the game is over.
                Update_MoveGhosts();
            }
        }

        // Also runs during freezes, so the player transform, backboard and light stay in step with
        // the grid position.
        Update_SetPlayerPosition();
        Update_MoveCamera();
    }

    void Update_MovePlayer(Vector3 desiredMovementVector, bool jump)
    {
		// Clear the force-reverse flag
		bool forceReverse = false;

		// Check if the player is reversing direction
		if (desiredMovementVector == -PlayerMovementVector) // Reverse
		{
            // On most levels a reversal takes effect mid-tile at once. On ice, the player keeps
            // sliding the old way and only the model turns, through forceReverse.
            if (LevelData.LevelLayout.LevelType == LevelBuilder.LevelTypes.IceFortress)
            {
                // Cancel movement on ice stages if trying to reverse direction
                desiredMovementVector = Vector3.zero;

                // Force a reverse
                forceReverse = true;
            }
            else
            {
                // Work out our actual new movement vector (because the ice levels need to be able to cancel this out)
                PlayerMovementVector = desiredMovementVector;
                PlayerFacingVector = PlayerMovementVector;

                // Cancel out movement, so that we don't change direction requests.
                desiredMovementVector = Vector3.zero;
            }
        }

		// Store old player vector
		int oldPlayerPositionWholeXCoord = (int)System.Math.Floor(PlayerPositionVector.x);
		// Floor changes exactly when a whole-number line is crossed. Moving left from x = 5.02 to
		// 4.98 changes it from 5 to 4, which counts as entering a new tile even though the nearest
		// centre is still 5.
		int oldPlayerPositionWholeZCoord = (int)System.Math.Floor(PlayerPositionVector.z);

		// Update player vector
		Vector3 desiredPositionDelta = PlayerSpeed * Time.deltaTime * PlayerMovementVector * (GameState.SpeedUpActive ? 1.25f : 1.0f);
        PlayerPositionVector += desiredPositionDelta;

		// Check if the player is moving to a different tile
		int newPlayerPositionWholeXCoord = (int)System.Math.Floor(PlayerPositionVector.x);
		int newPlayerPositionWholeZCoord = (int)System.Math.Floor(PlayerPositionVector.z);

        // Check if the player moved into a different tile, or if the direction has changed, even on the same tile
        bool changedTile = false;
        // A stopped player counts as changing tile every frame, so a new direction can be taken
        // from rest.
        if ((newPlayerPositionWholeXCoord != oldPlayerPositionWholeXCoord) || 
            (newPlayerPositionWholeZCoord != oldPlayerPositionWholeZCoord) ||
            (PlayerMovementVector == Vector3.zero))
        {
            changedTile = true;

            if (PlayerMovementVector != Vector3.zero)
            {
                // Check for wrapping conditions
                int currentTilePlayerPositionXCoord = (int)Mathf.Round(PlayerPositionVector.x);
                // Rounding gives the tile whose centre is nearest, which is the tile used for wrap
                // and wall checks.
                int currentTilePlayerPositionZCoord = (int)Mathf.Round(PlayerPositionVector.z);

                // With width 28, x = -0.6 rounds to -1 and becomes 27.4, and the backboard offset
                // grows by 28. Leaving past the right edge does the reverse.
                if (currentTilePlayerPositionXCoord < 0)
                {
                    PlayerPositionVector = new Vector3(PlayerPositionVector.x + LevelData.LevelLayout.LevelWidth, PlayerPositionVector.y, PlayerPositionVector.z);
                    BackboardXOffset += LevelData.LevelLayout.LevelWidth;
                }
                if (currentTilePlayerPositionXCoord >= LevelData.LevelLayout.LevelWidth)
                {
                    PlayerPositionVector = new Vector3(PlayerPositionVector.x - LevelData.LevelLayout.LevelWidth, PlayerPositionVector.y, PlayerPositionVector.z);
                    BackboardXOffset -= LevelData.LevelLayout.LevelWidth;
                }

                // Check the player hit a tile in the direction they were moving in
                int nextTilePlayerPositionXCoord = currentTilePlayerPositionXCoord + (int)PlayerMovementVector.x;
                int nextTilePlayerPositionZCoord = currentTilePlayerPositionZCoord + (int)PlayerMovementVector.z;

                // GetLevelItemAt reports '#' off the map on unwrapped levels, so the player stops
                // at an open edge there.
                char nextLevelItemType = GetLevelItemAt(nextTilePlayerPositionXCoord, nextTilePlayerPositionZCoord);

                if (IsWall(nextLevelItemType))
                {
                    PlayerMovementVector = Vector3.zero;
                    desiredPositionDelta = Vector3.zero;
                    // The player is snapped to the tile centre; y is overwritten from the jump
                    // height at the end of this method.
                    PlayerPositionVector = new Vector3(currentTilePlayerPositionXCoord, 0, currentTilePlayerPositionZCoord);
                }
            }
        }

		// Set the direction of travel if the player is on a tile with a path
		if (changedTile && desiredMovementVector != Vector3.zero)
        {
            // Turning only happens on a tile-change frame. In the 5.02 to 4.98 example the rounded
            // tile is x = 5, so Up tests (5, z + 1), and if that tile is open the player turns
            // there with x snapped back to 5.
            int currentTilePlayerPositionXCoord = (int)Mathf.Round(PlayerPositionVector.x);
            int currentTilePlayerPositionZCoord = (int)Mathf.Round(PlayerPositionVector.z);
            int desiredMovementTilePositionXCoord = currentTilePlayerPositionXCoord + (int)desiredMovementVector.x;
			int desiredMovementTilePositionZCoord = currentTilePlayerPositionZCoord + (int)desiredMovementVector.z;

			char levelItem = GetLevelItemAt(desiredMovementTilePositionXCoord, desiredMovementTilePositionZCoord);
			if (!IsWall(levelItem))
			{
				PlayerMovementVector = desiredMovementVector;
				PlayerFacingVector = PlayerMovementVector;
				// The axis across the new direction is snapped to a whole tile, keeping the player
				// on grid lines after turns.
				if (PlayerMovementVector.x == 0f)
					PlayerPositionVector.x = (int)Mathf.Round(PlayerPositionVector.x);
				else
					PlayerPositionVector.z = (int)Mathf.Round(PlayerPositionVector.z);
			}
		}

        // Turn the player to face the direction of travel
        Vector3 finalFacingVector = -PlayerMovementVector;

        // The model is turned to face against travel. On an ice reversal, that target is flipped
        // so the model faces the way it is still sliding.
        if (forceReverse)
        {
            finalFacingVector = -finalFacingVector;
        }

		if (finalFacingVector != Vector3.zero)
		{
			Quaternion lookRotation = Quaternion.LookRotation(finalFacingVector, Vector3.up);
			// Each frame covers 20 × deltaTime of the remaining turn: about a third at 60 fps,
			// with the full rotation once the factor reaches 1.
			PlayerObject.transform.rotation = Quaternion.Slerp(PlayerObject.transform.rotation, lookRotation, 20 * Time.deltaTime);
		}

        // Now consider jumping
        if (!_playerScript.PlayerIsJumping && jump)
        {
            // Start a jump
            _playerScript.Jump(LevelData.LevelLayout.LevelType);
            // Jump is only passed in while lives remain, and a jump cannot restart until
            // PlayerIsJumping clears.
            audioSourceEffects.PlayOneShot(SoundClip_Jump, 1.0f);
        }

        // Update the player's Y position
        PlayerPositionVector.y = _playerScript.CurrentJumpHeight;
    }

    void Update_SetPlayerPosition()
    {
        PlayerObject.transform.position = PlayerPositionVector - new Vector3(LevelXOffset, 0f, LevelZOffset);    // The xOffset and zOffset are to shift the world so that the world's middle is at (0,0,0)
        // Space and Water backboards follow the player in x and z but keep their own height.
        if ((LevelData.LevelLayout.BackBoardType == LevelBuilder.BackBoardTypes.Space) || (LevelData.LevelLayout.BackBoardType == LevelBuilder.BackBoardTypes.Water))
        {
            BackBoardObject.transform.position = new Vector3(PlayerObject.transform.position.x, BackBoardObject.transform.position.y, PlayerObject.transform.position.z);
        }
        if (LevelData.LevelLayout.BackBoardType == LevelBuilder.BackBoardTypes.Candy)
        {
            // Ensure that the backboard travels at the same overall distance
            // every time it wraps around.

            while (BackboardXOffset >= BackboardTileSizeX)
            {
                // The offset is reduced into [0, BackboardTileSizeX). With a 10-unit tile, an
                // offset of 28 becomes 8 and -28 becomes 2, so each wrap shifts the texture by a
                // whole-number step of repeats.
                BackboardXOffset -= BackboardTileSizeX;
            }
            while (BackboardXOffset < 0)
            {
                BackboardXOffset += BackboardTileSizeX;
            }

            BackBoardObject.transform.position = new Vector3(BackboardXOffset, BackBoardObject.transform.position.y, BackBoardObject.transform.position.z);
        }
        // The main light tracks the player in x and z at a fixed height.
        MainLight.transform.position = new Vector3(PlayerObject.transform.position.x, MainLight.transform.position.y, PlayerObject.transform.position.z);
    }

    // Process pickup character at player's current position
    void Update_CollectPickUps()
    {
		// Can't get power pills or fruit while jumping
		if (_playerScript.PlayerIsJumping)
		{
			// A jumping player cannot collect dots, pills or the bonus, and the round-clear check
			// is skipped for that frame.
			return;
		}

		// The bonus script supplies both the bonus timing calls and its position.
		FruitBonusScript bonusScript = FruitBonus.GetComponent<FruitBonusScript>();

		// Get count of pickups at the start of this call
		int startingPickupsCount = Pickups.Count;

		// Check for pickups that can give bonus points
		foreach (GameObject pickupObject in Pickups)
		{
			// The cheap 3-unit box test filters most pickups before the exact XZ distance, which
			// must be under 0.1 world units.
			if ((Mathf.Abs(pickupObject.transform.position.x - PlayerObject.transform.position.x) < 3.0f) && (Mathf.Abs(pickupObject.transform.position.z - PlayerObject.transform.position.z) < 3.0f))
			{
				float distanceToPlayer = Vector2.Distance(new Vector2(pickupObject.transform.position.x, pickupObject.transform.position.z), new Vector2(PlayerObject.transform.position.x, PlayerObject.transform.position.z));
				if (distanceToPlayer < 0.1)
				{
					if (pickupObject.tag == Tag_PowerPill)
					{
						// Power pills add to their own count, start 9 seconds of frightened mode
						// and give 300 points.
						PickupCountPowerPills++;
						PowerPillStart(9);
						PlayerScoreIncrement(300);
						audioSourceEffects.PlayOneShot(SoundClip_PickupPowerPill, 1.0f);
					}
                    else
                    {
                        // Dots give 60 points.
                        PickupCountDots++;
                        PlayerScoreIncrement(60);
                        audioSourceEffects.PlayOneShot(SoundClip_PickupDot, 1.0f);

                        // Do we need to respawn a bonus because we've hit the right number of counted dots?
                        if (PickupCountDots == 15)
                        {
                            // The regular bonus appears on the 15th dot eaten in this scene.
                            bonusScript.ActivateBonusType(15, LevelData.RegularBonusItem);
                            audioSourceEffects.PlayOneShot(SoundClip_FruitAppears, 1.0f);
                        }

                        // At the level's special dot count, SpecialBonusItem1 is chosen if any
                        // power pill has been eaten in this scene so far, and SpecialBonusItem2
                        // otherwise.
                        if (PickupCountDots == LevelData.DotsForSpecialBonusItem)
                        {
                            if (PickupCountPowerPills > 0)
                            {
                                bonusScript.ActivateBonusType(15, LevelData.SpecialBonusItem1);
                                audioSourceEffects.PlayOneShot(SoundClip_FruitAppears, 1.0f);
                            }
                            else
                            {
                                bonusScript.ActivateBonusType(15, LevelData.SpecialBonusItem2);
                                audioSourceEffects.PlayOneShot(SoundClip_FruitAppears, 1.0f);
                            }
                        }
                    }

					// The index is read before removal; the mirror lists use the same index
					// because all three were filled in the same order.
					int index = Pickups.IndexOf(pickupObject);
					Pickups.RemoveAt(index);
					Destroy(pickupObject);

					// The mirror lists are non-empty only on wrapped levels.
					if (PickupsMirrorLeft.Count > 0)
					{
						Destroy(PickupsMirrorLeft[index]);
						PickupsMirrorLeft.RemoveAt(index);
					}
					if (PickupsMirrorRight.Count > 0)
					{
						Destroy(PickupsMirrorRight[index]);
						PickupsMirrorRight.RemoveAt(index);
					}
					// Leaving the loop straight after changing Pickups avoids continuing a foreach
					// over a modified list, which throws; at most one pickup is taken per frame.
					break;
				}
			}
		}

		// Check whether we need to clear the bonus
		FruitBonusScript.BonusDetails bonusItemToGive = bonusScript.GetCurrentBonusDetails();
		// A non-null result means a bonus is currently on the field.
		if (bonusItemToGive != null)
		{
			Vector3 bonusPos = bonusScript.GetBonusPosition();
			if ((Mathf.Abs(bonusPos.x - PlayerObject.transform.position.x) < 3.0f) && (Mathf.Abs(bonusPos.z - PlayerObject.transform.position.z) < 3.0f))
			{
				float distanceToPlayer = Vector2.Distance(new Vector2(bonusPos.x, bonusPos.z), new Vector2(PlayerObject.transform.position.x, PlayerObject.transform.position.z));
				// The bonus is taken within 0.2 world units, a wider radius than pickups.
				// Collecting it freezes play for one second.
				if (distanceToPlayer < 0.2)
				{
					// Give the player whatever special bonus it gave, and stop the
					// game from running for a second while celebrating
					FreezeTime = 1f;

					// The score label rises and a floating score text appears at the player.
					PlayerScoreIncrement(bonusItemToGive.Score);
					ShowScoreText(PlayerObject.transform.position, bonusItemToGive.Score);
                    audioSourceEffects.PlayOneShot(SoundClip_PickupPowerPill, 1.0f);

                    switch (bonusItemToGive.BonusType)
                    {
						// SpeedUp lasts until PowerPillEnd or death clears it. ScoreUp lasts until
						// death and also starts a one-second frightened period, so ghosts reverse
						// and ScoreUp scoring applies.
						case FruitBonusScript.BonusTypes.SpeedUpPellet:
							GameState.SpeedUpActive = true;
							break;
						case FruitBonusScript.BonusTypes.ScoreUpPellet:
							GameState.ScoreUpActive = true;
							PowerPillStart(1);
							break;
					}

					// Drop the special bonus and finish
					bonusScript.CollectBonus();
				}
			}
		}

		// Check whether we picked up the "last" pickup
		if ((startingPickupsCount > 0) && (Pickups.Count == 0) && !PlayerDied)
		{
			// Level Cleared
			RoundClear();
		}
	}

    /// <summary>
    /// Called only from Update_CollectPickUps when that frame took the last pickup and the player
    /// is not dying. After the 10-second freeze, Update finds Pickups empty and calls
    /// MoveToNextLevel.
    /// </summary>
    void RoundClear()
    {
        audioSourceMusic.Stop();
        audioSourceEffects.Stop();
        audioSourceEffects.PlayOneShot(SoundClip_Applause);

        FreezeTime = 10f;
        ShowInfoLabelText("ROUND CLEAR!");
    }

    /// <summary>
    /// Timing of the death sequence: a 1-second pause, then about 2 seconds of shrinking and
    /// spinning, then at 4 seconds a life is taken. The level resets or, with no lives left,
    /// game-over handling in Update takes over.
    /// </summary>
    void Update_PlayerDied()
    {
        PlayerDiedTime += Time.deltaTime;

        // Scale shrinks by 0.5 per second and the model spins at 450 degrees per second, so scale
        // reaches about zero near the 3-second mark.
        if (PlayerDiedTime > 1)
        {
            // Between 1 and 4.0 secs:
            // Shrink the player's sprite but not on the first tick.

            if (PlayerObject.transform.localScale.x == 1)
            {
                // The scale is still exactly 1 only on the first shrinking frame, so the death
                // sound plays once.
                audioSourceEffects.PlayOneShot(SoundClip_PlayerDied);
            }

            if (PlayerObject.transform.localScale.x > 0)
            {
                float scaleDelta = Time.deltaTime * 0.5f;
                PlayerObject.transform.localScale -= new Vector3(scaleDelta, scaleDelta, scaleDelta);
                PlayerObject.transform.Rotate(0, 450 * Time.deltaTime, 0);
            }
        }

        // Lives are taken here rather than in SetPlayerDied, so the life icon disappears only
        // after the animation.
        if (PlayerDiedTime > 4.0f)
        {
            // Reset the level after a couple of seconds
            PlayerLivesIncrement(-1);

            if (GameState.PlayerLives > 0)
            {
                ResetLevel();
            }
            else
            {
                // Clearing the flag sends Update back to its normal path. There input is ignored
                // at zero lives while the ghosts keep moving until the game-over timer loads the
                // title scene.
                PlayerDied = false;
                PlayerDiedTime = 0;
            }
        }
    }

    void Update_MoveGhosts()
    {
		// Repeat for each ghost
		foreach (GameObject obj in Ghosts)
		{
			GhostScript ghostScript = obj.GetComponent<GhostScript>();

			// Check for ghost home delay, but the "dance" will still move
			if (ghostScript.StartDelay <= 0)
			{
				// Only ghosts whose StartDelay has run out move, pick directions and collide here.
				// Flashing, display position and facing below are updated for every ghost.
				float modifiedSpeed = ghostScript.Speed;

                if (IsInCreditsMode)
                {
                    // Credits mode runs ghosts at 30 percent speed.
                    modifiedSpeed *= 0.3f;
                }

                if (ghostScript.GhostMode == GhostScript.GhostModes.Eaten)
				{
					// With a base speed of 3, eaten eyes move at 6 and frightened ghosts at 1.5.
					modifiedSpeed *= 2.0f;
				} else if (ghostScript.GhostMode == GhostScript.GhostModes.Frightened)
				{
					modifiedSpeed *= 0.5f;
				}

				// Check if the ghost is right behind an earlier chasing ghost moving in the same direction
				// If so, it can't move (just generally the ghosts are stopping and backing up when
				// they should move in a more staggered manner)
				bool cantMove = false;
				// Only ghosts earlier in the list are checked, so the first ghost is never held
				// back. A ghost waits only behind an earlier chasing ghost moving the same way
				// within 0.7 tiles.
				for (int i = 0; i < Ghosts.IndexOf(obj); i++)
				{
					GhostScript ghost = Ghosts[i].GetComponent<GhostScript>();
					if ((ghost.GhostMode == GhostScript.GhostModes.Chase)
						&& (ghostScript.GhostMovementVector == ghost.GhostMovementVector)
						&& (Vector3.Distance(ghostScript.GhostPositionVector, ghost.GhostPositionVector) < 0.7f))
					{
						cantMove = true;
						break;
					}
				}

				// Move the ghost
				int oldGhostPositionWholeXCoord = (int)ghostScript.GhostPositionVector.x;
				// These truncated whole coordinates detect when the ghost crosses into another
				// tile, much as floor does for the player.
				int oldGhostPositionWholeZCoord = (int)ghostScript.GhostPositionVector.z;

				if (!cantMove)
				{
					ghostScript.GhostPositionVector += modifiedSpeed * Time.deltaTime * ghostScript.GhostMovementVector;
				}

				int newGhostPositionWholeXCoord = (int)ghostScript.GhostPositionVector.x;
				int newGhostPositionWholeZCoord = (int)ghostScript.GhostPositionVector.z;

				// Directions are chosen again on each tile change, or when the ghost has no
				// direction, as after being reset at home.
				if ((newGhostPositionWholeXCoord != oldGhostPositionWholeXCoord)
					|| (newGhostPositionWholeZCoord != oldGhostPositionWholeZCoord)
					|| (ghostScript.GhostMovementVector == Vector3.zero))
				{
					// Choose the direction to move in
					int newGhostPositionXCoord = (int)Mathf.Round(ghostScript.GhostPositionVector.x);
					// The ghost's current tile, found by rounding to the nearest centre.
					int newGhostPositionZCoord = (int)Mathf.Round(ghostScript.GhostPositionVector.z);

					// Work out possible movement choices (must be an available path and not backing up)
					List<Vector3> directionsAvailable = new List<Vector3>();

					bool canEnterGhostHouse = false;
					// The door tile and eaten eyes may path through 'h' tiles.
					if (((newGhostPositionXCoord == GhostStartPosX) && (newGhostPositionZCoord == GhostStartPosZ)) || (ghostScript.GhostMode == GhostScript.GhostModes.Eaten))
					{
						// Eyes can go back in the house
						canEnterGhostHouse = true;
					}

					// A live ghost standing on the door tile is offered only Up, which pushes it
					// out of the house.
					if ((newGhostPositionXCoord == GhostStartPosX) && (newGhostPositionZCoord == GhostStartPosZ) && (ghostScript.GhostMode != GhostScript.GhostModes.Eaten))
					{
						// Not eyes, force them out of the house including the exit
						directionsAvailable.Add(new Vector3(0, 0, 1));
					}
					else
					{
						// Not in the ghost house or are eyes
						foreach (Vector3 currentMovementDirection in PossibleMovementDirections)
						{
							// Reversing is excluded except on the door tile, where any open
							// direction is allowed.
							if ((currentMovementDirection != -ghostScript.GhostMovementVector) || ((newGhostPositionXCoord == GhostStartPosX) && (newGhostPositionZCoord == GhostStartPosZ)))
							{
								char levelItem = GetLevelItemAt(newGhostPositionXCoord + (int)currentMovementDirection.x, newGhostPositionZCoord + (int)currentMovementDirection.z);
								// Walls block movement, except 'h' tiles for ghosts allowed into
								// the house.
								if ((!IsWall(levelItem)) || ((levelItem == 'h') && canEnterGhostHouse))
								{
									// The door tile 'x' can only be entered moving downward, so
									// ghosts leave it upward and come back in from above.
									if ((levelItem != 'x') || (currentMovementDirection.z == -1))
									{
										// Can move that way
										directionsAvailable.Add(currentMovementDirection);
									}
								}
							}
						}
					}

					// Choose the new movement vector if there are paths available
					if (directionsAvailable.Count != 0)
					{
						// Frightened ghosts pick uniformly among the open directions.
						if (ghostScript.GhostMode == GhostScript.GhostModes.Frightened)
						{
							// Just pick a random direction
							Vector3 pickedDirection = directionsAvailable[UnityEngine.Random.Range(0, directionsAvailable.Count)];
							ghostScript.GhostMovementVector = pickedDirection;
						}
						else
						{
							int bestTargetXCoord;
							int bestTargetZCoord;

                            // Credits ghosts aim at a random tile. Random.Range with ints excludes
                            // the maximum, so the target stays within the map.
                            if (IsInCreditsMode)
                            {
                                bestTargetXCoord = UnityEngine.Random.Range(0, LevelData.LevelLayout.LevelWidth);
                                bestTargetZCoord = UnityEngine.Random.Range(0, LevelData.LevelLayout.LevelDepth);
                            }
                            else
                            {
                                // Eyes head for the door tile; reaching it revives them below.
                                if (ghostScript.GhostMode == GhostScript.GhostModes.Eaten)
                                {
                                    // Head for the ghost house
                                    bestTargetXCoord = GhostStartPosX;
                                    bestTargetZCoord = GhostStartPosZ;
                                }
                                else if ((IsScatterMode()) && (ghostScript.GhostName < GhostScript.GhostNames.Sue))
                                {
                                    // Head for the scatter location
                                    Vector3 scatterLocation = ghostScript.GetScatterLocation();
                                    // Scatter applies only during the first 4 seconds of
                                    // LevelTime, and only to ghost names ordered before Sue in the
                                    // enum. Sue and later names use their chase targets from the
                                    // start.
                                    bestTargetXCoord = (int)scatterLocation.x;
                                    bestTargetZCoord = (int)scatterLocation.z;
                                }
                                else
                                {
                                    // Chase mode, or Sue, pick a target based on the ghost
                                    switch (ghostScript.GhostName)
                                    {
                                        // Blinky and Sue aim at the player's truncated grid tile.
                                        case GhostScript.GhostNames.Blinky:
                                        case GhostScript.GhostNames.Sue:
                                            // Target the player sprite
                                            bestTargetXCoord = (int)PlayerPositionVector.x;
                                            bestTargetZCoord = (int)PlayerPositionVector.z;
                                            break;

                                        // Pinky aims two tiles along the player's facing: player
                                        // at (10, 5) facing left gives (8, 5).
                                        case GhostScript.GhostNames.Pinky:
                                            // Target is two spaces in front of the player
                                            bestTargetXCoord = (int)(PlayerPositionVector.x + (PlayerFacingVector.x * 2));
                                            bestTargetZCoord = (int)(PlayerPositionVector.z + (PlayerFacingVector.z * 2));
                                            break;

                                        // Inky takes the point two tiles ahead of the player and
                                        // extends Blinky's offset to it once more. Ahead point (8,
                                        // 5) with Blinky at (12, 5) gives delta (-4, 0) and target
                                        // (4, 5).
                                        case GhostScript.GhostNames.Inky:
                                            // two tiles in front of the player, reflected in the Blinky ghost
                                            Vector3 playerAheadTwoSpaces = new Vector3(PlayerPositionVector.x + (PlayerFacingVector.x * 2), 0, PlayerPositionVector.z + (PlayerFacingVector.z * 2));
                                            // Without a Blinky, GetGhostPosition returns the zero
                                            // vector, and the target is measured from the map
                                            // origin.
                                            Vector3 blinkyPosition = GetGhostPosition(GhostScript.GhostNames.Blinky);
                                            Vector3 delta = playerAheadTwoSpaces - blinkyPosition;

                                            Vector3 inkyTarget = playerAheadTwoSpaces + delta;

                                            bestTargetXCoord = (int)inkyTarget.x;
                                            bestTargetZCoord = (int)inkyTarget.z;                                            
                                            break;

                                        case GhostScript.GhostNames.Clyde:
                                            // A squared distance of 16 or less means within 4
                                            // tiles. Inside that radius Clyde chases the player;
                                            // outside it he heads for his scatter corner.
                                            if (DistanceSquaredToTarget(newGhostPositionXCoord, newGhostPositionZCoord, (int)PlayerPositionVector.x, (int)PlayerPositionVector.z) <= 16)
                                            {
                                                // Target the player sprite
                                                bestTargetXCoord = (int)PlayerPositionVector.x;
                                                bestTargetZCoord = (int)PlayerPositionVector.z;
                                            }
                                            else
                                            {
                                                // Head for the scatter location
                                                Vector3 clydeScatterLocation = ghostScript.GetScatterLocation();
                                                bestTargetXCoord = (int)clydeScatterLocation.x;
                                                bestTargetZCoord = (int)clydeScatterLocation.z;
                                            }
                                            break;

                                        // Funky aims at Sue's grid position, or at the origin if
                                        // no Sue is present.
                                        case GhostScript.GhostNames.Funky:
                                            // Target the sue ghost
                                            Vector3 suePosition = GetGhostPosition(GhostScript.GhostNames.Sue);
                                            bestTargetXCoord = (int)suePosition.x;
                                            bestTargetZCoord = (int)suePosition.z;
                                            break;

                                        case GhostScript.GhostNames.Spunky:
                                            // Spunky uses the same 4-tile chase or scatter rule as
                                            // Clyde.
                                            if (DistanceSquaredToTarget(newGhostPositionXCoord, newGhostPositionZCoord, (int)PlayerPositionVector.x, (int)PlayerPositionVector.z) <= 16)
                                            {
                                                // Target the player sprite
                                                bestTargetXCoord = (int)PlayerPositionVector.x;
                                                bestTargetZCoord = (int)PlayerPositionVector.z;
                                            }
                                            else
                                            {
                                                // Head for the scatter location
                                                Vector3 spunkyScatterLocation = ghostScript.GetScatterLocation();
                                                bestTargetXCoord = (int)spunkyScatterLocation.x;
                                                bestTargetZCoord = (int)spunkyScatterLocation.z;
                                            }
                                            break;

                                        default:
                                            // The exception leaves Update_MoveGhosts before any
                                            // ghost after this one is processed.
                                            ThrowException($"Unknown ghost name: {ghostScript.GhostName}");
                                            return;
                                    }
                                }
                            }

							// Work out which direction to go in
							int closestDistance = Int32.MaxValue;
							Vector3 closestDirection = Vector3.zero;

							// Each open direction is scored by the squared distance from the next
							// tile to the target. The starting distance is Int32.MaxValue, so the
							// first direction is always taken, and only strictly closer ones
							// replace it.
							foreach (Vector3 testDirection in directionsAvailable)
							{
                                int distance = DistanceSquaredToTarget(newGhostPositionXCoord + (int)testDirection.x, newGhostPositionZCoord + (int)testDirection.z, bestTargetXCoord, bestTargetZCoord);
                                if (distance < closestDistance)
                                {
                                    // This is simply a closer tile
                                    closestDistance = distance;
                                    closestDirection = testDirection;
                                }

                                // On wrapped levels, copies of the candidate tile one width to
                                // each side are also scored. With width 28, a ghost at x = 27
                                // testing Right reaches 28, whose left-shifted copy at 0 is one
                                // tile from a target at x = 1, so Right wins across the wrap.
                                if (LevelData.LevelLayout.IsWrapped)
                                {
                                    // Check the same distance from the left-hand side of the maze
                                    distance = DistanceSquaredToTarget(newGhostPositionXCoord + (int)testDirection.x + LevelData.LevelLayout.LevelWidth, newGhostPositionZCoord + (int)testDirection.z, bestTargetXCoord, bestTargetZCoord);
                                    if (distance < closestDistance)
                                    {
                                        // This is simply a closer tile
                                        closestDistance = distance;
                                        closestDirection = testDirection;
                                    }

                                    // Check the same distance from the right side
                                    distance = DistanceSquaredToTarget(newGhostPositionXCoord + (int)testDirection.x - LevelData.LevelLayout.LevelWidth, newGhostPositionZCoord + (int)testDirection.z, bestTargetXCoord, bestTargetZCoord);
                                    if (distance < closestDistance)
                                    {
                                        // This is simply a closer tile
                                        closestDistance = distance;
                                        closestDirection = testDirection;
                                    }
                                }
                            }

							ghostScript.GhostMovementVector = closestDirection;
						}
					}

					// Round off the position of the new tile entered, facing in the direction chosen
					ghostScript.GhostPositionVector.x = Mathf.Round(ghostScript.GhostPositionVector.x);
					ghostScript.GhostPositionVector.z = Mathf.Round(ghostScript.GhostPositionVector.z);
					// After snapping to the tile centre, the ghost is placed a hundredth of a tile
					// along its new direction, so it moves from the centre on.
					ghostScript.GhostPositionVector += ghostScript.GhostMovementVector * 0.01f;

                    // Keeps the stored ghost x inside [0, LevelWidth) after moving through a
                    // wrapped edge.
                    if (ghostScript.GhostPositionVector.x < 0)
                    {
                        ghostScript.GhostPositionVector.x += LevelData.LevelLayout.LevelWidth;
                    }
                    if (ghostScript.GhostPositionVector.x >= LevelData.LevelLayout.LevelWidth)
                    {
                        ghostScript.GhostPositionVector.x -= LevelData.LevelLayout.LevelWidth;
                    }
                }

                // Check whether a ghost has entered its starting location and is eyes, changes back to alive
                if ((ghostScript.GhostMode == GhostScript.GhostModes.Eaten) && (newGhostPositionWholeXCoord == GhostStartPosX) && newGhostPositionWholeZCoord == GhostStartPosZ)
                {
                    // The ghost is now alive and can exit the ghost house and chase Pac-man
                    ghostScript.GhostMode = GhostScript.GhostModes.Chase;
                    // A revived ghost gets its normal material and size back and starts chasing.
                    // Its zero direction makes it choose again, after a half-second StartDelay.
                    obj.SetObjectMaterial(ghostScript.GetMaterialForGhost());
                    obj.transform.localScale = new Vector3(1f, 1f, 1f);
                    ghostScript.GhostMovementVector = Vector3.zero;
                    ghostScript.StartDelay = 0.5f;
                }

                // Now check whether the ghost has touched the player, outside credits mode
                if ((Vector3.Distance(ghostScript.GhostPositionVector, PlayerPositionVector) < 0.35f)
					&& (!PlayerDied) && !IsInCreditsMode)
				{
					// Contact is tested in grid units within 0.35 tiles. Ghosts still waiting on
					// StartDelay never reach this test.
					if (ghostScript.GhostMode == GhostScript.GhostModes.Frightened)
					{
						// Ghost was eaten!
						ghostScript.GhostMode = GhostScript.GhostModes.Eaten;
						// The eaten ghost becomes flattened eyes until it reaches the door tile.
						obj.transform.localScale = new Vector3(0.5f, 0.1f, 0.5f);
						// Eating a ghost freezes play for one second.
						FreezeTime = 1f;
						FrightenedEatenCount++;
						// FrightenedEatenCount was just increased, so the first ghost of a streak
						// is scored with a count of 1.
						int scoreMultiple = GetScoreForEatenGhost();
                        PlayerScoreIncrement(scoreMultiple);
						ShowScoreText(obj.transform.position, scoreMultiple);
                        audioSourceEffects.PlayOneShot(SoundClip_GhostEaten, 1.0f);
                    }
                    else if ((ghostScript.GhostMode != GhostScript.GhostModes.Eaten) && (GameState.PlayerLives > 0))
					{
						// Player was eaten!
						SetPlayerDied();
					}
				}
			}

			// Update the sprite to flash once near the end of frighten
			if (ghostScript.GhostMode == GhostScript.GhostModes.Frightened)
			{
				// In the last 2 seconds, the material swaps every sixteenth of a second. At
				// FrightenedTime 1.9 the modifier is 15.2, fraction 0.2, so the frightened look
				// shows; at 1.85 it is 14.8 and the normal look shows.
				if (FrightenedTime < 2)
				{
					// Flash between the frightened and normal materials
					float flashIntervalModifier = (FrightenedTime) * 8;
					if (flashIntervalModifier - (int)flashIntervalModifier < 0.5f)
					{
                        obj.SetObjectMaterial(ghostScript.GhostFrightened);
					}
					else
					{
                        obj.SetObjectMaterial(ghostScript.GetMaterialForGhost());
					}
				}
			}

			if (ghostScript.GhostMode == GhostScript.GhostModes.Chase)
			{
				// A chasing Funky, when the level enables it, rises to half the player's jump
				// height, and a chasing Spunky copies the player's height. Other modes leave y
				// unchanged.
				if (LevelData.FunkyJumps && (ghostScript.GhostName == GhostScript.GhostNames.Funky))
				{
					ghostScript.GhostPositionVector.y = PlayerPositionVector.y / 2;
                }

				if (ghostScript.GhostName == GhostScript.GhostNames.Spunky)
				{
					ghostScript.GhostPositionVector.y = PlayerPositionVector.y;
                }
			}

            // Place the ghost in the world, using whichever wrapped copy is nearest the player
            Vector3 ghostDisplayPosition = ghostScript.GhostPositionVector;
            // The ghost is drawn at whichever of its three wrapped x positions is nearest the
            // player. With width 28, a ghost at 27 and a player at 1 give a left copy at -1, only
            // 2 away, so it is drawn there.
            if (LevelData.LevelLayout.IsWrapped)
            {
                float displayX = ghostDisplayPosition.x;
                float currentX = ghostScript.GhostPositionVector.x;
                float playerX = PlayerPositionVector.x;
                float leftX = displayX - LevelData.LevelLayout.LevelWidth;
                float rightX = displayX + LevelData.LevelLayout.LevelWidth;
                if (Math.Abs(leftX - playerX) < Math.Abs(currentX - playerX))
                {
                    displayX = leftX;
                }
                else if (Math.Abs(rightX - playerX) < Math.Abs(currentX - playerX))
                {
                    displayX = rightX;
                }
                ghostDisplayPosition = new Vector3(displayX, ghostScript.GhostPositionVector.y, ghostScript.GhostPositionVector.z);
            }
            // The same grid-to-world offset as the player, so both share one coordinate frame.
            ghostDisplayPosition -= new Vector3(LevelXOffset, 0f, LevelZOffset);
            obj.transform.position = ghostDisplayPosition;

            // Turn the ghost to face its direction of travel
            Vector3 ghostFacingVector = -ghostScript.GhostMovementVector;
            if (ghostFacingVector != Vector3.zero)
            {
                // Ghosts turn more slowly in credits mode, where the camera rides on one of them.
                float turnSpeed = IsInCreditsMode ? 4 : 20;
                Quaternion ghostLookRotation = Quaternion.LookRotation(ghostFacingVector, Vector3.up);
                obj.transform.rotation = Quaternion.Slerp(obj.transform.rotation, ghostLookRotation, turnSpeed * Time.deltaTime);
            }
		}
    }

    void Update_MoveCamera()
    {
        // In credits mode the camera stays attached to a ghost from Start, so no positioning is
        // done here.
        if (IsInCreditsMode)
        {
            return;
        }

        Vector3 playerPositionVector = new Vector3(PlayerObject.transform.position.x, 0, PlayerObject.transform.position.z);
        Camera camera = Camera.main;
        // The orthographic view uses a fixed offset and angle. Its negative near plane keeps
        // geometry behind the camera's position visible.
        if (camera.orthographic)
        {
            camera.transform.position = playerPositionVector + CameraOrthographicOffset;
            camera.transform.rotation = Quaternion.Euler(CameraOrthographicRotation);
            camera.nearClipPlane = -100f;
        }
        else
        {
            // The perspective distance is scaled from the orthographic size, so the zoom setting
            // works in both modes. Size 2.77 gives an offset of (0, 4.432, -3.324).
            CameraPerspectiveOffset = new Vector3(0, camera.orthographicSize * 1.6f, -camera.orthographicSize * 1.2f);
            camera.transform.position = playerPositionVector + CameraPerspectiveOffset;
            camera.transform.LookAt(playerPositionVector);
            // After looking at the player, the view is tilted a further CameraPerspectiveRotation
            // degrees about its own x axis.
            camera.transform.rotation *= Quaternion.Euler(CameraPerspectiveRotation, 0, 0);
        }

        if (!PlayerDied)
        {
            float dampTime = 0.3f;
            // Eases the size toward the zoom target over roughly 0.3 seconds, keeping the velocity
            // between frames.
            camera.orthographicSize = Mathf.SmoothDamp(camera.orthographicSize, CameraOrthographicTargetSize, ref CameraOrthographicTargetVelocity, dampTime);
        }
        else
        {
            // A slight "pull back" effect while the player dies, with a faster
            // velocity damper
            float dampTime = 0.1f;
            // During the death sequence the size eases toward half a unit below the target, three
            // times faster.
            camera.orthographicSize = Mathf.SmoothDamp(camera.orthographicSize, CameraOrthographicTargetSize - 0.5f, ref CameraOrthographicTargetVelocity, dampTime);
        }

	}

    void update_MusicText()
    {
        // The label is looked up by name on every call.
        var musicText = InGameUI.rootVisualElement.Q<Label>("MusicText");

        float baseFontSize = 50f;
        float scaleFactor = Screen.width / 1920f; // Adjust 1920f to your designated reference width
        // The font is scaled to screen width against 1920 and clamped to 10 to 58. A 1280-pixel
        // width gives 50 × 0.667 ≈ 33.
        float scaledFontSize = Mathf.Clamp(baseFontSize * scaleFactor, 10f, 58f);
        musicText.style.fontSize = scaledFontSize;

        if (MusicDisplayTime > 0)
        {
            MusicDisplayTime -= Time.deltaTime;
        }
        else
        {
            // Opacity drops one unit per second, reaching zero a second after the display time
            // ends.
            MusicOpacity -= Time.deltaTime * 1f;
            musicText.style.opacity = MusicOpacity;
        }
    }

    void ShowMusicCredits()
    {
        Label musicText = InGameUI.rootVisualElement.Q<Label>("MusicText");
        // The credit text comes from the level layout; its visibility is handled by
        // update_MusicText.
        musicText.text = "♬ " + LevelData.LevelLayout.MusicCredit;
    }

	// This method is called after all Update methods
	void LateUpdate()
	{
		if (LevelData.LevelLayout.LevelType == LevelBuilder.LevelTypes.SpaceBase)
		{
			Camera camera = Camera.main;
		}
	}

	void PauseGame()
    {
        // Pausing is refused with no lives left, when already paused, or in credits mode.
        if (GameState.PlayerLives <= 0)
        {
            return;
        }

        if (GamePaused)
        {
            return;
        }

        if (IsInCreditsMode)
        {
            return;
        }

        GamePaused = true;

        // Play a sound effect
        audioSourceEffects.PlayOneShot(SoundClip_Pause, 1.0f);

        InGameMenu.gameObject.SetActive(true);
        MainMenuScript mainMenuScript = InGameMenu.gameObject.GetComponent<MainMenuScript>();
        List<AudioSource> audioSources = GetComponents<AudioSource>().ToList();
        // Both AudioSources, in GetComponents order, are handed to the menu's
        // InitialiseMenuSystem.
        mainMenuScript.InitialiseMenuSystem(audioSources);
    }

    /// <summary>
    /// Clearing the flag lets Update run play again on the next frame. Neither this method nor
    /// PauseGame touches the AudioSources.
    /// </summary>
    internal void ResumeGame()
    {
        GamePaused = false;
        InGameMenu.gameObject.SetActive(false);
    }

    void PowerPillStart(float duration)
    {
        // The eaten count resets only if no frightened period was running, so a pill eaten during
        // another keeps the score sequence climbing.
        if (FrightenedTime <= 0)
        {
            FrightenedEatenCount = 0;
        }

        FrightenedTime = duration;

        // All ghosts share the first ghost's frightened material
        Material frightenedMaterial = Ghosts.First().GetComponent<GhostScript>().GhostFrightened;
        // Ghosts.First() throws on an empty list; ResetLevel always fills it before play.
        foreach (GameObject obj in Ghosts)
        {
            // Switch materials
            GhostScript ghostScript = obj.GetComponent<GhostScript>();
            // Chasing and already frightened ghosts reverse direction and turn frightened. Eyes
            // are left alone.
            if (ghostScript.GhostMode == GhostScript.GhostModes.Chase || ghostScript.GhostMode == GhostScript.GhostModes.Frightened)
            {
                obj.SetObjectMaterial(frightenedMaterial);
                ghostScript.GhostMovementVector = -ghostScript.GhostMovementVector;
                ghostScript.GhostMode = GhostScript.GhostModes.Frightened;
            }
        }

        // Start looping the sound
        audioSourceEffects.loop = true;
        // Plays the power-pill clip set on this source in Start, looping until PowerPillEnd or
        // SetPlayerDied stops it.
        audioSourceEffects.Play();
    }

    void PowerPillEnd()
    {
        FrightenedTime = 0;
        foreach (GameObject obj in Ghosts)
        {
            GhostScript ghostScript = obj.GetComponent<GhostScript>();
            // Only frightened ghosts return to chase here. Eyes stay eyes until they reach the
            // door tile.
            if ((ghostScript.GhostMode != GhostScript.GhostModes.Eaten) && (ghostScript.GhostMode == GhostScript.GhostModes.Frightened))
            {
                // Back to the standard material
                obj.SetObjectMaterial(ghostScript.GetMaterialForGhost());

                // Back to normal size and speed
                obj.transform.localScale = new Vector3(1, 1, 1);
                ghostScript.GhostMode = GhostScript.GhostModes.Chase;
            }
        }

        // Turn off any modifiers
        GameState.SpeedUpActive = false;

        // Stop the sound loop in the background
        if ((!PlayerDied) && (GameState.PlayerLives > 0))
        {
            // The loop is stopped only while the player is alive and lives remain.
            audioSourceEffects.Stop();
        }
    }

    void SetPlayerDied()
    {
        // Wipe the countdown off so that the level doesn't start countdown during the player dying
        PlayerDied = true;

        // Turn off any modifiers
        GameState.SpeedUpActive = false;
        // Death cancels both speed-up and score-up. Music is paused rather than stopped, and
        // ResetLevel's PlayDelayed restarts it.
        GameState.ScoreUpActive = false;
        audioSourceMusic.Pause();
        audioSourceEffects.Stop();
    }

    // Returns the map character at the given x and z tile coordinates
    char GetLevelItemAt(int x, int z)
    {
        // Rows above or below the map read as '#', so nothing passes out the top or bottom.
        if ((z < 0) || (z >= LevelData.LevelLayout.LevelDepth))
        {
            return '#';
        }

        // Off the sides, unwrapped levels also read '#'. Wrapped levels pass x through
        // WrapIntoRange with the width before indexing.
        if ((x < 0) || (x >= LevelData.LevelLayout.LevelWidth))
        {
            if (!LevelData.LevelLayout.IsWrapped)
            {
                return '#';
            }
            else
            {
                // Make sure the indexes don't go out-of-bounds
                x = ExtensionMethods.WrapIntoRange(x, LevelData.LevelLayout.LevelWidth);
            }
        }

        // The map string lists rows top first, so grid row z is string row Depth - 1 - z. With
        // depth 31 and width 28, z = 30, x = 2 reads index 2.
        return LevelData.LevelLayout.LevelMap[((LevelData.LevelLayout.LevelDepth - 1 - z) * LevelData.LevelLayout.LevelWidth) + x];
    }

    bool IsWall(char levelItem)
    {
        // Only these five characters block movement. Pickups, spaces, 's', 'f' and the door 'x'
        // are all walkable.
        if (((levelItem == '#') || (levelItem == 'D') || (levelItem == 'H') || (levelItem == 'h') || (levelItem == 'I')))
        {
            return true;
        }
        return false;
    }

    int DistanceSquaredToTarget(int startx, int startz, int destx, int destz)
    {
        int deltax = destx - startx;
        int deltaz = destz - startz;
        // Squared distance avoids a square root and keeps exact integer comparisons: from (3, 4)
        // to (6, 8) it is 9 + 16 = 25.
        return (deltax * deltax) + (deltaz * deltaz);
    }

    bool IsScatterMode()
    {
        // Scatter lasts for the first 4 seconds of LevelTime, which ResetLevel sets back to zero.
        if (LevelTime < 4.0f)
        {
            return true;
        }
        return false;
    }

    Vector3 GetGhostPosition(GhostScript.GhostNames ghostName)
    {
        foreach (GameObject obj in Ghosts)
        {
            GhostScript ghostScript = obj.GetComponent<GhostScript>();
            if (ghostScript.GhostName == ghostName)
            {
                // With several ghosts of one name, such as multiple Funkies, the first in spawn
                // order is returned.
                return ghostScript.GhostPositionVector;
            }
        }
        // A name not present yields the zero vector, which callers use as a target.
        return Vector3.zero;
    }

    int GetScoreForEatenGhost()
    {
        // The count was increased just before this call, so a normal streak gives 200, 400, 800,
        // 1600 and 3200, then 7650 for the sixth ghost onward.
        if (!GameState.ScoreUpActive)
        {
            return FrightenedEatenCount <= 5
                ? (1 << FrightenedEatenCount) * 100  // 1 << n is equivalent to Math.Pow(2, n), but only uses ints and is faster
                : 7650;
        }
        else
        {
            // Multiplication binds tighter than the shift, so this is 1 << (2n): with score-up the
            // first ghost gives 400, the second 1600, and the third onward 7650.
            return FrightenedEatenCount <= 2
                ? (1 << FrightenedEatenCount * 2) * 100
                : 7650;
        }
    }

    void ShowHighScore()
    {
        int highestPlayerScore = 0;
        // The high score list is reloaded from HighScoreManager. The first entry's score is shown,
        // or 0 when the list is empty.
        HighScoreManager.Load();
        List<HighScoreManager.HighScoreEntry> highScores = HighScoreManager.GetHighScores();

        if (highScores.Count > 0)
        {
            highestPlayerScore = highScores.First().Score;
        }
        
        var playerScoreText = InGameUI.rootVisualElement.Q<Label>("HighScoreText");
        playerScoreText.text = $"{highestPlayerScore}";
    }

    void PlayerScoreSet(int score)
    {
        GameState.PlayerScore = score;
        PlayerScoreShow();
    }

    void PlayerScoreIncrement(int amount)
    {
        // Boundaries players are awarded a life for
        if ((GameState.PlayerScore < 100000) && ((GameState.PlayerScore + amount) >= 100000) || (GameState.PlayerScore < 250000) && ((GameState.PlayerScore + amount) >= 250000))
		{
            // The check runs before the score is added, so only an increase that crosses a
            // threshold awards a life. Going from 99,950 by 60 to 100,010 crosses 100,000. A
            // single increase crossing both thresholds still awards one life.
            ExtendTextTime = 5;
            PlayerLivesIncrement(1);
            audioSourceEffects.PlayOneShot(SoundClip_ExtraLife, 1.0f);
		}

		// The score label is redrawn after every change.
		GameState.PlayerScore += amount;
        PlayerScoreShow();
    }

    void PlayerScoreShow()
    {
        var playerScoreText = InGameUI.rootVisualElement.Q<Label>("ScoreText");
        playerScoreText.text = $"{GameState.PlayerScore}";
    }

    void PlayerLivesIncrement(int amount)
    {
        PlayerLivesSet(GameState.PlayerLives + amount);
    }

    void PlayerLivesSet(int lives)
    {
        GameState.PlayerLives = lives;
        var lifeDisplay = InGameUI.rootVisualElement.Q<VisualElement>("LifeIndicatorsPanel");

        int livesDisplayed = 0;
        // Life icons are the panel's children in order; the first PlayerLives of them are visible
        // and the rest hidden.
        foreach (var lifeItem in lifeDisplay.Children())
        {
            livesDisplayed++;
            lifeItem.visible = livesDisplayed <= GameState.PlayerLives; 
        }

        // At zero or fewer lives the game-over text shows and the player is hidden. Otherwise the
        // info label is cleared, which also removes any round or round-clear text.
        if (GameState.PlayerLives <= 0)
        {
            ShowInfoLabelText("GAME OVER");
            audioSourceEffects.PlayOneShot(SoundClip_GameOver, 1.0f);
            PlayerObject.SetActive(false);
        }
        else
        {
            ShowInfoLabelText("");
        }
    }

    void ShowLevelNumber(bool show)
    {
        if (show)
        {
            // The round number and the level description share the info label, separated by a
            // blank line.
            ShowInfoLabelText($"ROUND {GameState.CurrentLevel}\n\n{LevelData.LevelLayout.LevelDescription}");
            LevelNumberTextDisplayed = true;
        }
        else
        {
            ShowInfoLabelText("");
            LevelNumberTextDisplayed = false;
        }
    }

    void ShowScoreText(Vector3 position, int score)
    {
        GameObject currentObject = Instantiate(ScoreTextObject);
        currentObject.transform.position = position;
        // The template is inactive after LoadLevel, so the clone is activated before its text is
        // set.
        currentObject.SetActive(true);
        currentObject.GetComponent<TextMeshPro>().text = $"{score}";
    }

    void ShowInfoLabelText(string text)
    {
        var infoText = InGameUI.rootVisualElement.Q<Label>("InformationText");
        infoText.text = text;
    }    

    void ThrowException(string message)
    {
        // The message is logged before the throw so it appears in the console even if the
        // exception is caught.
        Debug.Log(message);
        throw new Exception(message);
    }
	
    internal void RemoveChild(GameObject gameObject, string childName)
    {
        Transform child = gameObject.transform.Find(childName);
        if (child != null)
        {
            // DestroyImmediate removes the child now rather than at the end of the frame. Callers
            // clone the edited object straight after, and a deferred destroy would leave the child
            // in those clones.
            DestroyImmediate(child.gameObject);
        }
    }

    internal void ApplyGameSettings()
    {
        // Volumes come from the stored settings levels. This method needs both AudioSources
        // assigned, which Start does before calling it.
        audioSourceMusic.volume = GameSettings.GetVolumeFloatFromVolumeLevel(GameSettings.MusicVolume);
        audioSourceEffects.volume = GameSettings.GetVolumeFloatFromVolumeLevel(GameSettings.SoundEffectsVolume);

        Camera camera = Camera.main;
        // The orthographic mode uses a negative near plane; perspective needs a small positive
        // one.
        if (GameSettings.CameraType == GameSettings.CameraTypes.Orthographic)
        {
            camera.orthographic = true;
            camera.nearClipPlane = -100f;
        }
        else
        {
            camera.orthographic = false;
            camera.nearClipPlane = 0.05f;
        }

        // The target size is still zero only before the first call, so that call snaps the camera
        // instead of easing it from its scene value.
        bool isFirstTime = CameraOrthographicTargetSize == 0;

        // A zoom level not listed leaves the previous target size unchanged.
        switch (GameSettings.CameraZoom)
        {
            case GameSettings.CameraZoomLevels.Too_Close:
                CameraOrthographicTargetSize = 2.3f;
                break;
            case GameSettings.CameraZoomLevels.Normal:
                CameraOrthographicTargetSize = 2.77f;
                break;
            case GameSettings.CameraZoomLevels.Far:
                CameraOrthographicTargetSize = 3.0f;
                break;
            case GameSettings.CameraZoomLevels.Too_Far:
                CameraOrthographicTargetSize = 3.4f;
                break;
        }

        if (isFirstTime)
        {
            camera.orthographicSize = CameraOrthographicTargetSize;
        }

        // Applies the new camera mode and position at once instead of waiting for the next Update.
        Update_MoveCamera();
	}

    /// <summary>
    /// Used only in credits mode. Null-conditional checks handle a missing keyboard or mouse, and
    /// the named actions are checked as well.
    /// </summary>
    bool WasAnyKeyOrButtonPressedThisFrame()
    {
		// Any keyboard key or mouse button
		if ((Keyboard.current?.anyKey.wasPressedThisFrame ?? false) || (Mouse.current?.leftButton.wasPressedThisFrame ?? false) || (Mouse.current?.rightButton.wasPressedThisFrame ?? false))
			return true;

		// Standard actions
		if (inputActionUp.WasPressedThisFrame() ||
			inputActionDown.WasPressedThisFrame() ||
			inputActionLeft.WasPressedThisFrame() ||
			inputActionRight.WasPressedThisFrame() ||
			inputActionJump.WasPressedThisFrame())
			return true;

        return false;
	}
}
