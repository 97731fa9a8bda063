/*
 * Fills {key} placeholders, leftmost first, with ToString() of the target's public field whose
 * lowercased name equals the key.
 */
using System;
using System.Reflection;
using System.Linq;

public class ReflectiveStringFormatter
{
    public ReflectiveStringFormatter()
    {

    }

    public string Format(string str, object target)
    {
        Type targetType = target.GetType();
        FieldInfo[] fields = targetType.GetFields();

        while (str.Contains("{"))
        {
            int startIndex = str.IndexOf('{');
            int endIndex = str.IndexOf('}');

            string key = str.Substring(startIndex + 1, endIndex - startIndex - 1);

            // Only the field name is lowercased, so {count} matches a field Count but {Count}
            // matches nothing.
            var matches = fields.Where(a => a.Name.ToLower() == key).ToArray();

            if (matches.Length == 0)
            {
                // Stops at the first unmatched placeholder, leaving it and all later ones as
                // written.
                break;
            }

            for (int i = 0; i < matches.Length; i++)
            {
                // Replaces every copy of this placeholder, so "{x}-{x}" is filled in one pass,
                // using the first matching field.
                str = str.Replace(string.Format("{0}{1}{2}", "{", key, "}"), matches[i].GetValue(target).ToString());
                break;
            }
        }
        return str;
    }
}
