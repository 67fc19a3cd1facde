/*
 * Declares the Invo namespace with one empty internal static class and nothing else.
 */
namespace Invo
{
    internal static class Placeholder
    {
    }
}
