namespace Beldera.Gameserver
{
	/// <summary>
	/// A request to the game server waiting in the connection's queue.
	/// </summary>
	public interface IRequest
	{
	}
}
