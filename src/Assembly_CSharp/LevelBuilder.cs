/*
 * Supplies per-level settings: a table of maze strings, a layout factory that wraps each maze with
 * its size, wrap flag, backboard and display text, and a cached cycle of level entries.
 * GetLevelData builds the sixteen-entry list on its first call, asking GetLevelLayout for each
 * entry's layout. It then maps a 1-based level number onto that list with a modulo, so the cycle
 * repeats. Before returning, it clears and re-derives SuePresent, FunkyCount, FunkyJumps and
 * SpunkyPresent from the level number alone, so these keep growing with the level even when the
 * layout and bonus items repeat.
 */
namespace Assembly_CSharp;

using System.Collections.Generic;

internal static class LevelBuilder
{
	/// <summary>
	/// Each value is picked by exactly one case of GetLevelLayout, and Default is also picked by
	/// its fallback case.
	/// </summary>
	internal enum BackBoardTypes
	{
		Default,
		Invisible,
		Water,
		Grass,
		Ice,
		Carpet,
		Space,
        Candy,
	}

	/// <summary>
	/// Keys the switch in GetLevelLayout. Declaration order has no effect on play order, which
	/// comes from the entry order in GetLevelData.
	/// </summary>
	internal enum LevelTypes
	{
		BlockTown,
		PacManPark,
		SandboxLand,
		JunglySteps,
		IceFortress,
		HauntedLibrary,
		SpaceBase,
		Candyland,
	}

	/// <summary>
	/// Stays null until the first GetLevelData call fills it. As an internal field it can also be
	/// replaced from outside, and GetLevelData then uses whatever list it holds. That list must not
	/// be empty, because the level index is taken modulo its Count.
	/// </summary>
	internal static List<LevelData> AllLevelData = null;

	/// <summary>
	/// Each map is LevelDepth rows of exactly LevelWidth characters joined into one string. Here 20
	/// rows of 15 give 300 characters, matching the 15 × 20 set in GetLevelLayout. Keep that
	/// product equal to the string length whenever a row is edited.
	/// </summary>
	private static string MapOfBlockTown =
		"DDDDDDDDDDDDDDD" +
		"D#############D" +
		"D#...........#D" +
		"D#.##.#.#.##.#D" +
		"D#o##.#.#.##o#D" +
		"D#.##.....##.#D" +
		"D#....HhH....#D" +
		"D##.#.HxH.#.##D" +
		"D##.#.HHH.#.##D" +
		"D#.....f.....#D" +
		"D#.##.#.#.##.#D" +
		"D#.#..#.#..#.#D" +
		"D#.#.##.##.#.#D" +
		"D#.....s.....#D" +
		"D#.##.#.#.##.#D" +
		"D#o##.#.#.##o#D" +
		"D#.##.....##.#D" +
		"D#....###....#D" +
		"D#############D" +
		"DDDDDDDDDDDDDDD";


	/// <summary>
	/// Spaces pad the narrower top and bottom sections so every row keeps the full 25 columns of
	/// the widest middle rows.
	/// </summary>
	private static string MapOfPacmanPark =
		"    #################    " +
		"    #.......#.......#    " +
		"    #o##.##.#.##.##o#    " +
		"    #.##.##.#.##.##.#    " +
		"    #...............#    " +
		"    #.##.#.###.#.##.#    " +
		"    #....#..#..#....#    " +
		"    ####.##.#.##.####    " +
		"########.#     #.########" +
		"       #.# HhH #.#       " +
		"######  .  HxH  .  ######" +
		"       #.#  f  #.#       " +
		"########.# ### #.########" +
		"    #.......#.......#    " +
		"    #.##.##.#.##.##.#    " +
		"    #o.#....s....#.o#    " +
		"    ##.#.#.###.#.#.##    " +
		"    #....#..#..#....#    " +
		"    #.#####.#.#####.#    " +
		"    #...............#    " +
		"    #################    ";

	private static string MapOfSandboxLand =
		"   DDDDDDDDDDD  " +
		"   D...DDD...D  " +
		"   Do#.....#oD  " +
		"   D.##.#.##.D  " +
		"   D.........D  " +
		"DDDDD.HHhHH.DDDD" +
		"......HIxIH....." +
		"#.#.#.HIIIH.#.#." +
		"..#...HHHHH...#." +
		"#.###.D   D.###." +
		"......DDDDD....." +
		"DDDDD...f...DDDD" +
		"   D..#.#.#..D  " +
		"   D.##.s.##.D  " +
		"   D....#....D  " +
		"   D.#.###.#.D  " +
		"   Do.......oD  " +
		"   D.#.###.#.D  " +
		"   D.........D  " +
		"   DDDDDDDDDDD  ";

	private static string MapOfJunglySteps =
		"###############" +
		"#,..,#####,..,#" +
		"#.##.#...#.##.#" +
		"#o#,...#...,#o#" +
		"#.#.##.#.##.#.#" +
		"#...##...##...#" +
		"#.#.##.#.##.#.#" +
		"#.#..,...,..#.#" +
		"#.#.#.#h#.#.#.#" +
		"#.#.#.HxH.#.#.#" +
		"#,....HHH....,#" +
		"###.#.###.#.###" +
		"###.,..f.,..###" +
		"###.###.###.###" +
		"#..,..#.#..,..#" +
		"#.###.#.#.###.#" +
		"#,.....s.....,#" +
		"##.#.#####.#.##" +
		"#o.,.......,.o#" +
		"#.##.##.##.##.#" +
		"#.##.##.##.##.#" +
		"#...,##.##,...#" +
		"#.#.###.###.#.#" +
		"#,.....,.....,#" +
		"###############";

	private static string MapOfIceFortress =
		"###############" +
		"# ........... #" +
		"#.###.#.#.###.#" +
		"#o..#.#.#.#..o#" +
		"###.#.#.#.#.###" +
		"#...#.....#...#" +
		"#.#.###.###.#.#" +
		"#.#.#.....#.#.#" +
		"#.#.#.HhH.#.#.#" +
		"#.....HxH.....#" +
		"###.#.HHH.#.###" +
		"#...#..s..#...#" +
		"#.###..#..###.#" +
		"#.#....f....#.#" +
		"#.#.#.#.#.#.#.#" +
		"#.....#.#.....#" +
		"#.#.###.###.#.#" +
		"#.#.#.....#.#.#" +
		"#.#.#..#..#.#.#" +
		"#.#.........#.#" +
		"#o..###.###..o#" +
		"#.#...#.#...#.#" +
		"#.###.#.#.###.#" +
		"# ........... #" +
		"###############";

	/// <summary>
	/// Leading and trailing spaces pad the irregular outline so every row stays 17 columns wide.
	/// </summary>
	private static string MapOfHauntedLibrary =
		"##############   " +
		"#o...........#   " +
		"#.D###.#####.D###" +
		"#.#  #.........o#" +
		"#.#  #.#.##.#.#.#" +
		"#.####.#....#s#.#" +
		"#.........#.#.#.#" +
		"#.###.#.f.#.....#" +
		"#.....#...#.###.#" +
		"#.HhH.#.........#" +
		"#.HxH....#.####.#" +
		"#.HHH.##.#.#  #.#" +
		"#o.........#  #.#" +
		"###D.#####.###D.#" +
		"   #...........o#" +
		"   ##############";

	private static string MapOfSpaceBase =
		"#################" +
		"#D.............D#" +
		"#.o#.###.###.#o.#" +
		"#.##.#.....#.##.#" +
		"#....#.#f#.#....#" +
		"#.####.#.#.####.#" +
		"#.#...........#.#" +
		"#.#.##.HhH.##.#.#" +
		"#......HxH......#" +
		"#.#.##.HHH.##.#.#" +
		"#.#.....s.....#.#" +
		"#.###D.#.#.D###.#" +
		"#...o#.#.#.#o...#" +
		"#.##.#.....#.##.#" +
		"#..#.###.###.#..#" +
		"#D.............D#" +
		"#################";

	private static string MapOfCandyland =
		"D########D########" +
		"#o......###......o" +
		"..#####.....#####." +
		"#.#.....HhH.....#." +
		"#.#.###.HxH.###.#." +
		"#.#.###.HHH.###.#." +
		".................." +
		"#.##.###.#.###.##." +
		"#.##.....f.....##." +
		"#.##.###.#.###.##." +
		"......##.#.##....." +
		"#.#.#..#.#.#..#.#." +
		"#.#.##.#.s.#.##.#." +
		"#.#o.....#.....o#." +
		"..#####..#..#####." +
		"#.......#D#......." +
		"D#######D#D#######";

	/// <summary>
	/// This is the only place that fills AllLevelData. GetLevelLayout runs once per entry during
	/// that build and is not called again on later calls.
	/// </summary>
	internal static LevelData GetLevelData(int currentLevel)
	{
		// Lazy build: the list and its sixteen LevelLayout objects are created once and reused on
		// every later call.
		if (AllLevelData == null)
		{
			AllLevelData =
			[
				new LevelData{
					// Entry order is play order. Levels 1 to 8 run BlockTown, Candyland,
					// PacManPark, SpaceBase, SandboxLand, IceFortress, JunglySteps and
					// HauntedLibrary. Levels 9 to 16 repeat those layouts with Key as the regular
					// bonus and different special items and dot counts.
					LevelLayout = GetLevelLayout(LevelTypes.BlockTown),
					RegularBonusItem = FruitBonusScript.BonusTypes.Cherry,
					SpecialBonusItem1 = FruitBonusScript.BonusTypes.SpeedUpPellet,
					SpecialBonusItem2 = FruitBonusScript.BonusTypes.ScoreUpPellet,
					DotsForSpecialBonusItem = 90,
				},
				new LevelData{
					LevelLayout = GetLevelLayout(LevelTypes.Candyland),
					RegularBonusItem = FruitBonusScript.BonusTypes.Bananas,
					SpecialBonusItem1 = FruitBonusScript.BonusTypes.ScoreUpPellet,
					SpecialBonusItem2 = FruitBonusScript.BonusTypes.ScoreUpPellet,
					DotsForSpecialBonusItem = 110,
				},
				new LevelData{
					LevelLayout = GetLevelLayout(LevelTypes.PacManPark),
					RegularBonusItem = FruitBonusScript.BonusTypes.Apple,
					SpecialBonusItem1 = FruitBonusScript.BonusTypes.Apple,
					SpecialBonusItem2 = FruitBonusScript.BonusTypes.SpeedUpPellet,
					DotsForSpecialBonusItem = 20,
				},
				new LevelData{
					LevelLayout = GetLevelLayout(LevelTypes.SpaceBase),
					RegularBonusItem = FruitBonusScript.BonusTypes.Apple,
					SpecialBonusItem1 = FruitBonusScript.BonusTypes.ScoreUpPellet,
					SpecialBonusItem2 = FruitBonusScript.BonusTypes.SpeedUpPellet,
					DotsForSpecialBonusItem = 100,
				},
				new LevelData{
					LevelLayout = GetLevelLayout(LevelTypes.SandboxLand),
					RegularBonusItem = FruitBonusScript.BonusTypes.Bananas,
					SpecialBonusItem1 = FruitBonusScript.BonusTypes.SpeedUpPellet,
					SpecialBonusItem2 = FruitBonusScript.BonusTypes.Mug,
					DotsForSpecialBonusItem = 20,
				},
				new LevelData{
					LevelLayout = GetLevelLayout(LevelTypes.IceFortress),
					RegularBonusItem = FruitBonusScript.BonusTypes.Apple,
					SpecialBonusItem1 = FruitBonusScript.BonusTypes.IceCream,
					SpecialBonusItem2 = FruitBonusScript.BonusTypes.ScoreUpPellet,
					DotsForSpecialBonusItem = 80,
				},
				new LevelData{
					LevelLayout = GetLevelLayout(LevelTypes.JunglySteps),
					RegularBonusItem = FruitBonusScript.BonusTypes.Bell,
					SpecialBonusItem1 = FruitBonusScript.BonusTypes.Diamond,
					SpecialBonusItem2 = FruitBonusScript.BonusTypes.ScoreUpPellet,
					DotsForSpecialBonusItem = 80,
				},
				new LevelData{
					LevelLayout = GetLevelLayout(LevelTypes.HauntedLibrary),
					RegularBonusItem = FruitBonusScript.BonusTypes.Bell,
					SpecialBonusItem1 = FruitBonusScript.BonusTypes.Spaceship,
					SpecialBonusItem2 = FruitBonusScript.BonusTypes.ScoreUpPellet,
					DotsForSpecialBonusItem = 50,
				},

				new LevelData{
					LevelLayout = GetLevelLayout(LevelTypes.BlockTown),
					RegularBonusItem = FruitBonusScript.BonusTypes.Key,
					SpecialBonusItem1 = FruitBonusScript.BonusTypes.SpeedUpPellet,
					SpecialBonusItem2 = FruitBonusScript.BonusTypes.ScoreUpPellet,
					DotsForSpecialBonusItem = 20,
				},
				new LevelData{
					LevelLayout = GetLevelLayout(LevelTypes.Candyland),
					RegularBonusItem = FruitBonusScript.BonusTypes.Key,
					SpecialBonusItem1 = FruitBonusScript.BonusTypes.Key,
					SpecialBonusItem2 = FruitBonusScript.BonusTypes.SpeedUpPellet,
					DotsForSpecialBonusItem = 50,
				},
				new LevelData{
					LevelLayout = GetLevelLayout(LevelTypes.PacManPark),
					RegularBonusItem = FruitBonusScript.BonusTypes.Key,
					SpecialBonusItem1 = FruitBonusScript.BonusTypes.SpeedUpPellet,
					SpecialBonusItem2 = FruitBonusScript.BonusTypes.ScoreUpPellet,
					DotsForSpecialBonusItem = 60,
				},
				new LevelData{
					LevelLayout = GetLevelLayout(LevelTypes.SpaceBase),
					RegularBonusItem = FruitBonusScript.BonusTypes.Key,
					SpecialBonusItem1 = FruitBonusScript.BonusTypes.SpeedUpPellet,
					SpecialBonusItem2 = FruitBonusScript.BonusTypes.SpeedUpPellet,
					DotsForSpecialBonusItem = 20,
				},
				new LevelData{
					LevelLayout = GetLevelLayout(LevelTypes.SandboxLand),
					RegularBonusItem = FruitBonusScript.BonusTypes.Key,
					SpecialBonusItem1 = FruitBonusScript.BonusTypes.Burger,
					SpecialBonusItem2 = FruitBonusScript.BonusTypes.SpeedUpPellet,
					DotsForSpecialBonusItem = 60,
				},
				new LevelData{
					LevelLayout = GetLevelLayout(LevelTypes.IceFortress),
					RegularBonusItem = FruitBonusScript.BonusTypes.Key,
					SpecialBonusItem1 = FruitBonusScript.BonusTypes.ScoreUpPellet,
					SpecialBonusItem2 = FruitBonusScript.BonusTypes.Heart,
					DotsForSpecialBonusItem = 55,
				},
				new LevelData{
					LevelLayout = GetLevelLayout(LevelTypes.JunglySteps),
					RegularBonusItem = FruitBonusScript.BonusTypes.Key,
					SpecialBonusItem1 = FruitBonusScript.BonusTypes.Bell,
					SpecialBonusItem2 = FruitBonusScript.BonusTypes.Bell,
					DotsForSpecialBonusItem = 20,
				},
				new LevelData{
					LevelLayout = GetLevelLayout(LevelTypes.HauntedLibrary),
					RegularBonusItem = FruitBonusScript.BonusTypes.Key,
					SpecialBonusItem1 = FruitBonusScript.BonusTypes.Burger,
					SpecialBonusItem2 = FruitBonusScript.BonusTypes.SpeedUpPellet,
					DotsForSpecialBonusItem = 55,
				},
			];
		}

		// Level numbers start at 1: level 1 gives index 0, level 16 gives 15, and level 17 wraps
		// to 0. A currentLevel of 0 or less gives a negative remainder, for example (0 - 1) % 16 =
		// -1, which the list indexer rejects with ArgumentOutOfRangeException.
		LevelData levelData = AllLevelData[(currentLevel - 1) % AllLevelData.Count];
		// The entry is shared by every level that maps to the same index. Without this reset,
		// values left by an earlier call, such as level 17's, would carry into level 1. So each
		// flag is cleared and FunkyCount zeroed before the thresholds below set them again.
		levelData.SuePresent = levelData.FunkyJumps = levelData.SpunkyPresent = false;
		levelData.FunkyCount = 0;

		// The thresholds are checked independently, so they stack. Level 1 gets none of them;
		// level 6 gets SuePresent, FunkyCount 1 and FunkyJumps; level 7 onward also gets
		// SpunkyPresent.
		if (currentLevel >= 2)
		{
			levelData.SuePresent = true;
		}
		// There are two tiers: levels 3 to 7 get a count of 1, and level 8 onward gets 2. The else
		// stops level 8 and above from being overwritten with the lower value.
		if (currentLevel >= 8)
		{
			levelData.FunkyCount = 2;
		}
		else if (currentLevel >= 3)
		{
			levelData.FunkyCount = 1;
		}
		if (currentLevel >= 5)
		{
			levelData.FunkyJumps = true;
		}
		if (currentLevel >= 7)
		{
			levelData.SpunkyPresent = true;
		}

		// The caller receives the cached instance, not a copy. Changing its properties changes the
		// stored entry for every level that maps to it, although the four derived values are reset
		// on the next call.
		return levelData;
	}

	/// <summary>
	/// Builds a fresh LevelLayout on each call, pairing a map string with its width, depth, wrap
	/// flag, backboard and display text. Each LevelTypes member has its own case.
	/// </summary>
	private static LevelLayout GetLevelLayout(LevelTypes levelType)
	{
		switch (levelType)
		{
			case LevelTypes.BlockTown:
				return new LevelLayout
				{
					LevelType = levelType,
					LevelDescription = "LET'S GO TO BLOCK TOWN",

					LevelMap = MapOfBlockTown,
					LevelWidth = 15,
					LevelDepth = 20,
					IsWrapped = false,
					BackBoardType = BackBoardTypes.Default,

					MusicCredit = "Block Town\nremix by ChiptuneFan",
				};

			// Wrapped, like SandboxLand and Candyland; every other layout here leaves IsWrapped
			// false.
			case LevelTypes.PacManPark:
				return new LevelLayout
				{
					LevelType = levelType,
					LevelDescription = "LET'S EXPLORE PACMAN's PARK!",

					LevelMap = MapOfPacmanPark,
					LevelWidth = 25,
					LevelDepth = 21,
					IsWrapped = true,
					BackBoardType = BackBoardTypes.Grass,

					MusicCredit = "PacMan's Park\nremix by RetroRemixer",
				};

			case LevelTypes.SandboxLand:
				return new LevelLayout
				{
					LevelType = levelType,
					LevelDescription = "TIME TO CONQUER SANDBOX LAND",

					LevelMap = MapOfSandboxLand,
					LevelWidth = 16,
					LevelDepth = 20,
					IsWrapped = true,
					BackBoardType = BackBoardTypes.Water,

					MusicCredit = "Sandbox Land\nremix by ChiptuneFan",
				};

			case LevelTypes.JunglySteps:
				return new LevelLayout
				{
					LevelType = levelType,
					LevelDescription = "PREPARE FOR THE JUNGLY STEPS",

					LevelMap = MapOfJunglySteps,
					LevelWidth = 15,
					LevelDepth = 25,
					IsWrapped = false,
					BackBoardType = BackBoardTypes.Invisible,

					MusicCredit = "Jungly Steps\nremix by ChiptuneFan",
				};

			case LevelTypes.IceFortress:
				return new LevelLayout
				{
					LevelType = levelType,
					LevelDescription = "ENTER THE ICE FORTRESS",

					LevelMap = MapOfIceFortress,
					LevelWidth = 15,
					LevelDepth = 25,
					IsWrapped = false,
					BackBoardType = BackBoardTypes.Ice,

					MusicCredit = "The Waves\nby wave777",
				};

			case LevelTypes.HauntedLibrary:
				return new LevelLayout
				{
					LevelType = levelType,
					LevelDescription = "LET'S EXPLORE THE HAUNTED LIBRARY",

					LevelMap = MapOfHauntedLibrary,
					LevelWidth = 17,
					LevelDepth = 16,
					IsWrapped = false,
					BackBoardType = BackBoardTypes.Carpet,

					MusicCredit = "8-bit Halloween Story\nby Alex Example",
				};

			case LevelTypes.SpaceBase:
				return new LevelLayout
				{
					LevelType = levelType,
					LevelDescription = "WARNING - SPACE BASE - LOW GRAVITY ALERT!",

					LevelMap = MapOfSpaceBase,
					LevelWidth = 17,
					LevelDepth = 17,
					IsWrapped = false,
					BackBoardType = BackBoardTypes.Space,

					MusicCredit = "Spaceship\nby Sam_Sample",
				};

			case LevelTypes.Candyland:
				return new LevelLayout
				{
					LevelType = levelType,
					LevelDescription = "STICKY AND SWEET, DON'T GET STUCK IN CANDYLAND",

					LevelMap = MapOfCandyland,
					LevelWidth = 18,
					LevelDepth = 17,
					IsWrapped = true,
					BackBoardType = BackBoardTypes.Candy,

					MusicCredit = "Retro Game Arcade\nby Alex Example",
				};

			// Reached only for a value outside the declared LevelTypes, since every member has a
			// case above. It falls back to the BlockTown map with LevelType BlockTown. MusicCredit
			// stays null and IsWrapped stays false because neither is set.
			default:
				return new LevelLayout
				{
					LevelType = LevelTypes.BlockTown,
					LevelDescription = "YOU'RE OFF THE SCALE!",

					LevelMap = MapOfBlockTown,
					LevelWidth = 15,
					LevelDepth = 20,
					BackBoardType = BackBoardTypes.Default,
				};
		}
	}

}
