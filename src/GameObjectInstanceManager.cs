/// <summary>
/// Instance pool specialised to hand out the Transform of each instance.
/// </summary>
public class GameObjectInstanceManager : InstanceManager< UnityEngine.Transform>
{
    public GameObjectInstanceManager()
    {
    }
}
