/*
 * String helpers. They group digits with a separator, turn hex colour codes into a Color, and pad
 * integers with zeros.
 */
using System.Globalization;
using System.Text;
using UnityEngine;

namespace ni.game.based
{
    public static class StringUtils
    {
        /// <summary>Digits grouped by three: 1234567 with "," gives "1,234,567".</summary>
        public static string formatNumber(int number, string i_separator)
        {
            // The negation is done in long, so int.MinValue also gets a positive digit string. The
            // sign is put back at the end.
            string digits = number < 0 ? (-(long) number).ToString() : number.ToString();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < digits.Length; i++)
            {
                // A separator goes before each digit whose remaining count, itself included, is a
                // multiple of three. For "1234567", i=1 leaves 6 and i=4 leaves 3.
                if (i > 0 && (digits.Length - i) % 3 == 0)
                {
                    sb.Append(i_separator);
                }
                sb.Append(digits[i]);
            }
            return (number < 0 ? "-" : "") + sb;
        }

        /// <summary>"RRGGBB" or "RRGGBBAA", with or without a leading '#'.</summary>
        public static Color fromHex(string hex)
        {
            hex = hex.TrimStart('#');
            float[] c = { 1f, 1f, 1f, 1f };
            // Only whole pairs are read, so channels that are not given stay 1. "FF0000" gives
            // opaque red.
            for (int i = 0; i < 4 && i * 2 + 2 <= hex.Length; i++)
            {
                c[i] = int.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f;
            }
            return new Color(c[0], c[1], c[2], c[3]);
        }

        public static string intToStrWithLeadingZeros(int number, int digits)
        {
            // Pads the plain ToString text. 7 with 3 digits gives "007".
            return number.ToString().PadLeft(digits, '0');
        }
    }
}
