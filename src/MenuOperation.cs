/// <summary>
/// The menu's states; MenuOperations runs the scene's actions for each.
/// </summary>
public enum MenuOperation
{
	HomeShow,
	GetMoreCoinsPopup,
	PlayShow,
	StoreShow,
	TricksShow,
	ClothesShow,
	SettingsShow,
	LeaderboardShow
}
