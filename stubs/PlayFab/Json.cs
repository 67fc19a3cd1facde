// Stand-in for the PlayFab client SDK: the game only imports PlayFab.Json and calls nothing in it.
namespace PlayFab.Json
{
    /// <summary>Placeholder so that `using PlayFab.Json;` compiles.</summary>
    internal static class JsonNamespacePlaceholder
    {
    }
}
