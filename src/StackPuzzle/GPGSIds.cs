 
/*
 * Holds string identifiers for achievements and leaderboards in one static class, so callers
 * reference a named constant instead of repeating the literal text.
 */
namespace StackPuzzle {
/// <summary>
/// Because each member is const, its value is copied into calling code at compile time, so changing
/// a value requires recompiling the code that uses it.
/// </summary>
public static class GPGSIds {
    /// <summary>
    /// Achievement and leaderboard entries are interleaved rather than grouped, and their order
    /// does not affect any value.
    /// </summary>
    public const string achievement_survival_mode_unlocked = "ACHIEVEMENT_ID_SURVIVAL_MODE_UNLOCKED";
    public const string leaderboard_top_players_brick_pick = "LEADERBOARD_ID_TOP_PLAYERS_BRICK_PICK";
    public const string achievement_score_1000_reached = "ACHIEVEMENT_ID_SCORE_1000_REACHED";
    public const string achievement_score_500_reached = "ACHIEVEMENT_ID_SCORE_500_REACHED";
    public const string leaderboard_top_players_standard = "LEADERBOARD_ID_TOP_PLAYERS_STANDARD";
    public const string leaderboard_top_players_survival = "LEADERBOARD_ID_TOP_PLAYERS_SURVIVAL";
    /// <summary>
    /// The member name has an extra suffix, but its value follows the same pattern as the other
    /// score achievements.
    /// </summary>
    public const string achievement_score_10000_reached__jengris_king = "ACHIEVEMENT_ID_SCORE_10000_REACHED";
    public const string leaderboard_top_players_time_trial = "LEADERBOARD_ID_TOP_PLAYERS_TIME_TRIAL";
    public const string achievement_first_line_removed = "ACHIEVEMENT_ID_FIRST_LINE_REMOVED";
    public const string achievement_score_5000_reached = "ACHIEVEMENT_ID_SCORE_5000_REACHED";
    public const string achievement_score_1500_reached = "ACHIEVEMENT_ID_SCORE_1500_REACHED";
    public const string achievement_brick_pick_mode_unlocked = "ACHIEVEMENT_ID_BRICK_PICK_MODE_UNLOCKED";
    public const string achievement_score_2500_reached = "ACHIEVEMENT_ID_SCORE_2500_REACHED";
    public const string achievement_new_level_reached = "ACHIEVEMENT_ID_NEW_LEVEL_REACHED";
    public const string achievement_time_trial_mode_unlocked = "ACHIEVEMENT_ID_TIME_TRIAL_MODE_UNLOCKED";
}
}
