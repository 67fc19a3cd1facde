namespace Beldera
{
	public static class CaMath
	{
		/// <summary>
		/// Remainder that is never negative, e.g. mod(-1, 30) is 29.
		/// </summary>
		public static int mod(int value, int modulus)
		{
			int result = value % modulus;
			return result < 0 ? result + modulus : result;
		}

		/// <summary>
		/// Decimal digits from the most significant one, e.g. 72 gives [7, 2] and 0 gives [0]. A
		/// negative value keeps its sign on the first digit, so -2 gives [-2].
		/// </summary>
		public static int[] intToDigits(int value)
		{
			string digits = System.Math.Abs((long)value).ToString();
			int[] result = new int[digits.Length];
			for (int i = 0; i < digits.Length; i++)
			{
				result[i] = digits[i] - '0';
			}
			if (value < 0)
			{
				result[0] = -result[0];
			}
			return result;
		}
	}
}
