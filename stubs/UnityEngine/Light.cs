// Stand-in for the Unity engine's Light: a component that lights nothing; the game reads only its transform.
namespace UnityEngine
{
    public class Light : Behaviour { }
}
