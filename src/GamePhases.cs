/// <summary>
/// Phase of a game in the level: Playing is the first value, so a new game starts in it.
/// </summary>
public enum GamePhases
{
    Playing,
    Dying,
    EndGame
}
