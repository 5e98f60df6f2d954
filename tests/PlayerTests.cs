/*
 * Plays the game end to end through the GameTest harness. Each Fact loads a scene with Play, feeds
 * key, "wait" and "show" commands through Do, and then checks the printed screen,
 * Program.SceneName, Engine.SoundsPlayed, the GameState statics, and private component fields read
 * or written by reflection. The harness constructor empties the data folder and calls Restart, so
 * every test begins from default settings. A mid-test Restart shows what was kept in saved
 * preferences. Many tests call HoldGhosts once the level has started, so a ghost touches the
 * player only after SendGhostToPlayer places it on the player's map position.
 */
using System.Linq;
using Assembly_CSharp;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

// One test for each thing a player does, run through the example's scenes as a player does it
public class PlayerTests : GameTest
{
    [Fact]
    public void TitleScreen()
    {
        // The expected list includes the version label built from Application.version, so the
        // check follows whatever version the engine reports.
        string screen = Play("TitleScene", "wait 400", "show");
        foreach (string item in new[] { "Start Game", "Settings", "View Highscores", "Credits", "Buy me a Coffee", "Quit Game", "v" + Application.version })
        {
            Assert.Contains(item, screen);
        }
        // The "> " prefix marks the focused item in the printed menu, and Start Game holds the
        // focus on arrival.
        Assert.Contains("> Start Game", screen);

        // The logo wobbles
        Quaternion logo = Named("Logo").transform.rotation;
        // Quaternion is a struct, so logo keeps the rotation from before the ten frames and a
        // later change shows as inequality.
        Do("wait 10");
        Assert.NotEqual(logo, Named("Logo").transform.rotation);

        // Down moves the focus with a beep, and the ghosts turn
        Engine.SoundsPlayed.Clear();
        // The sound log is cleared first so the beep check below can only be met by this arrow
        // press. The yaw is compared to one decimal place: 35 before, and under 34 after five
        // frames, so the ghost has turned by at least a degree.
        Assert.Equal(35f, Named("GhostLeft").transform.eulerAngles.y, 1);
        screen = Do("downArrow", "wait 5", "show");
        Assert.Contains("> Settings", screen);
        Assert.Contains("SoundClip_MenuBeep", Engine.SoundsPlayed);
        Assert.True(Named("GhostLeft").transform.eulerAngles.y < 34f);
        Assert.Contains("> Start Game", Do("upArrow", "show"));

        // Escape in a submenu takes its last item, Back
        Assert.Contains("> Display Settings", Do("downArrow", "wait 20", "space", "wait 20", "show"));
        // Down then Space opens Settings, where Display Settings, the first item, holds the focus.
        // Escape then takes Back, so the main menu returns with Settings focused, and Quit Game
        // being listed shows the whole main list is back.
        screen = Do("escape", "wait 20", "show");
        Assert.Contains("> Settings", screen);
        Assert.Contains("Quit Game", screen);
    }

    [Fact]
    public void StartGame()
    {
        Play("TitleScene", "wait 30", "space");
        // With MaxLevelReached at 1, Start Game goes to the intermission rather than to the level
        // select.
        Assert.Equal("IntermissionScene", Program.SceneName);
        WaitFor(() => Program.SceneName == "PacZaniaScene");
        Assert.Contains("ROUND 1", Do("wait 1", "show"));

        // A game that reached level 3 returns to the title: the level is saved
        GameState.CurrentLevel = 3;
        // The level and score are set directly to stand for a game in progress; going back to the
        // title writes MaxLevelReached into PlayerPrefs.
        GameState.PlayerScore = 60;
        Play("TitleScene", "wait 30");
        Assert.Equal(3, PlayerPrefs.GetInt("MaxLevelReached"));

        // From then on Start Game opens the level select, after a restart too
        Restart();
        // Restart puts the in-memory MaxLevelReached back to 1, so reaching the level select
        // proves the value was reloaded from the saved preferences.
        Play("TitleScene", "wait 30", "space");
        Assert.Equal("LevelSelectScene", Program.SceneName);
    }

    [Fact]
    public void LevelSelect()
    {
        // SaveSettings followed by Restart makes level 2 the highest reached through the saved
        // settings, not just through the in-memory value.
        GameSettings.MaxLevelReached = 2;
        GameSettings.SaveSettings();
        Restart();
        // The expected strings join a card's texts with " / ". Level 3 is locked because it lies
        // one past MaxLevelReached.
        Assert.Contains("Level 1 / Block Town", Play("LevelSelectScene", "wait 5", "show"));
        Assert.Contains("Level 2 / Candyland", Do("rightArrow", "show"));
        Assert.Contains("Level 3 / >> Locked << / Finish level 2 to unlock", Do("rightArrow", "show"));

        // Jump on a locked level plays the locked sound and stays
        Do("space");
        Assert.Contains("SoundClip_LevelLocked", Engine.SoundsPlayed);
        Assert.Equal("LevelSelectScene", Program.SceneName);

        // Jump on an open level plays its intermission
        Do("leftArrow", "space");
        // Left goes back to level 2, which is open, and CurrentLevel takes the number of the
        // chosen card.
        Assert.Equal("IntermissionScene", Program.SceneName);
        Assert.Equal(2, GameState.CurrentLevel);

        // Pause or QuitGame returns to the title
        Play("LevelSelectScene", "wait 5", "p");
        // The pause key "p" and escape each leave the level select for the title.
        Assert.Equal("TitleScene", Program.SceneName);
        Play("LevelSelectScene", "wait 5", "escape");
        Assert.Equal("TitleScene", Program.SceneName);
    }

    [Fact]
    public void Intermission()
    {
        // Each tuple pairs a line of a level's intermission text with its clip and is indexed by
        // level − 1; levels 5 and 6 share a clip.
        var intermissions = new (string text, string clip)[]
        {
            ("Welcome to Pac-Zania!", "SoundClip_IntermissionBlockTown"),
            ("a sugar-sweet wonderland!", "SoundClip_IntermissionCandyland"),
            ("We've reached PacMan's Park.", "SoundClip_IntermissionPacManPark"),
            ("to be floating away!", "SoundClip_IntermissionSpaceBase"),
            ("Funkys at play.", "SoundClip_IntermissionSandboxLand"),
            ("Brrrr... It's freezing.", "SoundClip_IntermissionSandboxLand"),
            ("Let's go to Jungly Steps.", "SoundClip_IntermissionJunglySteps"),
            ("It sure is dark in the library.", "SoundClip_IntermissionHauntedLibrary"),
        };
        for (int level = 1; level <= 8; level++)
        {
            GameState.CurrentLevel = level;
            // Play reloads the intermission for the new CurrentLevel on each pass, and one frame
            // is enough for the text and clip to be in place.
            Assert.Contains(intermissions[level - 1].text, Play("IntermissionScene", "wait 1", "show"));
            Assert.Contains(intermissions[level - 1].clip, Engine.SoundsPlayed);
            // Vector3 is a struct, so start keeps the position from this frame; 30 frames later
            // the intermission's player figure must have moved.
            Vector3 start = Player.position;
            Do("wait 30");
            Assert.NotEqual(start, Player.position);
            WaitFor(() => Program.SceneName == "PacZaniaScene");
            Assert.Contains($"ROUND {level}", Do("wait 1", "show"));
        }
    }

    [Fact]
    public void PlayLevel_BuildsTheMazeAndScoresDots()
    {
        // The header's middle text is empty, which gives the two spaces between the slashes.
        string screen = Play("PacZaniaScene", "wait 1", "show");
        Assert.Contains("ROUND 1 /  / LET'S GO TO BLOCK TOWN", screen);
        // Both counts come from level 1's map string: each '.' or 'o' becomes a pickup, and each
        // 'o' a pickup tagged PowerPill.
        string map = LevelBuilder.GetLevelData(1).LevelLayout.LevelMap;
        Assert.Equal(map.Count(c => c == '.' || c == 'o'), All<PickupScript>().Count());
        Assert.Equal(map.Count(c => c == 'o'), All<PickupScript>().Count(p => p.tag == "PowerPill"));
        Assert.Equal(4, Ghosts.Count);
        HoldGhosts();

        // After the start freeze the player runs left over a dot: +60
        Do("wait 130");
        // After 131 frames the score is still 0 because the start freeze has not ended. After 20
        // more frames the player, moving left by default, has eaten one dot worth 60.
        Assert.Equal(0, GameState.PlayerScore);
        Do("wait 20");
        Assert.Equal(60, GameState.PlayerScore);

        // Level 8 has Sue, two Funkys and Spunky besides the four
        GameState.CurrentLevel = 8;
        // Level 8 adds four ghosts to the usual four, and two of them are named GhostObjectSmall.
        Play("PacZaniaScene", "wait 1");
        Assert.Equal(8, Ghosts.Count);
        Assert.Equal(2, Ghosts.Count(g => g.name == "GhostObjectSmall"));

        // Level 17 has level 1's map with all the extra ghosts; a new game's level 1 has the four again
        GameState.CurrentLevel = 17;
        // Level 17 reuses level 1's map but still has eight ghosts, while CurrentLevel 1 gives
        // four, so the extra ghosts follow the level number and not the map.
        Play("PacZaniaScene", "wait 1");
        Assert.Equal(8, Ghosts.Count);
        GameState.CurrentLevel = 1;
        Play("PacZaniaScene", "wait 1");
        Assert.Equal(4, Ghosts.Count);
    }

    [Fact]
    public void Movement()
    {
        // A reverse turns at once; a wall stops the player
        Play("PacZaniaScene", "wait 140");
        // By frame 140 the player is past the start freeze and running left, so a right press is a
        // reverse.
        HoldGhosts();
        float x = Player.position.x;
        // The reverse applies at once, so x grows within five frames. After 150 more frames the
        // player stands at the right wall, 5 units from its start at (0, 0, −4).
        Do("rightArrow 2", "wait 5");
        Assert.True(Player.position.x > x);
        Do("wait 150");
        Assert.Equal(new Vector3(5f, 0f, -4f), Player.position);

        // Jump goes up and comes down; on Space Base it is slower
        Do("space 2", "wait 20");
        // The jump is above 0.5 after 20 frames and back on the floor at y = 0 by frame 80. On
        // level 4 it is still above 0.5 after 60 frames, which is how the slower jump shows.
        Assert.True(Player.position.y > 0.5f);
        Do("wait 60");
        Assert.Equal(0f, Player.position.y);
        GameState.CurrentLevel = 4;
        Play("PacZaniaScene", "wait 130");
        HoldGhosts();
        Do("space 2", "wait 60");
        Assert.True(Player.position.y > 0.5f);

        // On ice a reverse is refused and the player slides on
        GameState.CurrentLevel = 6;
        // On level 6 the right press is refused, so x keeps falling as the player slides on to the
        // left.
        Play("PacZaniaScene", "wait 130");
        HoldGhosts();
        x = Player.position.x;
        Do("rightArrow 2", "wait 5");
        Assert.True(Player.position.x < x);

        // A wrapped level wraps the player round to the other side
        GameState.CurrentLevel = 3;
        Play("PacZaniaScene", "wait 130");
        HoldGhosts();
        // The player is placed by reflection at map x 0.1 moving toward −x. Level 3 wraps, so 30
        // frames later its map x is past 22, on the far side.
        Set(Game, "PlayerPositionVector", new Vector3(0.1f, 0f, 11f));
        Set(Game, "PlayerMovementVector", new Vector3(-1f, 0f, 0f));
        Do("wait 30");
        Assert.True(PlayerOnMap.x > 22f);
    }

    [Fact]
    public void PowerPillAndEatenGhostScores()
    {
        // Left to the wall, then down over a dot and a power pill: +60 +300, ghosts frightened
        Play("PacZaniaScene", "wait 130");
        // After 250 frames the player is at the left wall. Down then runs it along a column worth
        // 60 + 300 + 60 + 60 = 480: three dots and one power pill.
        HoldGhosts();
        Do("wait 120");
        int score = GameState.PlayerScore;
        Do("downArrow 3", "wait 100");
        Assert.Equal(score + 60 + 300 + 60 + 60, GameState.PlayerScore);
        // Every ghost, held ones included, turns Frightened from the pill.
        Assert.All(Ghosts, g => Assert.Equal(GhostScript.GhostModes.Frightened, g.GhostMode));

        // Eaten ghosts: 200, then 400; with Score Up active the third gives 7650 instead of 800
        int[] expected = { 200, 400, 7650 };
        // Score Up is active only when i == 2, so the third eaten ghost gives 7650 instead of the
        // 800 that would follow 200 and 400.
        for (int i = 0; i < 3; i++)
        {
            GameState.ScoreUpActive = i == 2;
            score = GameState.PlayerScore;
            // SendGhostToPlayer clears the start delay and puts the ghost on the player's map
            // position, so the contact comes on the next frame.
            SendGhostToPlayer(Ghosts[i]);
            string screen = Do("wait 1", "show");
            Assert.Equal(score + expected[i], GameState.PlayerScore);
            Assert.Equal(GhostScript.GhostModes.Eaten, Ghosts[i].GhostMode);
            // The floating score popup prints as "Score text N".
            Assert.Contains($"Score text {expected[i]}", screen);
            // The 65 frames let the standstill after an eaten ghost pass before the next ghost is
            // sent.
            Do("wait 65");
        }

        // The power pill lasts 9 seconds of play (the game stands still a second for each ghost eaten)
        Do("wait 380");
        // Counting from the down press, about 678 frames have passed here and 768 at the next
        // check, so the fourth ghost's fright ends between them: the pill time plus three
        // standstills.
        Assert.Equal(GhostScript.GhostModes.Frightened, Ghosts[3].GhostMode);
        Do("wait 90");
        Assert.Equal(GhostScript.GhostModes.Chase, Ghosts[3].GhostMode);
    }

    [Fact]
    public void GhostTouchKillsAndGameOver()
    {
        // Ghost 0 touches the player. By 90 frames the death has shrunk the player below scale 1,
        // and by 290 frames one of three lives is gone and the player is back at its start.
        Play("PacZaniaScene", "wait 130");
        HoldGhosts();
        SendGhostToPlayer(Ghosts[0]);
        Do("wait 90");
        Assert.True(Player.localScale.x < 1f);
        Do("wait 200");
        Assert.Equal(2, GameState.PlayerLives);
        // Each life icon prints as a line holding only "ᗧ", so counting those lines counts the
        // lives shown.
        Assert.Equal(2, Do("show").Split('\n').Count(line => line.Trim() == "ᗧ"));
        Assert.Equal(new Vector3(0f, 0f, -4f), Player.position);

        // The last life: GAME OVER, and 8 seconds later the title
        GameState.PlayerLives = 1;
        // With lives set to 1 the next death is the last. The 130 frames cover the restart freeze
        // before the ghosts are held again.
        Do("wait 130");
        HoldGhosts();
        SendGhostToPlayer(Ghosts[0]);
        Do("wait 250");
        Assert.Equal(0, GameState.PlayerLives);
        Assert.Contains("GAME OVER", Do("show"));
        Do("wait 420");
        // The scene is still the level 420 frames after GAME OVER and is the title 60 frames
        // later, which brackets the delay.
        Assert.Equal("PacZaniaScene", Program.SceneName);
        Do("wait 60");
        Assert.Equal("TitleScene", Program.SceneName);
    }

    [Fact]
    public void RegularItemAfterFifteenDotsGoesAfterFifteenSeconds()
    {
        Play("PacZaniaScene", "wait 130");
        HoldGhosts();
        // With the counter set to 14, the next dot eaten is the fifteenth, which brings the
        // Cherry. That dot is eaten about 20 frames after the freeze, as in the maze test.
        Set(Game, "PickupCountDots", 14);
        Do("wait 20");
        FruitBonusScript bonus = Find<FruitBonusScript>();
        Assert.Equal(FruitBonusScript.BonusTypes.Cherry, bonus.GetCurrentBonusDetails().BonusType);
        // All only sees active objects, so a Cherry renderer is found only while the item is
        // shown.
        Assert.Contains(All<Renderer>(), r => r.name == "Cherry");
        Do("wait 900");
        // After 900 more frames GetCurrentBonusDetails returns null and no Cherry renderer is
        // active.
        Assert.Null(bonus.GetCurrentBonusDetails());
        Assert.DoesNotContain(All<Renderer>(), r => r.name == "Cherry");
    }

    [Fact]
    public void SpecialItemDependsOnPowerPillsAndTakingItGivesItsBonus()
    {
        // No power pill eaten: level 1's second special item, Score Up, on the 90th dot; the player runs up onto it
        Play("PacZaniaScene", "wait 10");
        // With the counter at 89, the 90th dot brings the special item. The up key is pressed
        // during the freeze, so the player heads up once play starts.
        HoldGhosts();
        Set(Game, "PickupCountDots", 89);
        FruitBonusScript bonus = Find<FruitBonusScript>();
        Do("upArrow 125");
        // The item must appear within 60 frames, and its details turning null within 120 means the
        // player took it. The gain is two dots at 60 each plus the Score Up bonus of 7650.
        WaitFor(() => bonus.GetCurrentBonusDetails() != null, 60);
        Assert.Equal(FruitBonusScript.BonusTypes.ScoreUpPellet, bonus.GetCurrentBonusDetails().BonusType);
        int score = GameState.PlayerScore;
        WaitFor(() => bonus.GetCurrentBonusDetails() == null, 120);
        Assert.Equal(score + 60 + 60 + 7650, GameState.PlayerScore);
        Assert.Contains("Score text 7650", Do("show"));
        Assert.True(GameState.ScoreUpActive);

        // A power pill eaten: the first special item, Speed Up, which lasts until the player dies
        GameState.ResetGameState();
        // ResetGameState clears the score and ScoreUpActive from the first half, and Play then
        // reloads the level from scratch.
        Play("PacZaniaScene", "wait 10");
        HoldGhosts();
        Set(Game, "PickupCountDots", 89);
        // One power pill in the counter makes the 90th dot bring Speed Up instead.
        Set(Game, "PickupCountPowerPills", 1);
        bonus = Find<FruitBonusScript>();
        Do("upArrow 125");
        WaitFor(() => bonus.GetCurrentBonusDetails() != null, 60);
        Assert.Equal(FruitBonusScript.BonusTypes.SpeedUpPellet, bonus.GetCurrentBonusDetails().BonusType);
        WaitFor(() => GameState.SpeedUpActive, 120);
        Do("wait 70");
        // Speed Up still holds 70 frames after it starts; a ghost contact ends it within two
        // frames.
        Assert.True(GameState.SpeedUpActive);
        SendGhostToPlayer(Ghosts[0]);
        Do("wait 2");
        Assert.False(GameState.SpeedUpActive);
    }

    [Fact]
    public void ExtraLives()
    {
        // Starting from 99 950, one dot (+60) after the freeze gives 100 010. Crossing 100 000
        // raises lives from 3 to 4 and plays ExtraLife.
        GameState.PlayerScore = 99_950;
        Play("PacZaniaScene", "wait 130");
        HoldGhosts();
        Do("wait 20");
        Assert.Equal(100_010, GameState.PlayerScore);
        Assert.Equal(4, GameState.PlayerLives);
        Assert.Contains("SoundClip_ExtraLife", Engine.SoundsPlayed);
        // The EXTEND message is polled for up to 60 frames by printing the screen each frame.
        WaitFor(() => Do("show").Contains("InformationText: ! E X T E N D !"), 60);

        // No more lives until the next threshold
        Do("wait 20");
        // Twenty more frames without a fifth life show one threshold gives one life. Set just
        // under 250 000, the score's next dots bring the fifth.
        Assert.Equal(4, GameState.PlayerLives);
        GameState.PlayerScore = 249_990;
        Do("wait 20");
        Assert.Equal(5, GameState.PlayerLives);
    }

    [Fact]
    public void RoundClear()
    {
        // Level 7 with only the dot left of the start remaining: then level 8's intermission
        GameState.CurrentLevel = 7;
        // KeepOnlyPickupAt leaves only the dot at (−1, −4), one unit left of the start at (0, −4),
        // so the player's default run left clears the round.
        Play("PacZaniaScene", "wait 10");
        HoldGhosts();
        KeepOnlyPickupAt(-1f, -4f);
        Do("wait 150");
        Assert.Contains("InformationText: ROUND CLEAR!", Do("show"));
        Assert.Contains("SoundClip_Applause", Engine.SoundsPlayed);
        // After ROUND CLEAR the level stays for 560 frames, the intermission follows within 60
        // more, and CurrentLevel has risen to 8.
        Do("wait 560");
        Assert.Equal("PacZaniaScene", Program.SceneName);
        Do("wait 60");
        Assert.Equal("IntermissionScene", Program.SceneName);
        Assert.Equal(8, GameState.CurrentLevel);

        // After level 8 the next level starts straight away
        GameState.CurrentLevel = 8;
        // Only the pickup at (5, 3) is kept, and holding up brings the player to it. Round 9 then
        // loads in the level scene with no intermission in between.
        Play("PacZaniaScene", "wait 10");
        HoldGhosts();
        KeepOnlyPickupAt(5f, 3f);
        Do("upArrow 130", "wait 20");
        Assert.Contains("ROUND CLEAR!", Do("show"));
        Do("wait 620");
        Assert.Equal("PacZaniaScene", Program.SceneName);
        Assert.Contains("ROUND 9", Do("wait 1", "show"));
    }

    /// <summary>
    /// Reads the game's private Pickups list by reflection. Every pickup more than 0.01 from the
    /// point on x or z is removed from the list and destroyed. ToList copies the matches so the
    /// loop can remove from the list it filtered. Assert.Single fails the test if no pickup, or
    /// more than one, sat at that point.
    /// </summary>
    static void KeepOnlyPickupAt(float x, float z)
    {
        var pickups = Get<System.Collections.Generic.List<GameObject>>(Game, "Pickups");
        foreach (GameObject pickup in pickups.Where(p => Mathf.Abs(p.transform.position.x - x) > 0.01f || Mathf.Abs(p.transform.position.z - z) > 0.01f).ToList())
        {
            pickups.Remove(pickup);
            Object.Destroy(pickup);
        }
        Assert.Single(pickups);
    }

    [Fact]
    public void GameHud()
    {
        // The table is loaded before the 5000 entry is added, and HighScoreText shows that top
        // score while the player's own score is 0.
        HighScoreManager.Load();
        HighScoreManager.AddScore("ACE", 5000, 2);
        string screen = Play("PacZaniaScene", "wait 1", "show");
        HoldGhosts();
        Assert.Contains("ScoreText: 0", screen);
        Assert.Contains("HighScoreText: 5000", screen);
        // Three life icons are shown at the start of the game.
        Assert.Equal(3, screen.Split('\n').Count(line => line.Trim() == "ᗧ"));
        Assert.Contains("MusicText: ♬ Block Town / remix by ChiptuneFan", screen);

        // The music credit fades out after 5 seconds
        Assert.Contains("MusicText", Do("wait 320", "show"));
        // MusicText is still printed at frame 321 and gone by 381. By then the player has eaten
        // dots, and ScoreText matches GameState.
        screen = Do("wait 60", "show");
        Assert.DoesNotContain("MusicText", screen);
        Assert.True(GameState.PlayerScore > 0);
        Assert.Contains($"ScoreText: {GameState.PlayerScore}", screen);
    }

    [Fact]
    public void PauseMenu()
    {
        Play("PacZaniaScene", "wait 130");
        HoldGhosts();
        // "p" opens the pause menu, and 15 frames let it appear with Continue focused.
        string screen = Do("p", "wait 15", "show");
        foreach (string item in new[] { "> Continue", "Settings", "Buy me a Coffee", "Exit Game" })
        {
            Assert.Contains(item, screen);
        }
        // The player's position stays the same over 30 paused frames.
        Vector3 frozen = Player.position;
        Do("wait 30");
        Assert.Equal(frozen, Player.position);

        // Continue resumes
        Assert.DoesNotContain("Continue", Do("space", "wait 5", "show"));
        // Space on the focused Continue closes the menu, and the player moves again.
        Assert.NotEqual(frozen, Player.position);

        // Camera type and zoom changed in the pause menu apply at once
        Do("p", "wait 15", "downArrow", "space", "wait 15", "space", "wait 15", "downArrow", "space");
        // The keys go down to Settings and into Display Settings, then down to Camera Type, whose
        // Space switches to perspective. Down and Space then step Camera Zoom once, to a size of 3
        // checked to one decimal place.
        Assert.False(Camera.main.orthographic);
        Do("downArrow", "space", "wait 60");
        Assert.Equal(3f, Camera.main.orthographicSize, 1);

        // Exit Game returns to the title
        Do("escape", "wait 15", "escape", "wait 15", "downArrow", "downArrow", "space");
        // Two escapes back out of Display Settings and Settings; two downs from Continue reach
        // Exit Game.
        Assert.Equal("TitleScene", Program.SceneName);
    }

    [Fact]
    public void DisplaySettings()
    {
        // The path goes down to Settings, then Space on Display Settings, its first item.
        string[] toDisplaySettings = { "wait 30", "downArrow", "space", "wait 15", "space", "wait 15", "show" };
        Assert.Contains("> Window Mode: Borderless Window", Play("TitleScene", toDisplaySettings));
        // Space cycles Window Mode from Borderless to Maximized, and down then Space switches
        // Camera Type to Perspective. Two Spaces on Camera Zoom step it from Normal to Too Far.
        string screen = Do("space", "downArrow", "space", "downArrow", "space", "space", "show");
        Assert.Contains("Window Mode: Maximized Window", screen);
        Assert.Contains("Camera Type: Perspective", screen);
        Assert.Contains("Camera Zoom: Too Far", screen);
        Assert.Equal(FullScreenMode.MaximizedWindow, Screen.fullScreenMode);

        // Still set after a restart, and the game camera follows them
        Restart();
        // Restart resets the in-memory settings, so seeing Maximized proves they were reloaded. In
        // the level the camera is perspective and its size for Too Far is 3.4, checked to two
        // decimals.
        Assert.Contains("> Window Mode: Maximized Window", Play("TitleScene", toDisplaySettings));
        Assert.Equal(FullScreenMode.MaximizedWindow, Screen.fullScreenMode);
        Play("PacZaniaScene", "wait 2");
        Assert.False(Camera.main.orthographic);
        Assert.Equal(3.4f, Camera.main.orthographicSize, 2);
    }

    [Fact]
    public void AudioSettings()
    {
        // Audio Settings is the second item of Settings, one down from Display Settings.
        string[] toAudioSettings = { "wait 30", "downArrow", "space", "wait 15", "downArrow", "space", "wait 15", "show" };
        Assert.Contains("> Music Volume: Loud", Play("TitleScene", toAudioSettings));
        AudioSource music = Named("Menu").GetComponents<AudioSource>()[0];
        // The first AudioSource on Menu carries the music and the second the sound effects.
        AudioSource effects = Named("Menu").GetComponents<AudioSource>()[1];
        Assert.True(music.isPlaying);
        // Each Space steps the music volume from Loud to 0.5, then 0.1, then 0 (Off), and at 0 the
        // music stops.
        foreach (float volume in new[] { 0.5f, 0.1f, 0f })
        {
            Do("space");
            Assert.Equal(volume, music.volume);
        }
        Assert.False(music.isPlaying);
        // One Space on Sound Effects steps it from Loud to Medium, a volume of 0.5.
        Assert.Contains("Sound Effects Volume: Medium", Do("downArrow", "space", "show"));
        Assert.Equal(0.5f, effects.volume);

        // Kept after a restart
        Restart();
        // After Restart the saved values return: music Off and not playing, effects at 0.5.
        Assert.Contains("Music Volume: Off", Play("TitleScene", toAudioSettings));
        Assert.False(Named("Menu").GetComponents<AudioSource>()[0].isPlaying);
        Assert.Equal(0.5f, Named("Menu").GetComponents<AudioSource>()[1].volume);
    }

    [Fact]
    public void EditControls()
    {
        // Edit Controls is two items down in Settings.
        string[] toEditControls = { "wait 30", "downArrow", "space", "wait 15", "downArrow", "downArrow", "space", "wait 15", "show" };
        string screen = Play("TitleScene", toEditControls);
        foreach (string binding in new[] { "Up: Up Arrow", "Down: Down Arrow", "Left: Left Arrow", "Right: Right Arrow", "Jump: Space", "Pause: P" })
        {
            Assert.Contains(binding, screen);
        }
        // Space on the focused first item switches the list to show Jump as Button South; a second
        // Space switches back.
        Assert.Contains("Jump: Button South", Do("space", "wait 15", "show"));
        Do("space", "wait 15");

        // Choose Jump and press w; Escape cancels a rebinding
        Assert.Contains("Press key or button for 'Jump'", Do("downArrow 1", "downArrow", "downArrow", "downArrow", "downArrow", "space", "show"));
        // Five downs pass the first item and Up, Down, Left and Right to reach Jump. Space starts
        // a rebind and w binds it. A second rebind cancelled with escape leaves W in place.
        Assert.Contains("> Jump: W", Do("w", "wait 15", "show"));
        Do("space", "escape", "wait 15");
        Assert.Contains("> Jump: W", Do("show"));

        // The new key jumps in the game, the old one no more
        Play("PacZaniaScene", "wait 130");
        HoldGhosts();
        Do("space 2", "wait 20");
        // Space no longer jumps, so y stays 0, while w lifts the player above 0.5.
        Assert.Equal(0f, Player.position.y);
        Do("w 2", "wait 20");
        Assert.True(Player.position.y > 0.5f);

        // Kept after a restart; Reset to defaults restores the keys
        Restart();
        // Seven downs reach Reset to defaults, which puts Jump back to Space. A further Restart
        // shows the reset was saved too.
        Assert.Contains("Jump: W", Play("TitleScene", toEditControls));
        Do("downArrow", "downArrow", "downArrow", "downArrow", "downArrow", "downArrow", "downArrow", "space", "wait 15");
        Assert.Contains("Jump: Space", Do("show"));
        Restart();
        Assert.Contains("Jump: Space", Play("TitleScene", toEditControls));
    }

    [Fact]
    public void ViewHighscores()
    {
        HighScoreManager.Load();
        HighScoreManager.AddScore("ACE", 5000, 3);
        // The view is reached from the menu, not after a game, so it has no "Your score" line, and
        // the empty places down to 10 show a score of 0.
        string screen = Play("TitleScene", "wait 30", "downArrow", "downArrow", "space", "wait 15", "show");
        Assert.Contains("POS NAME   LEVEL     SCORE", screen);
        Assert.Contains(" 1. ACE        3      5000", screen);
        Assert.Matches(@"\n  10\. +0\n", screen);
        Assert.DoesNotContain("Your score", screen);
    }

    [Fact]
    public void NewHighScoreEntry()
    {
        HighScoreManager.Load();
        HighScoreManager.AddScore("ACE", 5000, 3);
        GameState.PlayerScore = 6000;
        GameState.CurrentLevel = 2;
        // A score of 6000 beats the 5000 entry, so the title opens name entry with seven empty
        // places.
        string screen = Play("TitleScene", "wait 30", "show");
        Assert.Contains("You got a new high score!", screen);
        Assert.Contains(">  _______  <", screen);

        // Up/down pick the letter, left/right the place, Jump goes on; after the last place the name is saved
        Do("upArrow", "space", "upArrow", "upArrow", "upArrow", "downArrow", "leftArrow", "upArrow", "rightArrow", "space");
        // Trace: up gives A; Space moves to place 2; up three times then down gives B; left
        // returns to place 1 and up makes it B; right and Space reach place 3. The name reads BB.
        Assert.Contains(">  BB", Do("wait 3", "show"));
        screen = Do("space", "space", "space", "space", "space", "wait 15", "show");
        // Five Spaces walk places 3 to 7, and the last one saves. BB with level 2 ranks first and
        // ACE drops to second.
        Assert.Contains(" 1. BB         2      6000", screen);
        Assert.Contains(" 2. ACE        3      5000", screen);
        Button newLine = Find<UIDocument>().rootVisualElement.Q<VisualElement>("Buttons")
            .Children().OfType<Button>().First(b => b.text.StartsWith(" 1."));
        // The new line's button is coloured yellow, and reloading the table proves the name was
        // saved.
        Assert.Equal(Color.yellow, newLine.style.color.value);
        HighScoreManager.Load();
        Assert.Equal("BB", HighScoreManager.GetHighScores()[0].Name);

        // A score that does not rank shows the table with the player's score
        for (int i = 0; i < 10; i++)
        {
            // Ten 9000 entries fill the table, so 100 does not rank. The title shows the table
            // with "Your score: 100" and no name entry.
            HighScoreManager.AddScore("TOP", 9000, 8);
        }
        GameState.PlayerScore = 100;
        screen = Play("TitleScene", "wait 30", "show");
        Assert.Contains("Your score: 100", screen);
        Assert.Contains(" 1. TOP        8      9000", screen);
        Assert.DoesNotContain("Enter your name", screen);
    }

    [Fact]
    public void Credits()
    {
        Play("TitleScene", "wait 30", "downArrow", "downArrow", "downArrow", "space");
        // Credits runs in the level scene with no player, no pickups and no ScoreText, and the
        // main camera is parented to a ghost.
        Assert.Equal("PacZaniaScene", Program.SceneName);
        string screen = Do("wait 30", "show");
        Assert.Contains("Pac-Zania", screen);
        Assert.DoesNotContain("ScoreText", screen);
        Assert.Null(Find<PlayerScript>());
        Assert.Empty(All<PickupScript>());
        Assert.NotNull(Camera.main.transform.parent.GetComponent<GhostScript>());

        // The camera rides a ghost while the pages fade in and out in turn
        Vector3 camera = Camera.main.transform.position;
        // After 330 frames the first page has given way to "Developed by", and the camera has
        // moved with its ghost.
        screen = Do("wait 330", "show");
        Assert.Contains("Developed by", screen);
        Assert.DoesNotContain("Pac-Zania", screen);
        Assert.NotEqual(camera, Camera.main.transform.position);

        // Any key returns to the title
        Do("x");
        // Any key, here x, returns to the title.
        Assert.Equal("TitleScene", Program.SceneName);
    }

    [Fact]
    public void QuitGame()
    {
        // Five downs reach Quit Game, and its Space sets Engine.QuitRequested. The output holds
        // exactly one line starting with "==" across the two show commands.
        string screen = Play("TitleScene", "wait 30", "downArrow", "downArrow", "downArrow", "downArrow", "downArrow", "show", "space", "show");
        Assert.Contains("> Quit Game", screen);
        Assert.True(Engine.QuitRequested);
        Assert.Single(screen.Split('\n'), line => line.StartsWith("=="));
    }

    [Fact]
    public void BuyMeACoffee()
    {
        // The page's address goes to the desktop's opener: here an xdg-open of the test's own, first on PATH
        string folder = System.IO.Directory.CreateTempSubdirectory().FullName;
        // A shell script named xdg-open goes into a fresh temp folder put first on PATH. It writes
        // its first argument to a .new file and renames it, so the file only appears complete.
        string opened = System.IO.Path.Combine(folder, "opened");
        string opener = System.IO.Path.Combine(folder, "xdg-open");
        System.IO.File.WriteAllText(opener, "#!/bin/sh\necho \"$1\" > " + opened + ".new && mv " + opened + ".new " + opened + "\n");
        // Read, write and execute for the owner let the shell run the script.
        System.IO.File.SetUnixFileMode(opener, System.IO.UnixFileMode.UserRead | System.IO.UnixFileMode.UserWrite | System.IO.UnixFileMode.UserExecute);
        string path = System.Environment.GetEnvironmentVariable("PATH");
        System.Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
        var errors = new System.IO.StringWriter();
        System.IO.TextWriter standardError = System.Console.Error;
        // Standard error is captured so that any error printed while opening the page fails the
        // test. It and PATH are restored in finally so later tests see the originals.
        System.Console.SetError(errors);
        try
        {
            Assert.Contains("> Buy me a Coffee", Play("TitleScene", "wait 30", "downArrow", "downArrow", "downArrow", "downArrow", "show", "space"));
            // The opener runs separately, so its file is polled for up to 50 × 100 ms.
            for (int wait = 0; wait < 50 && !System.IO.File.Exists(opened); wait++)
            {
                System.Threading.Thread.Sleep(100);
            }
        }
        finally
        {
            System.Console.SetError(standardError);
            System.Environment.SetEnvironmentVariable("PATH", path);
        }
        Assert.Equal("", errors.ToString());
        string address = System.IO.File.ReadAllText(opened).Trim();
        System.IO.Directory.Delete(folder, true);
        Assert.Equal("https://www.buymeacoffee.com/examplecreator", address);
    }

    [Fact]
    public void LevelScenery()
    {
        // Haunted Library: main light off, a candle light on the player, lanterns flicker
        GameState.CurrentLevel = 8;
        // On level 8 the main light is off, and the player carries a point light named
        // PlayerCandleLight.
        Play("PacZaniaScene", "wait 2");
        Assert.False(Named("MainLight").activeSelf);
        Assert.Equal(LightType.Point, Player.Find("PlayerCandleLight").GetComponent<Light>().type);
        LanternScript lantern = All<LanternScript>().First();
        // The lantern's intensity differs after three frames.
        float intensity = lantern.Light.intensity;
        Do("wait 3");
        Assert.NotEqual(intensity, lantern.Light.intensity);

        // Ice Fortress: the mist drifts and the snow shows, only there; pickups bob
        GameState.CurrentLevel = 6;
        // Named searches every object, active or not, so it can check that Snowfall and the mist
        // are inactive on level 1.
        Play("PacZaniaScene", "wait 2");
        Vector3 mist = Named("IceFortressMist1").transform.position;
        float pickup = All<PickupScript>().First().transform.position.y;
        Do("wait 10");
        Assert.NotEqual(mist, Named("IceFortressMist1").transform.position);
        Assert.NotEqual(pickup, All<PickupScript>().First().transform.position.y);
        Assert.True(Named("Snowfall").activeSelf);
        GameState.CurrentLevel = 1;
        Play("PacZaniaScene", "wait 2");
        Assert.False(Named("Snowfall").activeSelf);
        Assert.False(Named("IceFortressMist1").activeSelf);

        // Space Base: dishes turn, the back board rotates and follows the player, scaffolds stand around
        GameState.CurrentLevel = 4;
        // On level 4, 330 frames turn the dishes and the back board. The board's x matches the
        // player's, and ten scaffold renderers are active.
        Play("PacZaniaScene", "wait 2");
        HoldGhosts();
        Quaternion dish = All<SatelliteDishScript>().First().transform.rotation;
        Quaternion board = Named("BackBoardObject").transform.rotation;
        Do("wait 330");
        Assert.NotEqual(dish, All<SatelliteDishScript>().First().transform.rotation);
        Assert.NotEqual(board, Named("BackBoardObject").transform.rotation);
        Assert.Equal(Player.position.x, Named("BackBoardObject").transform.position.x);
        Assert.Equal(10, All<Renderer>().Count(r => r.name == "SpaceBaseScaffold"));

        // Sandbox Land: the water back board follows the player
        GameState.CurrentLevel = 5;
        // On level 5 the ghosts are not held. After 160 frames the board's x and z match the
        // player's.
        Play("PacZaniaScene", "wait 160");
        Assert.Equal(Player.position.z, Named("BackBoardObject").transform.position.z);
        Assert.Equal(Player.position.x, Named("BackBoardObject").transform.position.x);

        // Candyland: the back board scrolls each time the player wraps round, and wraps itself
        GameState.CurrentLevel = 2;
        // Each wrap from x = 0.1 moving left moves the board by 18, to 18 and then 36, and the
        // third lands on 14 after the board wraps.
        Play("PacZaniaScene", "wait 130");
        HoldGhosts();
        foreach (float expected in new[] { 18f, 36f, 14f })
        {
            Set(Game, "PlayerPositionVector", new Vector3(0.1f, 0f, 10f));
            Set(Game, "PlayerMovementVector", new Vector3(-1f, 0f, 0f));
            Do("wait 30");
            Assert.Equal(expected, Named("BackBoardObject").transform.position.x);
        }
    }
}
