// Stand-in for the Unity engine's assertions namespace, which the game only imports.
namespace UnityEngine.Assertions
{
    internal static class Placeholder { }
}
