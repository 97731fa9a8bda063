/*
 * Adds string helpers for display text. FirstToUpper capitalises the first character.
 * GetHumanReadableText splits a code name at underscores and case changes, then capitalises each
 * word. Both return null or empty input unchanged.
 */
using System.Text;

namespace System
{
    public static class StringExtensions
    {
        public static string FirstToUpper(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return char.ToUpper(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// Turns a code name such as "maxHealthPoints" or "max_health" into "Max Health Points" / "Max Health".
        /// </summary>
        public static string GetHumanReadableText(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            StringBuilder builder = new StringBuilder(text.Length + 8);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '_')
                {
                    builder.Append(' ');
                    continue;
                }
                // A space goes in only after a non-capital, so runs of capitals stay together:
                // "getHTTPCode" becomes "Get HTTPCode".
                if (i > 0 && char.IsUpper(c) && !char.IsUpper(text[i - 1]) && text[i - 1] != '_' && text[i - 1] != ' ')
                {
                    builder.Append(' ');
                }
                // This capitalises the first character and each one after a space, so "_id"
                // becomes " Id", keeping a leading space.
                builder.Append(builder.Length == 0 || builder[builder.Length - 1] == ' ' ? char.ToUpper(c) : c);
            }
            return builder.ToString();
        }
    }
}
