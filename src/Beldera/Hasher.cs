/*
 * Wraps Unity's Animator.StringToHash to turn one string or an array of strings into the int IDs
 * the Animator uses.
 */
using UnityEngine;

namespace Beldera
{
	public class Hasher
	{
		public Hasher()
		{
		}

		public static int stringToHash(string str) {
			return Animator.StringToHash (str);
		}

		public static int[] stringToHash(string[] str) {
			// The result array lines up with the input by index.
			int[] res = new int[str.Length];
			for (int i = 0; i < str.Length; i++) {
				res [i] = Animator.StringToHash (str [i]);
			}
			return res;
		}
	}
}
