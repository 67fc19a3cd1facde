namespace Beldera.Gameserver.Model
{
  /// <summary>
  /// Same shape as Friends; a separate type so new-friend results can be told apart by their type.
  /// </summary>
  public class NewFriends:Friends
  {
  }
}
