// Stand-in for the Unity engine's networking namespace, which the game only imports.
namespace UnityEngine.Networking
{
    internal static class Placeholder { }
}
