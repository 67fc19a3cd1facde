// Stand-in for the Unity engine's social platforms namespace, which the game only imports.
namespace UnityEngine.SocialPlatforms
{
    internal static class Placeholder { }
}
