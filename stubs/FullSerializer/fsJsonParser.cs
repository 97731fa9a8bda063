// Stand-in for FullSerializer (FullSerializer.fsJsonParser): reads JSON text into an fsData tree, with Newtonsoft.Json doing the parsing.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace FullSerializer
{
	public static class fsJsonParser
	{
		public static fsData Parse(string input)
		{
			using (JsonTextReader reader = new JsonTextReader(new StringReader(input)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Double;
				if (!reader.Read())
				{
					// Bad input throws JsonReaderException in this stub, unlike FullSerializer's
					// one-argument Parse, which throws the plain Exception of its failed fsResult.
					throw new JsonReaderException("No JSON in input");
				}
				fsData data = ReadValue(reader);
				while (reader.Read())
				{
					if (reader.TokenType != JsonToken.Comment)
					{
						throw new JsonReaderException("Unexpected text after the JSON value at " + reader.Path);
					}
				}
				return data;
			}
		}

		private static fsData ReadValue(JsonTextReader reader)
		{
			while (reader.TokenType == JsonToken.Comment)
			{
				reader.Read();
			}
			switch (reader.TokenType)
			{
				case JsonToken.StartObject:
					Dictionary<string, fsData> dict = new Dictionary<string, fsData>(StringComparer.Ordinal);
					while (reader.Read() && reader.TokenType != JsonToken.EndObject)
					{
						if (reader.TokenType == JsonToken.Comment)
						{
							continue;
						}
						string key = (string)reader.Value;
						reader.Read();
						dict[key] = ReadValue(reader);
					}
					return new fsData(dict);
				case JsonToken.StartArray:
					List<fsData> list = new List<fsData>();
					while (reader.Read() && reader.TokenType != JsonToken.EndArray)
					{
						if (reader.TokenType == JsonToken.Comment)
						{
							continue;
						}
						list.Add(ReadValue(reader));
					}
					return new fsData(list);
				case JsonToken.Integer:
					if (reader.Value is long)
					{
						return new fsData((long)reader.Value);
					}
					return new fsData(Convert.ToDouble(reader.Value));
				case JsonToken.Float:
					return new fsData(Convert.ToDouble(reader.Value));
				case JsonToken.String:
					return new fsData((string)reader.Value);
				case JsonToken.Boolean:
					return new fsData((bool)reader.Value);
				case JsonToken.Null:
				case JsonToken.Undefined:
					return new fsData();
				default:
					throw new JsonReaderException("Unexpected " + reader.TokenType + " at " + reader.Path);
			}
		}
	}
}
