// Stand-in for the Unity engine's rendering namespace, which the game only imports.
namespace UnityEngine.Rendering
{
    internal static class Placeholder { }
}
