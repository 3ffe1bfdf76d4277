/*
 * Leaderboard time span, collection and start enums, numbered from one, so a default zero names no
 * member.
 */
namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardTimeSpan
    {
        Daily = 1,
        Weekly,
        AllTime
    }

    public enum LeaderboardCollection
    {
        Public = 1,
        Social
    }

    public enum LeaderboardStart
    {
        TopScores = 1, PlayerCentered
    }
}
