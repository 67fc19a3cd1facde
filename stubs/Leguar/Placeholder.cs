// Replacement for the Leguar.TotalJSON namespace, which the game only imports.
namespace Leguar.TotalJSON
{
    internal static class Placeholder { }
}
