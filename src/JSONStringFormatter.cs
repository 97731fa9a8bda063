/*
 * Replaces each {key} placeholder in a string with the matching field of a JSON object, or with
 * defaultValue when the object lacks that field.
 */
using System;
using Primus;

public class JSONStringFormatter
{
    public JSONStringFormatter()
    {

    }

    public static string Format(string str, JSONObject json, string defaultValue = "UNKNOWN")
    {
        while (str.Contains("{"))
        {
            int startIndex = str.IndexOf('{');
            int endIndex = str.IndexOf('}');

            string key = str.Substring(startIndex + 1, endIndex - startIndex - 1);

            // Replace swaps every copy of the same placeholder at once, so a key repeated in the
            // text is looked up only once.
            str = str.Replace(string.Format("{0}{1}{2}", "{", key, "}"), (!json.HasField(key)) ? defaultValue : json[key].ToString());
        }

        return str;
    }
}
