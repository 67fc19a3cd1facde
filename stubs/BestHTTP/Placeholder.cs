// Replacement for the BestHTTP JSON namespace, which the game only imports.
namespace BestHTTP.JSON
{
    internal static class Placeholder { }
}
