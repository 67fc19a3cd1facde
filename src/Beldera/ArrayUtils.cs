/*
 * Generic array helpers: membership through Array.IndexOf with default equality, and joining the
 * elements' string forms with a separator.
 */
using System;

namespace Beldera
{
	public static class ArrayUtils
	{
		public static bool Contains<T>(T[] array, T value)
		{
			return Array.IndexOf(array, value) >= 0;
		}

		public static string Join<T>(string separator, T[] array)
		{
			return string.Join(separator, array);
		}
	}
}
