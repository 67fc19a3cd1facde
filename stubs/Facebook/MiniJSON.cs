// Replacement for the Facebook SDK for Unity's MiniJSON namespace, which the game only imports (using Facebook.MiniJSON;).
namespace Facebook.MiniJSON
{
    internal static class Placeholder { }
}
