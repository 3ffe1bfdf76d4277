/*
 * Gathers the achievement, event and leaderboard identifiers as compile-time string constants, so
 * callers refer to each by a named field instead of repeating the literal. Because they are const,
 * every assembly that reads them has the values copied in when it is compiled, so changing a value
 * means recompiling those callers.
 */
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi; 
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// Static, so it cannot be instantiated and only groups these constants.
/// </summary>
public static class GPGSIds {
	//https://developers.google.com/games/services/console/enabling?hl=en

    public const string achievement_300_levels = "ACHIEVEMENT_300_LEVELS_ID";
    public const string achievement_100_levels = "ACHIEVEMENT_100_LEVELS_ID";
    public const string achievement_1_2_3_done = "ACHIEVEMENT_1_2_3_DONE_ID";
    public const string event_coin_earned = "EVENT_COIN_EARNED_ID";
    public const string leaderboard_high_score = "LEADERBOARD_HIGH_SCORE_ID";
    public const string event_interstitial_ads = "EVENT_INTERSTITIAL_ADS_ID";
    public const string event_coin_used = "EVENT_COIN_USED_ID";
    public const string event_completed_level = "EVENT_COMPLETED_LEVEL_ID";
    public const string achievement_easy_start = "ACHIEVEMENT_EASY_START_ID";
    public const string achievement_7_follows_6 = "ACHIEVEMENT_7_FOLLOWS_6_ID";
    public const string achievement_ready_for_5 = "ACHIEVEMENT_READY_FOR_5_ID";
    public const string leaderboard_highest_level_played = "LEADERBOARD_HIGHEST_LEVEL_PLAYED_ID";
    public const string achievement_200_levels = "ACHIEVEMENT_200_LEVELS_ID";
    public const string leaderboard_longest_chain = "LEADERBOARD_LONGEST_CHAIN_ID";
    public const string achievement_something_harder = "ACHIEVEMENT_SOMETHING_HARDER_ID";
    public const string achievement_500_mad = "ACHIEVEMENT_500_MAD_ID";
}
