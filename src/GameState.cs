/*
 * Keeps the current run's score, lives, level, power-up flags and credits flag in static
 * properties that any code can read or change.
 */
using UnityEngine;

// Importable variables representing the current state of the game
static class GameState
{
    // internal fields
    internal static int PlayerScore { get; set; } = 0;
    internal static int PlayerLives { get; set; } = 3;
    internal static int CurrentLevel { get; set; } = 1;
    internal static bool SpeedUpActive { get; set; } = false;
    internal static bool ScoreUpActive { get; set; } = false;
    internal static bool CreditsMode { get; set; } = false;

    // internal methods
    internal static void ResetGameState()
    {
        // These values match the property initializers, so a reset run starts like a fresh launch.
        PlayerScore = 0;
        PlayerLives = 3;
        CurrentLevel = 1;
        SpeedUpActive = false;
        ScoreUpActive = false;
        CreditsMode = false;
    }
}
