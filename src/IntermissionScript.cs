/*
 * Runs a short animated intermission before each level: it reads the current level's type once in
 * Start, builds that level's set of ghosts, props, caption, music and background from inactive
 * template objects, and then Update sends every frame to one per-level routine that moves them.
 * Each routine moves the player and its ghosts by a per-frame shift and loads "PacZaniaScene" once
 * the player passes a set coordinate. The routines share the Ghosts list filled by AddGhost, the
 * _phase flag for two-part scenes, and the jump timers that call PlayerScript.Jump. Start must run
 * first, because the routines rely on the labels, audio sources and lists it fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

public class IntermissionScript : MonoBehaviour
{
    /// <summary>
    /// Template objects for the scene's actors. Start deactivates them, and the Add* helpers
    /// instantiate and activate copies, so the templates themselves stay hidden.
    /// </summary>
    public GameObject Ghost1;
    public GameObject Ghost2;
    public GameObject Ghost3;
    public GameObject Ghost4;
    public GameObject Ghost5; // large

    public GameObject GhostSmall1; // small
    public GameObject GhostSmall2; // small

    public GameObject GhostFrightened;
    public GameObject PlayerObject;
    public GameObject SpinnerBlock;

    public GameObject Ice1;
    public GameObject Ice2;
    public GameObject Ice3;
    public GameObject Ice4;
    public GameObject Books;
    public GameObject Candy1;
    public GameObject Candy2;
    public GameObject Candy3;
    public GameObject Candy4;
    public Light MainLight;

    /// <summary>
    /// Holds every ghost instance made by AddGhost, in creation order. Update_SandboxLand and
    /// Update_SpaceBase use each ghost's index here to pick its behaviour, so the order of AddGhost
    /// calls in Start matters.
    /// </summary>
    List<GameObject> Ghosts = new List<GameObject>();
    /// <summary>
    /// Filled only in the SandboxLand setup. Update_SandboxLand spins each entry every frame.
    /// </summary>
    List<GameObject> SpinnerBlocks = new List<GameObject>();

    // --- Background scenes ---
    public GameObject BackgroundScene_BlockTown;
    /// <summary>
    /// Only the background matching the level type is turned on in Start; all others stay inactive.
    /// </summary>
    public GameObject BackgroundScene_PacManPark;
    public GameObject BackgroundScene_SandboxLand;
    public GameObject BackgroundScene_IceFortress;
    public GameObject BackgroundScene_HauntedLibrary;
    public GameObject BackgroundScene_CandyLand;
    public GameObject BackgroundScene_SpaceBase;


    public AudioClip SoundClip_IntermissionBlockTown;
    public AudioClip SoundClip_IntermissionPacManPark;
    public AudioClip SoundClip_IntermissionSandboxLand;
    public AudioClip SoundClip_IntermissionJunglySteps;
    public AudioClip SoundClip_IntermissionHauntedLibrary;
    public AudioClip SoundClip_IntermissionCandyland;
    public AudioClip SoundClip_IntermissionSpaceBase;
    public AudioClip SoundClip_Jump;
    public UIDocument IntermissionUI;

    /// <summary>
    /// Found by name in the UI document in Start. They are null until then, so Update must not run
    /// before Start.
    /// </summary>
    Label _uiLabelTop;
    Label _uiLabelBottom;
    VisualElement _filmStripLeft;
    VisualElement _filmStripRight;
    /// <summary>
    /// Seconds since this intermission began. Only Update_SpaceBase reads it, to drive the ghosts'
    /// spin.
    /// </summary>
    float sceneTime;
    /// <summary>
    /// Counts up to a per-scene threshold (1.2 or 1.25 seconds) and resets on each jump. Start sets
    /// it to 0.5 in most scenes so the first jump comes sooner: 1.2 - 0.5 = 0.7 seconds after
    /// start.
    /// </summary>
    float _playerJumpTime;
    /// <summary>
    /// Invisible second player made only for SandboxLand. Its jump height drives the even-indexed
    /// ghosts there.
    /// </summary>
    GameObject _playerObjectClone;
    float _playerJumpTimeClone;
    LevelBuilder.LevelTypes _levelType;
    /// <summary>
    /// Euler angles in degrees applied to the main camera in Start.
    /// </summary>
    Vector3 CameraOrthographicRotation = new Vector3(40.0f, -17.7f, -11.6f);
    /// <summary>
    /// Film strip scroll speed in UI units per second.
    /// </summary>
    float _filmStripScrollSpeed = 400f;
    AudioSource _audioSourceMusic;
    AudioSource _audioSourceEffects;
    PlayerScript _playerScript;
    PlayerScript _playerScriptClone;
    /// <summary>
    /// Grows without bound. Update wraps it with a modulo by the strip width, so the strip position
    /// stays within one width.
    /// </summary>
    float _filmStripScrollOffset;
    /// <summary>
    /// Phase of the two-part scenes (PacManPark and JunglySteps). It starts at 0 and is set to 1
    /// once, when the player reaches the turning point.
    /// </summary>
    private int _phase;
    /// <summary>
    /// The enlarged ghost added in JunglySteps phase 1. Update_JunglySteps compares against it to
    /// lift that one ghost 1 unit higher.
    /// </summary>
    GameObject scaledGhost;
    /// <summary>
    /// Gates the jump sound effect in the routines that make the player jump.
    /// </summary>
    private bool _jumpSoundActive = true;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        // A negative near clip plane lets objects slightly behind the camera's position still
        // render, which matters for an orthographic view tilted by CameraOrthographicRotation.
        var camera = Camera.main;
        camera.transform.rotation = Quaternion.Euler(CameraOrthographicRotation);
        camera.nearClipPlane = -100;

        // The object must carry exactly two AudioSource components, or Start throws. The first is
        // used for music and the last for effects, following their order on the object.
        var sources = GetComponents<AudioSource>();
        if (sources.Length != 2)
        {
            throw new Exception($"Couldn't find expected audio sources (expected 2, found {sources.Length})");
        }

        _audioSourceMusic = sources.First();
        _audioSourceEffects = sources.Last();

        // Volumes are read once here, so settings changed during the intermission are not applied.
        _audioSourceMusic.volume = GameSettings.GetVolumeFloatFromVolumeLevel(GameSettings.MusicVolume);
        _audioSourceEffects.volume = GameSettings.GetVolumeFloatFromVolumeLevel(GameSettings.SoundEffectsVolume);

        // Retrieve level type for intermission
        var levelData = LevelBuilder.GetLevelData(GameState.CurrentLevel);
        // The level type chosen here picks the setup branch below and the per-frame routine in
        // Update for the rest of the scene.
        _levelType = levelData.LevelLayout.LevelType;

        _playerScript = PlayerObject.GetComponent<PlayerScript>();

        var root = IntermissionUI.rootVisualElement;
        _uiLabelTop = root.Q<Label>("TopText");
        _uiLabelBottom = root.Q<Label>("BottomText");
        _filmStripLeft = root.Q<VisualElement>("FilmStripLeftInner");
        _filmStripRight = root.Q<VisualElement>("FilmStripRightInner");

        // All templates are hidden so that only the instantiated, activated copies appear. Because
        // a copy of an inactive object is itself inactive, each Add* helper calls SetActive(true)
        // on its copy.
        Ghost1.SetActive(false);
        Ghost2.SetActive(false);
        Ghost3.SetActive(false);
        Ghost4.SetActive(false);
        Ghost5.SetActive(false);
        GhostSmall1.SetActive(false);
        GhostSmall2.SetActive(false);
        GhostFrightened.SetActive(false);
        SpinnerBlock.SetActive(false);
        Ice1.SetActive(false);
        Ice2.SetActive(false);
        Ice3.SetActive(false);
        Ice4.SetActive(false);
        Books.SetActive(false);
        Candy1.SetActive(false);
        Candy2.SetActive(false);
        Candy3.SetActive(false);
        Candy4.SetActive(false);

        BackgroundScene_BlockTown.SetActive(false);
        BackgroundScene_PacManPark.SetActive(false);
        BackgroundScene_SandboxLand.SetActive(false);
        BackgroundScene_IceFortress.SetActive(false);
        BackgroundScene_HauntedLibrary.SetActive(false);
        BackgroundScene_CandyLand.SetActive(false);
        BackgroundScene_SpaceBase.SetActive(false);

        // Each case places the player at an anchor X, adds its actors relative to that anchor, and
        // sets the caption, music and background. The exit coordinates checked in the Update_*
        // routines are tuned to these anchors.
        switch (_levelType)
        {
            case LevelBuilder.LevelTypes.BlockTown:
                var blockTownAnchorX = -5.0f;
                // Player at x = -5 with four ghosts trailing 2 to 5 units behind it.
                // Update_BlockTown moves them all right at the same speed, so the spacing holds
                // until the player reaches x = 6.
                PlayerObject.gameObject.transform.position = new Vector3(blockTownAnchorX, 0f, 0);
                AddGhost(Ghost1, new Vector3(blockTownAnchorX - 2.0f, 0, 0));
                AddGhost(Ghost2, new Vector3(blockTownAnchorX - 3.0f, 0, 0));
                AddGhost(Ghost3, new Vector3(blockTownAnchorX - 4.0f, 0, 0));
                AddGhost(Ghost4, new Vector3(blockTownAnchorX - 5.0f, 0, 0));
                _uiLabelTop.text = "\nWelcome to Pac-Zania!\n\nLet's start our journey\ndown at Block Town.\n\nGood luck!";
                _playerJumpTime = 0.5f;
                _audioSourceMusic.PlayOneShot(SoundClip_IntermissionBlockTown);
                BackgroundScene_BlockTown.SetActive(true);
                break;

            case LevelBuilder.LevelTypes.PacManPark:
                var PacManAnchorX = 7.0f;
                PlayerObject.gameObject.transform.position = new Vector3(PacManAnchorX, 0f, 0);
                // Both frightened ghosts go ahead of the player's leftward path (x = 5 and 4,
                // player at 7), facing it via lookLeft. They move in the same direction, so the
                // player chases them.
                AddGhost(GhostFrightened, new Vector3(PacManAnchorX - 2.0f, 0, 0), true);
                AddGhost(GhostFrightened, new Vector3(PacManAnchorX - 3.0f, 0, 0), true);
                _uiLabelTop.text = "\nWe've reached PacMan's Park.\n\nLadies and gentlemen,\n\nit's the Pacman theatre!";
                _playerJumpTime = 0.5f;
                _audioSourceMusic.PlayOneShot(SoundClip_IntermissionPacManPark);
                BackgroundScene_PacManPark.SetActive(true);
                break;

            case LevelBuilder.LevelTypes.SandboxLand:
                var SandboxLandAnchorX = -6.0f;
                PlayerObject.gameObject.transform.position = new Vector3(SandboxLandAnchorX, 0f, 0);
                // Twelve small ghosts alternate between the two templates and trail the player at
                // x = -7 down to -18. Even n gives GhostSmall1, which also gives the even list
                // index used in Update_SandboxLand.
                for (int n = 0; n < 12; ++n)
                    AddGhost(n % 2 == 0 ? GhostSmall1 : GhostSmall2, new Vector3(SandboxLandAnchorX - n - 1.0f, 0, 0));
                _uiLabelTop.text = "\nFunkys at play.\n\nBe careful,\nbeware of jumping monsters!";
                _playerJumpTime = 0.5f;
                // Builds two rows of spinner blocks at z = -2 and z = 1, with x stepping 0.5 from
                // -5.0 to 4.5, giving 20 blocks per row and 40 in all.
                for (float centerx = -5.0f; centerx < 5.0f; centerx += 0.5f)
                {
                    AddSpinnerBlock(SpinnerBlock, new Vector3(centerx, 0, -2.0f), 0.6f);
                    AddSpinnerBlock(SpinnerBlock, new Vector3(centerx, 0, 1.0f), 0.6f);
                }
                // The clone gets scale zero, so it is invisible and its position is never moved.
                // It exists only so its PlayerScript produces a second jump height.
                _playerObjectClone = Instantiate(PlayerObject);
                _playerObjectClone.SetActive(true);
                _playerObjectClone.transform.localScale = Vector3.zero;
                // Starting at 1.1 against the shared 1.2 threshold, the clone first jumps after
                // 0.1 s and the player after 0.7 s. The 0.6 s gap is half the period, so the two
                // ghost groups bounce in alternation.
                _playerJumpTimeClone = 1.1f;
                _playerScriptClone = _playerObjectClone.GetComponent<PlayerScript>();
                _audioSourceMusic.PlayOneShot(SoundClip_IntermissionSandboxLand);
                BackgroundScene_SandboxLand.SetActive(true);
                break;

            case LevelBuilder.LevelTypes.JunglySteps:
                var JunglyStepsAnchorX = -6.0f;
                PlayerObject.gameObject.transform.position = new Vector3(JunglyStepsAnchorX, 0f, 0);
                // A lower chomp speed for this scene. Its exact effect is inside PlayerScript.
                PlayerObject.GetComponent<PlayerScript>().ChompSpeed = 0.5f;
                // A 12 by 12 ghost grid starts at 2 units behind and 4 units to the side of the
                // player, at (-8, 0, -4), and extends further back and along +z. Empty grid slots
                // come from AddGhostSquadron's random choice.
                AddGhostSquadron(PlayerObject.gameObject.transform.position + new Vector3(-2, 0, -4), 12, 12, 1.0f, 1.0f);
                _uiLabelTop.text = "\nLet's go to Jungly Steps.\n\nYou better watch out...\n\nAnyway, the show must go on!";
                _playerJumpTime = 0.5f;
                _audioSourceMusic.PlayOneShot(SoundClip_IntermissionJunglySteps);
                BackgroundScene_PacManPark.SetActive(true);
                break;

            case LevelBuilder.LevelTypes.IceFortress:
                var IceFortressAnchorX = 5.0f;
                PlayerObject.gameObject.transform.position = new Vector3(IceFortressAnchorX, 0f, 0);
                // Here the ghosts sit to the right of the player (x = 7 to 10). All of them slide
                // left with the player in Update_IceFortress, so they follow it.
                AddGhost(Ghost1, new Vector3(IceFortressAnchorX + 2.0f, 0, 0), true);
                AddGhost(Ghost2, new Vector3(IceFortressAnchorX + 3.0f, 0, 0), true);
                AddGhost(Ghost3, new Vector3(IceFortressAnchorX + 4.0f, 0, 0), true);
                AddGhost(Ghost4, new Vector3(IceFortressAnchorX + 5.0f, 0, 0), true);
                // Twenty randomly chosen and placed ice blocks. They are not tracked in any list
                // and stay still for the whole scene.
                for (int n = 0; n < 20; ++n)
                    AddIceBlock();
                _uiLabelTop.text = "\nBrrrr... It's freezing.\n\nThe ground is so slippery,\nit's hard to turn arond!";
                _playerJumpTime = 0.5f;
                _audioSourceMusic.PlayOneShot(SoundClip_IntermissionSandboxLand);
                BackgroundScene_IceFortress.SetActive(true);
                break;

            case LevelBuilder.LevelTypes.HauntedLibrary:
                var HauntedLibraryAnchorX = -6.0f;
                PlayerObject.gameObject.transform.position = new Vector3(HauntedLibraryAnchorX, 0f, 0);
                PlayerObject.GetComponent<PlayerScript>().ChompSpeed = 0.9f;
                // Two rows of books at z = 1 and z = -1, with x from -4.2 to 7.0 in steps of 0.7
                // (17 per row), bracketing the player's path along z = 0.
                for (var n = -6; n <= 10; ++n)
                {
                    AddBook(new Vector3(n * 0.7f, 0, 1.0f), 0.8f);
                    AddBook(new Vector3(n * 0.7f, 0, -1.0f), 0.8f);
                }
                // Ghosts start slightly sunk (y = -0.14) behind the far book row at z = 1.6.
                // Update_HauntedLibrary raises each one once the player gets near.
                AddGhost(Ghost1, new Vector3(HauntedLibraryAnchorX + 3.0f, -0.14f, 1.6f), false, true);
                AddGhost(Ghost2, new Vector3(HauntedLibraryAnchorX + 5.0f, -0.14f, 1.6f), false, true);
                AddGhost(Ghost3, new Vector3(HauntedLibraryAnchorX + 6.0f, -0.14f, 1.6f), false, true);
                AddGhost(Ghost4, new Vector3(HauntedLibraryAnchorX + 9.0f, -0.14f, 1.6f), false, true);
                _uiLabelTop.text = "\nIt sure is dark in the library.\n\nDid something just move\nbehind those books?!";
                _audioSourceMusic.PlayOneShot(SoundClip_IntermissionHauntedLibrary);
                BackgroundScene_HauntedLibrary.SetActive(true);
                // Move camera back a little to see more of the scene
                var backPosition = camera.transform.position;
                // Only z is changed. x and y keep the camera's placed values.
                backPosition.z = -1.4f;
                camera.transform.position = backPosition;
                // Change the scene environment for the haunted library to make it pitch-black  
                RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
                // Flat black ambient light, no skybox, no reflections and the main light off leave
                // the scene lit only by whatever light sources its own objects carry.
                RenderSettings.ambientLight = Color.black;
                RenderSettings.skybox = null;
                RenderSettings.reflectionIntensity = 0f;
                MainLight.gameObject.SetActive(false);
                break;

            case LevelBuilder.LevelTypes.Candyland:
                var CandylandAnchorX = -5.0f;
                PlayerObject.gameObject.transform.position = new Vector3(CandylandAnchorX, 0f, 0);
                _uiLabelTop.text = "\nThings seem unfamiliar.\nWe've tumbled into\na sugar-sweet wonderland!";
                _playerJumpTime = 0.5f;
                // Row one sits at z = 1 for n <= 1 and at z = 0 beyond. Row two sits at z = -1 for
                // n <= 0 and at z = -2 beyond. This opens a lane around z = 0 on the left and
                // around z = -1 on the right, matching the sidestep in Update_Candyland.
                for (var n = -6; n <= 10; ++n)
                {
                    AddCandy(new Vector3(n * 0.7f, 0, n > 1 ? 0 : 1), 0.7f);
                    AddCandy(new Vector3(n * 0.7f, 0, n > 0 ? -2 : -1), 0.7f);
                }
                _audioSourceMusic.PlayOneShot(SoundClip_IntermissionCandyland);
                BackgroundScene_CandyLand.SetActive(true);
                break;

            case LevelBuilder.LevelTypes.SpaceBase:
                var SpaceBaseAnchorX = -7.0f;
                PlayerObject.gameObject.transform.position = new Vector3(SpaceBaseAnchorX, 0f, 0);
                PlayerObject.GetComponent<PlayerScript>().ChompSpeed = 1.2f;
                // Ghosts on diagonal paths
                AddGhost(Ghost1, new Vector3(6f, 0f, 1.6f), false, true);
                AddGhost(Ghost2, new Vector3(1f, 1f, -4f), false, true);
                AddGhost(Ghost4, new Vector3(-3f, 2f, -2f), false, true);
                AddGhost(Ghost3, new Vector3(-7.5f, -15f, -6f), false, true, new Vector3(3f, 3f, 3f));
                _uiLabelTop.text = "\nI'm not sure what's\ngoing on, but everything seems\nto be floating away!";
                _playerJumpTime = 0.5f;
                _audioSourceMusic.PlayOneShot(SoundClip_IntermissionSpaceBase);
                BackgroundScene_SpaceBase.SetActive(true);
                break;

            default:
                // Any level type without an intermission goes straight to the main scene.
                SceneManager.LoadScene("PacZaniaScene");
                break;

        }

    }

    // Update is called once per frame
    void Update()
    {
        // Only one per-level routine runs each frame. Types with no case here only get the film
        // strip scroll and font sizing.
        sceneTime += Time.deltaTime;

        switch (_levelType)
        {
            case LevelBuilder.LevelTypes.BlockTown:
                Update_BlockTown();
                break;
            case LevelBuilder.LevelTypes.PacManPark:
                Update_PacManPark();
                break;
            case LevelBuilder.LevelTypes.SandboxLand:
                Update_SandboxLand();
                break;
            case LevelBuilder.LevelTypes.JunglySteps:
                Update_JunglySteps();
                break;
            case LevelBuilder.LevelTypes.IceFortress:
                Update_IceFortress();
                break;
            case LevelBuilder.LevelTypes.HauntedLibrary:
                Update_HauntedLibrary();
                break;
            case LevelBuilder.LevelTypes.Candyland:
                Update_Candyland();
                break;
            case LevelBuilder.LevelTypes.SpaceBase:
                Update_SpaceBase();
                break;

        }

        // Scroll the film strips
        _filmStripScrollOffset += _filmStripScrollSpeed * Time.deltaTime;
        // The offset is wrapped by the strip's laid-out width. For example, an offset of 1000 with
        // a width of 400 gives -1000 % 400 = -200, so the strip moves 200 units and then repeats
        // seamlessly.
        _filmStripLeft.transform.position = new Vector3(0, -_filmStripScrollOffset % _filmStripLeft.resolvedStyle.width, 0);
        _filmStripRight.transform.position = new Vector3(0, -_filmStripScrollOffset % _filmStripRight.resolvedStyle.width, 0);

        // Recomputed every frame so the text follows window resizes.
        SetUIFontSizes();
    }

    private void Update_BlockTown()
    {
        // Moves everything 2 units per second to the right. From x = -5 to the exit at x = 6 takes
        // 5.5 seconds.
        Vector3 scrollAmount = new Vector3(Time.deltaTime * 2, 0, 0);

        // Ghosts

        foreach (var ghost in Ghosts)
        {
            var ghostPos = ghost.gameObject.transform.position;

            ghostPos += scrollAmount;

            // The bob height comes from the ghost's own x instead of time, so trailing ghosts stay
            // out of phase with one another, within ±0.05 units.
            ghostPos.y = (float)Math.Sin(ghostPos.x * 5f) * 0.05f;

            ghost.gameObject.transform.position = ghostPos;
        }

        // Player
        Vector3 playerPos = PlayerObject.gameObject.transform.position + scrollAmount;

        // With the threshold at 1.2, the player jumps every 1.2 s after the first 0.7 s.
        _playerJumpTime += Time.deltaTime;
        if (_playerJumpTime > 1.2f)
        {
            _playerJumpTime = 0;
            _playerScript.Jump(_levelType);
            if (_jumpSoundActive)
            {
                _audioSourceEffects.PlayOneShot(SoundClip_Jump);
            }
        }

        // Height comes straight from PlayerScript's jump state, so y returns to that value
        // whenever no jump is active.
        playerPos.y = _playerScript.CurrentJumpHeight;
        PlayerObject.gameObject.transform.position = playerPos;

        // LoadScene is requested as soon as x reaches 6.
        if (playerPos.x >= 6.0f)
        {
            // Transition to next scene
            SceneManager.LoadScene("PacZaniaScene");
        }
    }

    private void Update_PacManPark()
    {
        // Phase 0 moves everything left at 2 units per second. From x = 7 to -6 takes 6.5 seconds.
        Vector3 shift = new Vector3(-Time.deltaTime * 2, 0, 0);
        if (_phase == 0)
        {
            // At the left turning point, the two frightened ghosts are destroyed and replaced by a
            // large squadron behind the player. From here the whole group reverses.
            if (PlayerObject.gameObject.transform.position.x <= -6.0f)
            {
                // Transition phase
                _phase = 1;
                ClearAllGhosts();
                AddGhostSquadron(PlayerObject.gameObject.transform.position + new Vector3(-2, 0, -4), 16, 12, 1.0f, 1.0f);
            }
        }
        else
        {
            // Reverse shift
            shift = -shift;

            _playerJumpTime += Time.deltaTime;
            if (_playerJumpTime > 1.25f)
            {
                _playerJumpTime = 0;
                _playerScript.Jump(_levelType);
                if (_jumpSoundActive)
                {
                    _audioSourceEffects.PlayOneShot(SoundClip_Jump);
                }
            }

            // Transition to next scene
            if (PlayerObject.gameObject.transform.position.x >= 10f)
            {
                // Transition to next scene
                SceneManager.LoadScene("PacZaniaScene");
            }
        }

        // Ghosts

        foreach (var ghost in Ghosts)
        {
            var ghostPos = ghost.gameObject.transform.position;

            ghostPos += shift;

            // Using x + z spreads the bob phase across the squadron's 2D grid, not only along x.
            ghostPos.y = (float)Math.Sin((ghostPos.x + ghostPos.z) * 5f) * 0.05f;

            ghost.gameObject.transform.position = ghostPos;
        }

        // Player
        Vector3 playerPos = PlayerObject.gameObject.transform.position + shift;
        playerPos.y = _playerScript.CurrentJumpHeight;
        PlayerObject.gameObject.transform.position = playerPos;
        // Points the player's forward axis opposite to the motion vector, so it flips by 180
        // degrees when the phase changes.
        Quaternion targetRotation = Quaternion.LookRotation(-shift, Vector3.up);
        PlayerObject.transform.rotation = targetRotation;
    }

    private void Update_SandboxLand()
    {
        // Same 2 units per second rightward scroll as BlockTown. From x = -6 to the exit at 11
        // takes 8.5 seconds.
        Vector3 scrollAmount = new Vector3(Time.deltaTime * 2, 0, 0);

        // Ghosts
        foreach (var ghost in Ghosts)
        {
            var ghostPos = ghost.gameObject.transform.position;

            ghostPos += scrollAmount;

            ghostPos.y = (float)Math.Sin(ghostPos.x * 5f) * 0.05f;

            // Ghosts are angry
            if ((Ghosts.IndexOf(ghost) % 2) != 0)
            {
                // Odd-indexed ghosts (GhostSmall2 copies) jump along with the player, at half its
                // height, while it is off the ground. Otherwise they keep the sine bob set just
                // above.
                if (_playerScript.CurrentJumpHeight > 0)
                {
                    ghostPos.y = _playerScript.CurrentJumpHeight / 2.0f;
                }
            }
            else
            {
                // Even-indexed ghosts follow the invisible clone's jump, which is half a period
                // out of step with the player's.
                if (_playerScriptClone.CurrentJumpHeight > 0)
                {
                    ghostPos.y = _playerScriptClone.CurrentJumpHeight / 2.0f;
                }
            }

            ghost.gameObject.transform.position = ghostPos;
        }

        // Player
        Vector3 playerPos = PlayerObject.gameObject.transform.position + scrollAmount;

        _playerJumpTime += Time.deltaTime;
        if (_playerJumpTime > 1.2f)
        {
            _playerJumpTime = 0;
            _playerScript.Jump(_levelType);
            if (_jumpSoundActive)
            {
                _audioSourceEffects.PlayOneShot(SoundClip_Jump);
            }
        }

        playerPos.y = _playerScript.CurrentJumpHeight;
        PlayerObject.gameObject.transform.position = playerPos;

        // Player clone

        _playerJumpTimeClone += Time.deltaTime;
        // The clone jumps silently on its own 1.2 s timer. Its position is never updated.
        if (_playerJumpTimeClone > 1.2f)
        {
            _playerJumpTimeClone = 0;
            _playerScriptClone.Jump(_levelType);
        }

        // Spinner blocks
        foreach (var block in SpinnerBlocks)
        {
            // Rotation about X is t*x*90 + x*10 + t*60 degrees, so each block's spin rate depends
            // on its x. For example, x = -5 gives -390*t - 50 and x = 2 gives 240*t + 20, making
            // the rows ripple.
            block.gameObject.transform.rotation = Quaternion.Euler(
                Time.realtimeSinceStartup * block.gameObject.transform.position.x * 90f +
                block.gameObject.transform.position.x * 10f +
                Time.realtimeSinceStartup * 60f, 0f, 0f);
        }

        // Transition to next scene
        if (playerPos.x >= 11.0f)
        {
            SceneManager.LoadScene("PacZaniaScene");
        }
    }

    private void Update_JunglySteps()
    {
        // Phase 0 runs everything right at 5 units per second. From x = -6 to the switch at x = 20
        // takes 5.2 seconds.
        Vector3 shift = new Vector3(Time.deltaTime * 5, 0, 0);

        if (_phase == 0)
        {
            _playerJumpTime += Time.deltaTime;
            if (_playerJumpTime > 1.2f)
            {
                _playerJumpTime = 0;
                _playerScript.Jump(_levelType);
                if (_jumpSoundActive)
                {
                    _audioSourceEffects.PlayOneShot(SoundClip_Jump);
                }
            }

            if (PlayerObject.gameObject.transform.position.x >= 20f)
            {
                // The second part starts: the squadron is replaced, and the player is moved to (0,
                // 0, 6) to walk toward -z.
                _phase = 1;
                ClearAllGhosts();
                PlayerObject.gameObject.transform.position = new Vector3(0, 0, 6f);
                // Two frightened 8 by 6 grids at spacing 2, which puts ghosts 1.4 apart. The
                // second grid is offset by 0.7 in x and z, half that step, so its ghosts fill the
                // diagonal gaps of the first.
                AddGhostSquadron(PlayerObject.gameObject.transform.position + new Vector3(8, 0, 4), 8, 6, 2.0f, 2.0f, false, true, true);
                AddGhostSquadron(PlayerObject.gameObject.transform.position + new Vector3(7.3f, 0, 4.7f), 8, 6, 2.0f, 2.0f, false, true, true);
                // Add a frightened ghost
                AddGhost(GhostFrightened, PlayerObject.gameObject.transform.position + new Vector3(-4, 0, 8), false, true);
                // Add ghost that will grow from normal size to bigger size
                scaledGhost = AddGhost(Ghost5, PlayerObject.gameObject.transform.position + new Vector3(0, 0, 13), false, true, new Vector3(2f, 2f, 2f));
            }
        }
        else
        {
            // In phase 1 everything moves toward -z at 4 units per second. From z = 6 to the exit
            // at z = -20 takes 6.5 seconds. The jump timer is not advanced in this phase.
            shift = new Vector3(0, 0, Time.deltaTime * -4.0f);

            // Transition to next scene
            if (PlayerObject.gameObject.transform.position.z <= -20f)
            {
                SceneManager.LoadScene("PacZaniaScene");
            }
        }

        // Ghosts
        foreach (var ghost in Ghosts)
        {
            var ghostPos = ghost.gameObject.transform.position;

            ghostPos += shift;

            // A slower phase factor (2 instead of 5) than the other scenes gives a longer bob wave
            // across the crowd.
            ghostPos.y = (float)Math.Sin((ghostPos.x + ghostPos.z) * 2f) * 0.05f;

            // Which is the scaled ghost...
            if (ghost == scaledGhost)
            {
                ghostPos.y += 1f;
            }

            ghost.gameObject.transform.position = ghostPos;
        }

        // Player
        Vector3 playerPos = PlayerObject.gameObject.transform.position + shift;
        playerPos.y = _playerScript.CurrentJumpHeight;
        PlayerObject.gameObject.transform.position = playerPos;
        Quaternion targetRotation = Quaternion.LookRotation(-shift, Vector3.up);
        PlayerObject.transform.rotation = targetRotation;
    }

    private void Update_IceFortress()
    {
        // The player and ghosts slide left at 1.8 units per second. From x = 5 to the exit at -12
        // takes about 9.4 seconds.
        Vector3 shift = new Vector3(Time.deltaTime * -1.8f, 0, 0);

        // Ghosts
        foreach (var ghost in Ghosts)
        {
            var ghostPos = ghost.gameObject.transform.position;

            ghostPos += shift;

            ghostPos.y = (float)Math.Sin(ghostPos.x * 5f) * 0.05f;

            ghost.gameObject.transform.position = ghostPos;
        }

        // Player
        Vector3 playerPos = PlayerObject.gameObject.transform.position + shift;
        // Before x = 0 the player faces away from its leftward motion. After that, the branch
        // below turns it.
        Quaternion targetRotation = Quaternion.LookRotation(-shift, Vector3.up);
        if (playerPos.x <= 0f)
        {
            // Turn around
            var turnAmount = Math.Max(playerPos.x * 200.0f, -180.0f);
            // Yaw is clamp(x * 200, -180) + 90. At x = 0 that is 90 degrees, at x = -0.45 it is 0,
            // and from x = -0.9 on it stays at -90, a 180 degree turn while still sliding left.
            targetRotation = Quaternion.Euler(0, turnAmount + 90, 0);
        }
        PlayerObject.transform.rotation = targetRotation;
        // No jump is triggered in this scene, so the height depends only on PlayerScript's
        // existing jump state.
        playerPos.y = _playerScript.CurrentJumpHeight;
        PlayerObject.gameObject.transform.position = playerPos;

        // Transition to next scene
        if (playerPos.x <= -12.0f)
        {
            SceneManager.LoadScene("PacZaniaScene");
        }
    }

    private void Update_HauntedLibrary()
    {
        Vector3 shift = new Vector3(Time.deltaTime * 1.7f, 0, 0);

        // Player
        Vector3 playerPos = PlayerObject.gameObject.transform.position + shift;
        // The player's y is not touched here, and there is no jump, so it stays at its start
        // height.
        Quaternion targetRotation = Quaternion.LookRotation(-shift, Vector3.up);
        PlayerObject.transform.rotation = targetRotation;
        PlayerObject.gameObject.transform.position = playerPos;

        foreach (var ghost in Ghosts)
        {
            // Animate full ghosts
            var ghostPos = ghost.gameObject.transform.position;

            // A ghost starts rising once it is no more than 2 units ahead of the player, at 0.4
            // units per second, until it reaches 0.5. From -0.14 that takes about 1.6 seconds.
            // Ghosts the player has passed also satisfy this test.
            if (ghost.transform.position.x <= playerPos.x + 2.0f)
            {
                if (ghost.transform.position.y < 0.5f)
                {
                    ghostPos += new Vector3(0, Time.deltaTime * 0.4f, 0);
                }
            }

            ghost.gameObject.transform.position = ghostPos;

            // Only horizontal direction counts. The squared-length guard skips the turn when the
            // player is almost directly above or below, where LookRotation has no usable
            // direction.
            var diffToPlayer = playerPos - ghost.transform.position;
            diffToPlayer.y = 0f;
            if (diffToPlayer.sqrMagnitude > 0.001f)
            {
                Quaternion lookRotation = Quaternion.LookRotation(diffToPlayer);
                // The ghost's yaw is 80% of the heading to the player plus a fixed 220 degree
                // offset. For example, a heading of 90 degrees gives 292 degrees.
                var turnAmount = lookRotation.eulerAngles.y * 0.8f + 220f;
                ghost.transform.rotation = Quaternion.Euler(0f, turnAmount, 0);
            }
        }

        // Transition to next scene
        if (playerPos.x > 9.0f)
        {
            // The player moves 1.7 units per second from x = -6, so this exit comes after roughly
            // 8.8 seconds.
            SceneManager.LoadScene("PacZaniaScene");
        }
    }

    private void Update_Candyland()
    {
        Vector3 shift;

        // The path has three legs at 2 units per second: right until x passes 0.7, then toward -z
        // until z drops below -1, then right again to the exit at x = 6. This gives a one-unit
        // sidestep between the candy rows.
        if (PlayerObject.gameObject.transform.position.x <= 0.7f)
        {
            shift = new Vector3(Time.deltaTime * 2, 0, 0);
        }
        else if (PlayerObject.gameObject.transform.position.z >= -1f)
        {
            shift = new Vector3(0, 0, -Time.deltaTime * 2);
        }
        else
        {
            shift = new Vector3(Time.deltaTime * 2, 0, 0);
        }

        // Player
        Vector3 playerPos = PlayerObject.gameObject.transform.position + shift;
        PlayerObject.gameObject.transform.position = playerPos;
        var moveDirection = -shift;
        if (moveDirection != Vector3.zero)
        {
            Quaternion targetRotation = Quaternion.LookRotation(moveDirection, Vector3.up);
            // Slerp with factor 20*deltaTime eases the turn over several frames when the leg
            // changes, instead of snapping.
            PlayerObject.transform.rotation = Quaternion.Slerp(PlayerObject.transform.rotation, targetRotation, 20f * Time.deltaTime);
        }

        // Transition to next scene
        if (playerPos.x >= 6.0f)
        {
            SceneManager.LoadScene("PacZaniaScene");
        }
    }

    private void Update_SpaceBase()
    {
        // The player drifts right, up and slightly toward -z. From x = -7 to the exit at x = 7
        // takes 10 seconds and raises y by 4.
        Vector3 shift = new Vector3(Time.deltaTime * 1.4f, Time.deltaTime * 0.4f, Time.deltaTime * -0.2f);

        // Player
        Vector3 playerPos = PlayerObject.gameObject.transform.position + shift;
        PlayerObject.gameObject.transform.position = playerPos;
        var moveDirection = -shift;
        if (moveDirection != Vector3.zero)
        {
            Quaternion targetRotation = Quaternion.LookRotation(moveDirection, Vector3.up);
            PlayerObject.transform.rotation = Quaternion.Slerp(PlayerObject.transform.rotation, targetRotation, 20f * Time.deltaTime);
        }

        // Ghosts
        foreach (var ghost in Ghosts)
        {
            // The index picks each ghost's drift and spin. Indices 0 to 3 match the four AddGhost
            // calls in Start, and any others would take the default drift.
            var index = Ghosts.IndexOf(ghost);
            var spinRate = 0.0f;
            var extraAngle = 0.0f;
            var doLookAtHeading = true;
            switch (index)
            {
                case 0:
                    shift = new Vector3(Time.deltaTime * -2f, Time.deltaTime * 0.7f, Time.deltaTime * -0.4f);
                    spinRate = 45f;
                    extraAngle = 180f;
                    break;
                case 1:
                    shift = new Vector3(Time.deltaTime * -0.5f, Time.deltaTime * 0.3f, Time.deltaTime * 0.5f);
                    spinRate = -30f;
                    break;
                case 2:
                    shift = new Vector3(Time.deltaTime * 0.8f, Time.deltaTime * 0.4f, Time.deltaTime * 0.2f);
                    spinRate = 70f;
                    break;
                case 3:
                    // The tripled ghost rises 3 units per second, going from y = -15 to about 15
                    // over the 10 second scene. It keeps only its spin and does not face its
                    // motion.
                    shift = new Vector3(Time.deltaTime * 1.5f, Time.deltaTime * 3f, Time.deltaTime * 0f);
                    spinRate = -50f;
                    doLookAtHeading = false;
                    break;
                default:
                    shift = new Vector3(Time.deltaTime * 1f, 0, 0);
                    break;
            }

            // This shift is the per-ghost drift chosen above, replacing the player's shift, which
            // was applied before this loop.
            ghost.gameObject.transform.position += shift;

            var ghostMoveDirection = -shift;
            if (ghostMoveDirection != Vector3.zero)
            {
                var targetRotation = Quaternion.identity;
                if (doLookAtHeading)
                {
                    targetRotation *= Quaternion.LookRotation(ghostMoveDirection, Vector3.up);
                }

                // The spin angle is sceneTime * spinRate + extraAngle degrees about the ghost's
                // local up axis, applied after any heading. For example, index 0 at 2 seconds
                // turns 2*45 + 180 = 270 degrees.
                targetRotation *= Quaternion.Euler(0f, sceneTime * spinRate + extraAngle, 0);

                ghost.gameObject.transform.rotation = targetRotation;
            }
        }

        // Transition to next scene
        if (playerPos.x >= 7.0f)
        {
            SceneManager.LoadScene("PacZaniaScene");
        }
    }

    /// <summary>
    /// Copies the template, activates it, places it and appends it to Ghosts. lookLeft wins over
    /// lookDown when both are true, and a scale is applied only when one is given. The instance is
    /// returned so callers can keep it, as JunglySteps does with scaledGhost.
    /// </summary>
    GameObject AddGhost(GameObject ghostObject, Vector3 position, bool lookLeft = false, bool lookDown = false, Vector3? scale = null)
    {
        var ghost = Instantiate(ghostObject);
        ghost.SetActive(true);
        ghost.gameObject.transform.position = position;
        if (lookLeft)
        {
            Quaternion lookRotation = Quaternion.LookRotation(new Vector3(1f, 0f, 0.5f), Vector3.up);
            ghost.gameObject.transform.rotation = lookRotation;
        }
        else if (lookDown)
        {
            Quaternion lookRotation = Quaternion.LookRotation(new Vector3(0f, 0f, 1f), Vector3.up);
            ghost.gameObject.transform.rotation = lookRotation;
        }

        if (scale != null)
        {
            ghost.gameObject.transform.localScale = scale.Value;
        }

        Ghosts.Add(ghost);

        return ghost;
    }

    /// <summary>
    /// Destroys every tracked ghost and empties the list, so later index-based logic starts from
    /// zero.
    /// </summary>
    void ClearAllGhosts()
    {
        foreach (GameObject go in Ghosts)
        {
            Destroy(go);
        }

        Ghosts.Clear();
    }

    /// <summary>
    /// Lays a countx by countz grid. Each step is 0.7 * spacing, with x going back from position.x
    /// and z going forward from position.z. For example, with spacing 1 the cell (2, 3) lands at
    /// (position.x - 1.4, 0, position.z + 2.1). All ghosts start at y = 0.
    /// </summary>
    void AddGhostSquadron(Vector3 position, int countx = 16, int countz = 12, float spacingx = 1.0f, float spacingz = 1.0f, bool lookLeft = false, bool lookDown = false, bool frightened = false)
    {
        for (int x = 0; x < countx; ++x)
        {
            for (int z = 0; z < countz; ++z)
            {
                GameObject prefab = null;

                // Randomly select a ghost
                switch (UnityEngine.Random.Range(0, 5))
                {
                    // Range(0, 5) on ints returns 0 to 4. A roll of 4 leaves prefab null, so about
                    // one slot in five stays empty unless frightened forces GhostFrightened, which
                    // fills every slot.
                    case 0:
                        prefab = Ghost1;
                        break;
                    case 1:
                        prefab = Ghost2;
                        break;
                    case 2:
                        prefab = Ghost3;
                        break;
                    case 3:
                        prefab = Ghost4;
                        break;
                }

                // Override if frightened
                if (frightened)
                {
                    prefab = GhostFrightened;
                }

                if (prefab != null)
                {
                    AddGhost(prefab, new Vector3(position.x - x * 0.7f * spacingx, 0, position.z + z * 0.7f * spacingz), lookLeft, lookDown, null);
                }
            }
        }
    }

    /// <summary>
    /// Instantiates, activates and uniformly scales a block, then records it in SpinnerBlocks for
    /// Update_SandboxLand to rotate.
    /// </summary>
    void AddSpinnerBlock(GameObject SpinnerBlockObject, Vector3 position, float scale)
    {
        var block = Instantiate(SpinnerBlockObject);
        block.SetActive(true);
        block.gameObject.transform.position = position;
        block.gameObject.transform.localScale = new Vector3(scale, scale, scale);
        SpinnerBlocks.Add(block);
    }

    void AddIceBlock()
    {
        GameObject blockTypeToUse;
        // The integer Range excludes its upper bound, so values 0 to 3 map to the four ice
        // templates with equal chance.
        int blockType = UnityEngine.Random.Range(0, 4);
        switch (blockType)
        {
            case 0:
                blockTypeToUse = Ice1;
                break;
            case 1:
                blockTypeToUse = Ice2;
                break;
            case 2:
                blockTypeToUse = Ice3;
                break;
            default:
                blockTypeToUse = Ice4;
                break;
        }

        // x falls in -4 to 3 and z in -3 to 2. A block rolled onto z = 0 is pushed to z = 1, so
        // none lands on the z = 0 line that the player and ghosts travel.
        var position = new Vector3(UnityEngine.Random.Range(-4, 4), -0.3f, UnityEngine.Random.Range(-3, 3));
        if (position.z == 0f)
        {
            position += new Vector3(0, 0, 1);
        }
        var block = Instantiate(blockTypeToUse, position, Quaternion.identity);

        // Random yaw and pitch scatter the blocks. Roll stays 0.
        var angleY = UnityEngine.Random.Range(0f, 360f);
        var rotation = Quaternion.Euler(UnityEngine.Random.Range(0f, 360f), angleY, 0.0f);
        block.transform.rotation = rotation;
        block.SetActive(true);
    }

    void AddBook(Vector3 position, float scale)
    {
        var book = Instantiate(Books, position, Quaternion.identity);
        // Yaw is a random quarter turn (0, 90, 180 or 270) plus an integer jitter of -10 to 9
        // degrees. Each of two coin flips may then add a flip over X or a 90 degree tip about Z,
        // so books lie in varied poses.
        var rotation =
            Quaternion.AngleAxis(UnityEngine.Random.Range(0, 4) * 90.0f + UnityEngine.Random.Range(-10, 10), Vector3.up);
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            rotation *= Quaternion.AngleAxis(180.0f, Vector3.right);
        }
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            rotation *= Quaternion.AngleAxis(90.0f, Vector3.forward);
        }
        book.transform.localScale = new Vector3(scale, scale, scale);
        book.transform.rotation = rotation;
        book.SetActive(true);
    }

    void AddCandy(Vector3 position, float scale)
    {
        GameObject candyTypeToUse;
        // The integer Range returns 0 to 3, so each of the four candy templates is equally likely.
        int candyType = UnityEngine.Random.Range(0, 4);
        switch (candyType)
        {
            case 0:
                candyTypeToUse = Candy1;
                break;
            case 1:
                candyTypeToUse = Candy2;
                break;
            case 2:
                candyTypeToUse = Candy3;
                break;
            default:
                candyTypeToUse = Candy4;
                break;
        }

        // The small random yaw of -20 to 19 degrees is given to Instantiate and set again on the
        // instance.
        var rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(-20, 20), Vector3.up);
        var candy = Instantiate(candyTypeToUse, position, rotation);
        candy.transform.localScale = new Vector3(scale, scale, scale);

        candy.transform.rotation = rotation;
        candy.SetActive(true);
    }

    void SetUIFontSizes()
    {
        var scale1080p = 40.0f;
        // Scales a 40 pt size measured at 1920 px width and clamps it to 10 to 48. For example,
        // 1280 px wide gives 26.7, while 3840 px gives 80, which is clamped to 48.
        var scaleFactor = Screen.width / 1920.0f;
        var clampedFontSize = Mathf.Clamp(scale1080p * scaleFactor, 10.0f, 48.0f);
        _uiLabelTop.style.fontSize = clampedFontSize;
        _uiLabelBottom.style.fontSize = clampedFontSize;
    }
}
