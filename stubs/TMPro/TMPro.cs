// Replacement for the TextMesh Pro namespace, which is only imported so far: an empty placeholder so the using compiles.
namespace TMPro
{
    internal static class Placeholder
    {
    }
}
