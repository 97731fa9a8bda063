/*
 * Wraps parts of a string in rich-text color tags. ColorDigits colors each run of digits, and
 * ColorBetweeenCharacters colors the text between each pair of markers and drops those markers.
 * Both build their tags through Colorize.
 */
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Pelsara.Mirage.Utilities
{
	public static class RichTextUtilities
	{
		public static string ColorDigits(string text, Color color)
		{
			return Regex.Replace(text, @"\d+", match => Colorize(match.Value, color));
		}

		/// <summary>
		/// Odd-numbered parts lie between markers: "a*b*c" with '*' gives a, then a colored b, then
		/// c. A last marker with no partner is kept, so "a*b" stays "a*b".
		/// </summary>
		public static string ColorBetweeenCharacters(string text, Color color, char marker)
		{
			string[] parts = text.Split(marker);
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < parts.Length; i++)
			{
				if (i % 2 == 0)
				{
					builder.Append(parts[i]);
				}
				else if (i < parts.Length - 1)
				{
					builder.Append(Colorize(parts[i], color));
				}
				else
				{
					builder.Append(marker).Append(parts[i]);
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Only red, green and blue are written and alpha is ignored: pure red gives
		/// &lt;color=#FF0000&gt;.
		/// </summary>
		static string Colorize(string text, Color color)
		{
			return string.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", Mathf.RoundToInt(color.r * 255f), Mathf.RoundToInt(color.g * 255f), Mathf.RoundToInt(color.b * 255f), text);
		}
	}
}
