using PlayFab.ClientModels;

namespace Beldera.Gameserver
{
	/// <summary>
	/// The signed-in player's account as the last login returned it.
	/// </summary>
	public static class PlayerDataCache
	{
		public static LoginResult PlayerData = new LoginResult();
	}
}
