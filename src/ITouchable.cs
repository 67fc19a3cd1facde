/// <summary>
/// Something the player can tap in the scene.
/// </summary>
public interface ITouchable
{
    void touch();
}
