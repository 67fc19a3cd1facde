/// <summary>
/// The page the level select shows: the level carousel or the bonus picker.
/// </summary>
public enum LevelSelectState {
	level,
	bonuses
}
