/*
 * Declares the Levels.App namespace with one empty internal static class and nothing else.
 */
namespace Levels.App
{
	internal static class Placeholder
	{
	}
}
