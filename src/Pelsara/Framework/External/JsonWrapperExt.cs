/*
 * Static helpers that turn objects into JSON text and back through one shared FullSerializer
 * instance. A failed serialize or deserialize result is logged to the Unity console and reported
 * to the caller as a null string or a false return.
 */
using FullSerializer;
using UnityEngine;

namespace Pelsara.Framework.External
{
    public static class JsonWrapperExt
    {
        /// <summary>
        /// Both methods reuse this one serializer for every type.
        /// </summary>
        private static fsSerializer serializer = new fsSerializer();

        public static string ToJson<T>(T target, bool pretty = true)
        {
            fsData serializedData;
            var serializeResult = serializer.TrySerialize(target, out serializedData);

            if (serializeResult.Failed) {
                Debug.LogError(serializeResult.FormattedMessages);
                return null;
            }

            // With `pretty` true the output is indented; with false it is compact.
            return pretty ? fsJsonPrinter.PrettyJson(serializedData) : fsJsonPrinter.CompressedJson(serializedData);
        }

        public static bool FromJson<T>(string json, ref T instance)
        {
            // Null or empty text returns false without logging and leaves `instance` unchanged.
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }

            fsData serializedData = fsJsonParser.Parse(json);

            // Passing `instance` by ref lets the deserializer write its result back into the
            // caller's variable.
            var result = serializer.TryDeserialize(serializedData, ref instance);
            if (result.Failed)
            {
                Debug.LogError(result.FormattedMessages);
                return false;
            }

            return true;
        }
    }
}
