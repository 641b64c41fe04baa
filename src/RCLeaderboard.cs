/// <summary>
/// The two leaderboards: best score and total.
/// </summary>
public enum RCLeaderboard
{
    BEST,
    TOTAL
}
