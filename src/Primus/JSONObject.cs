/*
 * Holds a JSON value as a tagged tree: type says which field is live (str, n, b, or keys with
 * list), and an object keeps each name in keys at the same index as its value in list, while an
 * array uses list alone. Create parses text with Newtonsoft.Json into a JToken, and FromToken
 * converts it node by node. ToString runs the reverse path through ToToken and prints compact
 * JSON.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Primus
{
  public class JSONObject
  {
    public enum Type
    {
      NULL,
      STRING,
      NUMBER,
      OBJECT,
      ARRAY,
      BOOL
    }

    /// <summary>
    /// A node made with the empty constructor is an empty object and prints as {}.
    /// </summary>
    public Type type = Type.OBJECT;
    public string str;
    public double n;
    public bool b;
    public List<string> keys = new List<string>();
    public List<JSONObject> list = new List<JSONObject>();

    public JSONObject()
    {
    }

    public JSONObject(int value)
    {
      type = Type.NUMBER;
      n = value;
    }

    public JSONObject(Dictionary<string, JSONObject> dictionary)
    {
      foreach (var pair in dictionary)
      {
        AddField(pair.Key, pair.Value);
      }
    }

    public JSONObject(JSONObject[] array)
    {
      type = Type.ARRAY;
      list.AddRange(array);
    }

    public static JSONObject Create(string json)
    {
      // Null or empty text gives a NULL node; any other text that is not valid JSON makes
      // JToken.Load throw.
      if (string.IsNullOrEmpty(json))
      {
        return new JSONObject { type = Type.NULL };
      }

      // Without DateParseHandling.None, date-like strings would become date tokens and come back
      // through FromToken's default branch reformatted.
      using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
      {
        return FromToken(JToken.Load(reader));
      }
    }

    public JSONObject this[string name]
    {
      get
      {
        // The first match wins, so with duplicate names this can disagree with ToString. A missing
        // name, or any array, gives null.
        int index = keys.IndexOf(name);
        return index < 0 ? null : list[index];
      }
    }

    public bool HasField(string name)
    {
      return type == Type.OBJECT && keys.Contains(name);
    }

    public void AddField(string name, string value)
    {
      AddField(name, value == null ? new JSONObject { type = Type.NULL } : new JSONObject { type = Type.STRING, str = value });
    }

    public void AddField(string name, int value)
    {
      AddField(name, new JSONObject(value));
    }

    public void AddField(string name, JSONObject value)
    {
      // There is no duplicate check: after AddField("a", 1) and AddField("a", 2), this["a"] gives
      // 1 but ToString prints {"a":2}, because ToToken's later assignment overwrites the earlier
      // one.
      type = Type.OBJECT;
      keys.Add(name);
      list.Add(value);
    }

    public override string ToString()
    {
      return ToToken().ToString(Formatting.None);
    }

    private JToken ToToken()
    {
      switch (type)
      {
        case Type.STRING:
          return new JValue(str);
        case Type.NUMBER:
          // Whole values inside the long range print without a fraction: 3.0 prints as 3 and 2.5
          // as 2.5, while 1e20, NaN and infinities stay doubles.
          return n == System.Math.Floor(n) && System.Math.Abs(n) < long.MaxValue ? new JValue((long)n) : new JValue(n);
        case Type.BOOL:
          return new JValue(b);
        case Type.OBJECT:
          JObject obj = new JObject();
          for (int i = 0; i < keys.Count; i++)
          {
            obj[keys[i]] = list[i] == null ? JValue.CreateNull() : list[i].ToToken();
          }
          return obj;
        case Type.ARRAY:
          JArray array = new JArray();
          for (int i = 0; i < list.Count; i++)
          {
            array.Add(list[i] == null ? JValue.CreateNull() : list[i].ToToken());
          }
          return array;
        default:
          return JValue.CreateNull();
      }
    }

    private static JSONObject FromToken(JToken token)
    {
      JSONObject json = new JSONObject();
      switch (token.Type)
      {
        case JTokenType.Object:
          foreach (JProperty property in ((JObject)token).Properties())
          {
            json.AddField(property.Name, FromToken(property.Value));
          }
          break;
        case JTokenType.Array:
          json.type = Type.ARRAY;
          foreach (JToken item in (JArray)token)
          {
            json.list.Add(FromToken(item));
          }
          break;
        case JTokenType.Integer:
        case JTokenType.Float:
          json.type = Type.NUMBER;
          // Integers and floats both become doubles, so integers past 2^53 can lose precision.
          json.n = token.Value<double>();
          break;
        case JTokenType.Boolean:
          json.type = Type.BOOL;
          json.b = token.Value<bool>();
          break;
        case JTokenType.Null:
        case JTokenType.Undefined:
          json.type = Type.NULL;
          break;
        default:
          json.type = Type.STRING;
          // Strings land here, and JValue.ToString gives their text without quotes.
          json.str = token.ToString();
          break;
      }
      return json;
    }
  }
}
