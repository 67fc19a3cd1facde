namespace Beldera.Gameserver
{
	/// <summary>
	/// Whether the connection check last reached the server.
	/// </summary>
	public enum Status
	{
		Disconnected,
		Connected
	}
}
