namespace Beldera.Gameserver
{
	/// <summary>
	/// Progress of the connection's current transfer.
	/// </summary>
	public class Progress
	{
	}
}
