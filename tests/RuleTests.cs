/*
 * Checks game rules without a scene: the level data the builder gives for levels one to eight and
 * its repeat after sixteen, that each level map fits its width and depth with one 's', one 'x' and
 * one 'f', and how the high score table ranks, trims, saves and reloads. The high score tests
 * share one file under the persistent data path, so each starts with Load, and later steps rest on
 * what earlier calls wrote.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assembly_CSharp;
using UnityEngine;
using Xunit;

// The rules the game rests on, with no scene
public class RuleTests : GameTest
{
    /// <summary>
    /// The file the high score tests read and overwrite directly.
    /// </summary>
    static string HighScoreFile => Path.Combine(Application.persistentDataPath, "HighScores.dat");

    [Fact]
    public void LevelDataByLevelNumber()
    {
        var types = new[] { "BlockTown", "Candyland", "PacManPark", "SpaceBase", "SandboxLand", "IceFortress", "JunglySteps", "HauntedLibrary" };
        for (int level = 1; level <= 8; level++)
        {
            LevelData data = LevelBuilder.GetLevelData(level);
            Assert.Equal(types[level - 1], data.LevelLayout.LevelType.ToString());
            Assert.Equal(level >= 2, data.SuePresent);
            // Levels 1 and 2 give 0, levels 3 to 7 give 1, and level 8 gives 2.
            Assert.Equal(level >= 8 ? 2 : level >= 3 ? 1 : 0, data.FunkyCount);
            Assert.Equal(level >= 5, data.FunkyJumps);
            Assert.Equal(level >= 7, data.SpunkyPresent);
        }

        // Sixteen levels, then the cycle starts again
        Assert.Equal(FruitBonusScript.BonusTypes.Key, LevelBuilder.GetLevelData(9).RegularBonusItem);
        Assert.Equal(LevelBuilder.LevelTypes.HauntedLibrary, LevelBuilder.GetLevelData(16).LevelLayout.LevelType);
        // Same, not Equal: level 17 returns the very object level 1 does.
        Assert.Same(LevelBuilder.GetLevelData(1), LevelBuilder.GetLevelData(17));
    }

    [Fact]
    public void EveryMapFitsItsWidthAndDepth()
    {
        foreach (int level in Enumerable.Range(1, 8))
        {
            LevelLayout layout = LevelBuilder.GetLevelData(level).LevelLayout;
            // The map is one flat string, so its length must be width times depth.
            Assert.Equal(layout.LevelWidth * layout.LevelDepth, layout.LevelMap.Length);
            Assert.Single(layout.LevelMap, c => c == 's');
            Assert.Single(layout.LevelMap, c => c == 'x');
            Assert.Single(layout.LevelMap, c => c == 'f');
        }
    }

    [Fact]
    public void HighScoreRankingAndTrimming()
    {
        HighScoreManager.Load();
        Assert.Equal(10, HighScoreManager.GetHighScores().Count);
        // AddScore returns the zero-based place taken: B at 300 lands at 1 under A, then C at 400
        // takes 1 and pushes B to 2.
        Assert.Equal(0, HighScoreManager.AddScore("A", 500, 1));
        Assert.Equal(1, HighScoreManager.AddScore("B", 300, 1));
        Assert.Equal(1, HighScoreManager.AddScore("C", 400, 1));

        // A tie does not beat the score already there
        Assert.Equal(3, HighScoreManager.GetRankForScore(300));

        // A full table keeps ten places: the lowest goes, and a score below all of them does not rank
        for (int i = 0; i < 7; i++)
        {
            HighScoreManager.AddScore("D", 200, 1);
        }
        // With A, C, B and seven D entries the table holds ten, so 200 only ties the lowest and
        // ranks -1.
        Assert.Equal(-1, HighScoreManager.GetRankForScore(200));
        Assert.Equal(-1, HighScoreManager.AddScore("E", 100, 1));
        // F enters at 0 and the last D drops off, leaving ten places.
        Assert.Equal(0, HighScoreManager.AddScore("F", 900, 1));
        List<HighScoreManager.HighScoreEntry> scores = HighScoreManager.GetHighScores();
        Assert.Equal(10, scores.Count);
        Assert.Equal(new[] { "F", "A", "C", "B", "D", "D", "D", "D", "D", "D" }, scores.Select(s => s.Name));
    }

    [Fact]
    public void HighScoreFileIsEncryptedAndReadBack()
    {
        HighScoreManager.Load();
        HighScoreManager.AddScore("ZED", 1234, 4);
        Assert.DoesNotContain("ZED", File.ReadAllText(HighScoreFile));
        HighScoreManager.Load();
        HighScoreManager.HighScoreEntry first = HighScoreManager.GetHighScores()[0];
        Assert.Equal(("ZED", 1234, 4), (first.Name, first.Score, first.Level));

        // A file with more than ten places is read as its first ten
        var wrapper = new HighScoreManager.HighScoreListWrapper();
        wrapper.Entries.AddRange(Enumerable.Range(0, 12).Select(i => new HighScoreManager.HighScoreEntry { Name = "N" + i, Score = 100 - i }));
        // Encrypt is private and static, so reflection is used to write a file in the form Load
        // reads.
        MethodInfo encrypt = typeof(HighScoreManager).GetMethod("Encrypt", BindingFlags.NonPublic | BindingFlags.Static);
        File.WriteAllText(HighScoreFile, (string)encrypt.Invoke(null, new object[] { JsonUtility.ToJson(wrapper) }));
        HighScoreManager.Load();
        Assert.Equal(10, HighScoreManager.GetHighScores().Count);
        // Scores run 100 down to 89, so the tenth place kept is N9 and N10 and N11 are dropped.
        Assert.Equal("N9", HighScoreManager.GetHighScores()[9].Name);

        // An unreadable file is read as an empty table
        File.WriteAllText(HighScoreFile, "not a high score file");
        HighScoreManager.Load();
        // Load gives ten places of score 0 rather than failing.
        Assert.All(HighScoreManager.GetHighScores(), s => Assert.Equal(0, s.Score));
        Assert.Equal(10, HighScoreManager.GetHighScores().Count);
    }
}
