// Stand-in for FullSerializer (FullSerializer.fsJsonPrinter): writes an fsData tree as JSON text, with Newtonsoft.Json doing the writing.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace FullSerializer
{
	public static class fsJsonPrinter
	{
		public static string PrettyJson(fsData data)
		{
			return Print(data, Formatting.Indented);
		}

		public static string CompressedJson(fsData data)
		{
			return Print(data, Formatting.None);
		}

		private static string Print(fsData data, Formatting formatting)
		{
			StringWriter text = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
			using (JsonTextWriter writer = new JsonTextWriter(text))
			{
				writer.Formatting = formatting;
				writer.IndentChar = '\t';
				writer.Indentation = 1;
				Write(writer, data);
			}
			return text.ToString();
		}

		private static void Write(JsonTextWriter writer, fsData data)
		{
			if (data.IsDictionary)
			{
				writer.WriteStartObject();
				foreach (KeyValuePair<string, fsData> pair in data.AsDictionary)
				{
					writer.WritePropertyName(pair.Key);
					Write(writer, pair.Value);
				}
				writer.WriteEndObject();
			}
			else if (data.IsList)
			{
				writer.WriteStartArray();
				foreach (fsData item in data.AsList)
				{
					Write(writer, item);
				}
				writer.WriteEndArray();
			}
			else if (data.IsString)
			{
				writer.WriteValue(data.AsString);
			}
			else if (data.IsInt64)
			{
				writer.WriteValue(data.AsInt64);
			}
			else if (data.IsDouble)
			{
				writer.WriteValue(data.AsDouble);
			}
			else if (data.IsBool)
			{
				writer.WriteValue(data.AsBool);
			}
			else
			{
				writer.WriteNull();
			}
		}
	}
}
