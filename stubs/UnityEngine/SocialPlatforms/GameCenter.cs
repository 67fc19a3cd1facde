// Stand-in for the Unity engine's Game Center namespace, which the game only imports.
namespace UnityEngine.SocialPlatforms.GameCenter
{
    internal static class Placeholder { }
}
