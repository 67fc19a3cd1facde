/*
 * Empty internal class whose only effect is declaring this namespace, so using directives naming
 * it compile.
 */
namespace Beldera.Editor
{
    internal static class EditorNamespace
    {
    }
}
