/// <summary>
/// Pool of LeaderboardMark labels, which InGameLeaderboard draws from through get and count.
/// </summary>
public class LeaderboardMarkManager : InstanceManager<LeaderboardMark>
{
 
}
