using System.Collections.Generic;

namespace Beldera.Gameserver.Model
{
  public class Friends : IAPIResult
  {
    public List<User> friends;

    public Friends()
    {

    }

    /// <summary>
    /// Creates the score array with one slot per friend, but leaves every slot null.
    /// </summary>
    public Leaderboard ToLeaderboard()
    {
      return new Leaderboard {name = "Friends", data = new ScoreItem[friends.Count] };
    }
  }
}
