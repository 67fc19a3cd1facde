// Stand-in for the Unity engine's Hash128: a 128-bit value read from up to 32 hex digits.
using System;

namespace UnityEngine
{
    public struct Hash128
    {
        readonly string hex;

        Hash128(string hex) { this.hex = hex; }

        /// <summary>Reads hex digits, stopping at the first other character; missing digits count as 0.</summary>
        public static Hash128 Parse(string hashString)
        {
            var digits = new System.Text.StringBuilder();
            foreach (char c in hashString ?? string.Empty)
            {
                if (digits.Length == 32 || !Uri.IsHexDigit(c)) break;
                digits.Append(char.ToLowerInvariant(c));
            }
            return new Hash128(digits.ToString().PadRight(32, '0'));
        }

        public override string ToString() { return hex ?? new string('0', 32); }
    }
}
