using System.Linq;
using Assembly_CSharp;
using UnityEngine;
using Xunit;

// One test for each job of shared/JOBS.md, run through the example's scenes as a player runs them
public class JobTests : GameTest
{
    [Fact]
    public void J1_TitleScreen()
    {
        string screen = Play("TitleScene", "wait 400", "show");
        foreach (string item in new[] { "Start Game", "Settings", "View Highscores", "Credits", "Buy me a Coffee", "Quit Game", "v" + Application.version })
        {
            Assert.Contains(item, screen);
        }
        Assert.Contains("> Start Game", screen);

        // The logo wobbles
        Quaternion logo = Named("Logo").transform.rotation;
        Do("wait 10");
        Assert.NotEqual(logo, Named("Logo").transform.rotation);

        // Down moves the focus with a beep, and the ghosts turn
        Engine.SoundsPlayed.Clear();
        Assert.Equal(35f, Named("GhostLeft").transform.eulerAngles.y, 1);
        screen = Do("downArrow", "wait 5", "show");
        Assert.Contains("> Settings", screen);
        Assert.Contains("SoundClip_MenuBeep", Engine.SoundsPlayed);
        Assert.True(Named("GhostLeft").transform.eulerAngles.y < 34f);
        Assert.Contains("> Start Game", Do("upArrow", "show"));

        // Escape in a submenu takes its last item, Back
        Assert.Contains("> Display Settings", Do("downArrow", "wait 20", "space", "wait 20", "show"));
        screen = Do("escape", "wait 20", "show");
        Assert.Contains("> Settings", screen);
        Assert.Contains("Quit Game", screen);
    }

    [Fact]
    public void J2_StartGame()
    {
        Play("TitleScene", "wait 30", "space");
        Assert.Equal("IntermissionScene", Program.SceneName);
        WaitFor(() => Program.SceneName == "PacZaniaScene");
        Assert.Contains("ROUND 1", Do("wait 1", "show"));

        // A game that reached level 3 returns to the title: the level is saved
        GameState.CurrentLevel = 3;
        GameState.PlayerScore = 60;
        Play("TitleScene", "wait 30");
        Assert.Equal(3, PlayerPrefs.GetInt("MaxLevelReached"));

        // From then on Start Game opens the level select, after a restart too
        Restart();
        Play("TitleScene", "wait 30", "space");
        Assert.Equal("LevelSelectScene", Program.SceneName);
    }

    [Fact]
    public void J3_LevelSelect()
    {
        GameSettings.MaxLevelReached = 2;
        GameSettings.SaveSettings();
        Restart();
        Assert.Contains("Level 1 / Block Town", Play("LevelSelectScene", "wait 5", "show"));
        Assert.Contains("Level 2 / Candyland", Do("rightArrow", "show"));
        Assert.Contains("Level 3 / >> Locked << / Finish level 2 to unlock", Do("rightArrow", "show"));

        // Jump on a locked level plays the locked sound and stays
        Do("space");
        Assert.Contains("SoundClip_LevelLocked", Engine.SoundsPlayed);
        Assert.Equal("LevelSelectScene", Program.SceneName);

        // Jump on an open level plays its intermission
        Do("leftArrow", "space");
        Assert.Equal("IntermissionScene", Program.SceneName);
        Assert.Equal(2, GameState.CurrentLevel);

        // Pause or QuitGame returns to the title
        Play("LevelSelectScene", "wait 5", "p");
        Assert.Equal("TitleScene", Program.SceneName);
        Play("LevelSelectScene", "wait 5", "escape");
        Assert.Equal("TitleScene", Program.SceneName);
    }

    [Fact]
    public void J4_Intermission()
    {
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
            Assert.Contains(intermissions[level - 1].text, Play("IntermissionScene", "wait 1", "show"));
            Assert.Contains(intermissions[level - 1].clip, Engine.SoundsPlayed);
            Vector3 start = Player.position;
            Do("wait 30");
            Assert.NotEqual(start, Player.position);
            WaitFor(() => Program.SceneName == "PacZaniaScene");
            Assert.Contains($"ROUND {level}", Do("wait 1", "show"));
        }
    }

    [Fact]
    public void J5_PlayLevel_BuildsTheMazeAndScoresDots()
    {
        string screen = Play("PacZaniaScene", "wait 1", "show");
        Assert.Contains("ROUND 1 /  / LET'S GO TO BLOCK TOWN", screen);
        string map = LevelBuilder.GetLevelData(1).LevelLayout.LevelMap;
        Assert.Equal(map.Count(c => c == '.' || c == 'o'), All<PickupScript>().Count());
        Assert.Equal(map.Count(c => c == 'o'), All<PickupScript>().Count(p => p.tag == "PowerPill"));
        Assert.Equal(4, Ghosts.Count);
        HoldGhosts();

        // After the start freeze the player runs left over a dot: +60
        Do("wait 130");
        Assert.Equal(0, GameState.PlayerScore);
        Do("wait 20");
        Assert.Equal(60, GameState.PlayerScore);

        // Level 8 has Sue, two Funkys and Spunky besides the four
        GameState.CurrentLevel = 8;
        Play("PacZaniaScene", "wait 1");
        Assert.Equal(8, Ghosts.Count);
        Assert.Equal(2, Ghosts.Count(g => g.name == "GhostObjectSmall"));
    }

    [Fact]
    public void J5_Movement()
    {
        // A reverse turns at once; a wall stops the player
        Play("PacZaniaScene", "wait 140");
        HoldGhosts();
        float x = Player.position.x;
        Do("rightArrow 2", "wait 5");
        Assert.True(Player.position.x > x);
        Do("wait 150");
        Assert.Equal(new Vector3(5f, 0f, -4f), Player.position);

        // Jump goes up and comes down; on Space Base it is slower
        Do("space 2", "wait 20");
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
        Play("PacZaniaScene", "wait 130");
        HoldGhosts();
        x = Player.position.x;
        Do("rightArrow 2", "wait 5");
        Assert.True(Player.position.x < x);

        // A wrapped level wraps the player round to the other side
        GameState.CurrentLevel = 3;
        Play("PacZaniaScene", "wait 130");
        HoldGhosts();
        Set(Game, "PlayerPositionVector", new Vector3(0.1f, 0f, 11f));
        Set(Game, "PlayerMovementVector", new Vector3(-1f, 0f, 0f));
        Do("wait 30");
        Assert.True(PlayerOnMap.x > 22f);
    }

    [Fact]
    public void J5_PowerPillAndEatenGhostScores()
    {
        // Left to the wall, then down over a dot and a power pill: +60 +300, ghosts frightened
        Play("PacZaniaScene", "wait 130");
        HoldGhosts();
        Do("wait 120");
        int score = GameState.PlayerScore;
        Do("downArrow 3", "wait 100");
        Assert.Equal(score + 60 + 300 + 60 + 60, GameState.PlayerScore);
        Assert.All(Ghosts, g => Assert.Equal(GhostScript.GhostModes.Frightened, g.GhostMode));

        // Eaten ghosts: 200, then 400; with Score Up active the third gives 7650 instead of 800
        int[] expected = { 200, 400, 7650 };
        for (int i = 0; i < 3; i++)
        {
            GameState.ScoreUpActive = i == 2;
            score = GameState.PlayerScore;
            SendGhostToPlayer(Ghosts[i]);
            string screen = Do("wait 1", "show");
            Assert.Equal(score + expected[i], GameState.PlayerScore);
            Assert.Equal(GhostScript.GhostModes.Eaten, Ghosts[i].GhostMode);
            Assert.Contains($"Score text {expected[i]}", screen);
            Do("wait 65");
        }

        // The power pill lasts 9 seconds of play (the game stands still a second for each ghost eaten)
        Do("wait 380");
        Assert.Equal(GhostScript.GhostModes.Frightened, Ghosts[3].GhostMode);
        Do("wait 90");
        Assert.Equal(GhostScript.GhostModes.Chase, Ghosts[3].GhostMode);
    }

    [Fact]
    public void J5_GhostTouchKillsAndGameOver()
    {
        Play("PacZaniaScene", "wait 130");
        HoldGhosts();
        SendGhostToPlayer(Ghosts[0]);
        Do("wait 90");
        Assert.True(Player.localScale.x < 1f);
        Do("wait 200");
        Assert.Equal(2, GameState.PlayerLives);
        Assert.Equal(2, Do("show").Split('\n').Count(line => line.Trim() == "ᗧ"));
        Assert.Equal(new Vector3(0f, 0f, -4f), Player.position);

        // The last life: GAME OVER, and 8 seconds later the title
        GameState.PlayerLives = 1;
        Do("wait 130");
        HoldGhosts();
        SendGhostToPlayer(Ghosts[0]);
        Do("wait 250");
        Assert.Equal(0, GameState.PlayerLives);
        Assert.Contains("GAME OVER", Do("show"));
        Do("wait 420");
        Assert.Equal("PacZaniaScene", Program.SceneName);
        Do("wait 60");
        Assert.Equal("TitleScene", Program.SceneName);
    }
}
