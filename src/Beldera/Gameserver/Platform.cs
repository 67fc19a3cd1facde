namespace Beldera.Gameserver
{
	/// <summary>
	/// The sign-in platforms a player can be signed in through; NoPlatform is the device-id login.
	/// </summary>
	public enum Platform
	{
		NoPlatform,
		Facebook,
		GameService
	}
}
