/*
 * Adds a named field to a Primus JSONObject. The field holds either an object of integer values
 * built from a dictionary, or an array of strings built from a list. Both methods return the
 * object they were given, so calls can be chained.
 */
using System.Collections.Generic;
using Primus;

namespace Primus
{
  public static class JSONObjectExtensions
  {
    public static JSONObject AddDictionary(this JSONObject obj, string name, Dictionary<string, int> data)
    {
      Dictionary<string, JSONObject> dictionary = new Dictionary<string, JSONObject>();

      foreach(var pair in data)
      {
        // Each int value becomes a numeric JSONObject stored under its original key.
        dictionary[pair.Key.ToString()] = new JSONObject(pair.Value);
      }

      JSONObject json = new JSONObject(dictionary);
      obj.AddField(name, json);

      return obj;
    }

    public static JSONObject AddList(this JSONObject obj, string name, List<string> data)
    {
      JSONObject[] jsonArr = new JSONObject[data.Count];
      for (int i = 0; i < data.Count; i++)
      {
        // Each element becomes a STRING node by setting type and str directly on an empty
        // JSONObject.
        JSONObject temp = new JSONObject();
        temp.type = JSONObject.Type.STRING;
        temp.str = data[i];
        jsonArr[i] = temp;
      }
      JSONObject json = new JSONObject(jsonArr);
      obj.AddField(name, json);

      return obj;
    }
  }
}
