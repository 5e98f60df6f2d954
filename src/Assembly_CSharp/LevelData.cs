/*
 * Property bags: LevelLayout describes a maze and how it is presented, and LevelData pairs one
 * layout with its bonus item choices and per-level values.
 */
namespace Assembly_CSharp;

internal class LevelLayout
{
	#region Properties

	internal LevelBuilder.LevelTypes LevelType { get; set; }
	internal string LevelDescription { get; set; }
	internal string MusicCredit { get; set; }

	internal string LevelMap { get; set; }
	internal int LevelWidth { get; set; }
	internal int LevelDepth { get; set; }
	internal bool IsWrapped { get; set; }
	internal LevelBuilder.BackBoardTypes BackBoardType { get; set; }

	#endregion
}

internal class LevelData
{
	#region Properties

	internal LevelLayout LevelLayout { get; set; }
	internal FruitBonusScript.BonusTypes RegularBonusItem { get; set; }
	internal FruitBonusScript.BonusTypes SpecialBonusItem1 { get; set; }
	internal FruitBonusScript.BonusTypes SpecialBonusItem2 { get; set; }
	internal int DotsForSpecialBonusItem { get; set; }

	/// <summary>
	/// The entry table never sets these four; GetLevelData clears them and derives them from the
	/// level number on every call.
	/// </summary>
	internal bool SuePresent { get; set; }
	internal int FunkyCount { get; set; }
	internal bool FunkyJumps { get; set; }
	internal bool SpunkyPresent { get; set; }

	#endregion
}
