/*
 * Turns a JSON list of game results into deferred constructor calls through FullSerializer. Each
 * entry names a result type and gives a values object. The converter maps the name to a GameResult
 * subclass found by an attribute, picks a constructor whose parameters parse from the values, and
 * stores it with its arguments so CreateInstance can build the result later. "CompositeResult"
 * entries become nested lists. Serializing writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FullSerializer;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Results;

using Pelsara.Framework.Utilities;

namespace Pelsara.Mirage.Multiplayer.Socket.MessageData
{
    public class GameResultData
    {
        public ConstructorInfo constructor;
        /// <summary>
        /// Arguments in constructor parameter order, with null for parameters that had no value.
        /// </summary>
        public object[] parameterValues;

        public GameResult CreateInstance()
        {
            // Only entries built by TryParseToConstructorArguments have a constructor set.
            return (GameResult)this.constructor.Invoke(this.parameterValues);
        }
    }

    /// <summary>
    /// Routes FullSerializer to the custom converter for this type.
    /// </summary>
    [fsObject(Converter = typeof(GameResultListConverter))]
    public class GameResultListData : GameResultData
    {
        /// <summary>
        /// Entries in input order; composite entries appear as nested GameResultListData.
        /// </summary>
        public List<GameResultData> gameResults = new List<GameResultData>();
    }

    public class GameResultListConverter : fsDirectConverter<GameResultListData>
    {
        /// <summary>
        /// Result type name to GameResult subclass, shared by all converter instances and built
        /// once by the first constructor.
        /// </summary>
        private static Dictionary<string, Type> gameResultsPerType;
        
        public GameResultListConverter()
        {
            if (GameResultListConverter.gameResultsPerType != null)
            {
                return;
            }

            GameResultListConverter.gameResultsPerType = new Dictionary<string, Type>();

            Type attributeType = typeof(GameResultTypeForSerializedTypeAttribute);
            Type gameResultType = typeof(GameResult);
            Type[] typesInAssembly = ReflectionUtility.GetTypesInAssembly(ReflectionUtility.GetRuntimeAssembly());

            for (int i = 0; i < typesInAssembly.Length; i++)
            {
                if (!gameResultType.IsAssignableFrom(typesInAssembly[i]))
                {
                    continue;
                }

                GameResultTypeForSerializedTypeAttribute attribute = Attribute.GetCustomAttribute(typesInAssembly[i], attributeType) as GameResultTypeForSerializedTypeAttribute;

                if (attribute == null)
                {
                    continue;
                }

                // If two types claim the same name, the later one scanned replaces the earlier.
                GameResultListConverter.gameResultsPerType[attribute.ResultType] = typesInAssembly[i];
            }
        }

        public override object CreateInstance(fsData data, System.Type storageType)
        {
            return new GameResultListData();
        }

        protected override fsResult DoDeserialize(Dictionary<string, fsData> data, ref GameResultListData gameResultList)
        {
            fsResult result = fsResult.Success;

            fsData dataObject;
            // Results are added together so messages build up; a missing key returns early,
            // keeping entries already added.
            if ((result += CheckKey(data, "data", out dataObject)).Failed)
            {
                return result;
            }

            List<fsData> dataList = dataObject.AsList;

            for (int i = 0; i < dataList.Count; i++)
            {
                fsData typeString;

                if ((result += CheckKey(dataList[i], "type", out typeString)).Failed)
                {
                    return result;
                }

                Type type;
                if (!gameResultsPerType.TryGetValue(typeString.AsString, out type))
                {
                    // An unmapped type name falls back to UnknownResult.
                    type = typeof(UnknownResult);
                }

                fsData valuesData;
                if ((result += CheckKey(dataList[i], "values", out valuesData)).Failed)
                {
                    return result;
                }

                var valuesDictionary = valuesData.AsDictionary;

                // Compares the raw name, not the mapped type. The nested list goes back through
                // the serializer, which reaches this converter again through the attribute.
                if (typeString.AsString == "CompositeResult")
                {
                    GameResultListData subResultList = null;
                    if ((result += this.DeserializeMember(valuesDictionary, "gameResults", out subResultList)).Failed)
                    {
                        return result;
                    }

                    gameResultList.gameResults.Add(subResultList);
                    continue;
                }

                // Constructors are tried in the order reflection returns them, and the first that
                // parses wins. If none parses, the entry is dropped.
                foreach (var constructor in type.GetConstructors())
                {
                    GameResultData resultData;
                    if (TryParseToConstructorArguments(constructor, valuesDictionary, out resultData))
                    {
                        gameResultList.gameResults.Add(resultData);
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Matches value keys to parameter names exactly, case included. Keys without a parameter
        /// are ignored, and parameters without a key get null. A constructor therefore passes
        /// unless a matched value fails to parse. Values {"amount": 5} against (int amount, string
        /// name) give arguments [5, null].
        /// </summary>
        private bool TryParseToConstructorArguments(ConstructorInfo constructor, Dictionary<string, fsData> values, out GameResultData gameResultData)
        {
            gameResultData = null;
            List<ParameterInfo> constructorParameters = constructor.GetParameters().ToList();
            Dictionary<string, object> parameterValues = new Dictionary<string, object>();

            foreach (string valueKey in values.Keys)
            {
                ParameterInfo parameter = constructorParameters.Find(p => p.Name == valueKey);

                if (parameter == null)
                    continue;

                object partial = null;

                if (parameter.ParameterType.IsValueType)
                {
                    // Value types get a default instance so the deserializer has a boxed target to
                    // fill.
                    partial = Activator.CreateInstance(parameter.ParameterType);
                }

                fsResult res = Serializer.TryDeserialize(values[valueKey], parameter.ParameterType, ref partial);

                try 
                {
                     // Throws on failure or on any warning; the catch turns either into rejecting
                     // this constructor.
                     res.AssertSuccessWithoutWarnings(); 
                }
                catch 
                {
                    return false;
                } 

                parameterValues[valueKey] = partial;

            }

            gameResultData = new GameResultData();
            gameResultData.constructor = constructor;
            gameResultData.parameterValues = new object[constructorParameters.Count];

            for (int i = 0; i < gameResultData.parameterValues.Length; i++)
            {
                string key = constructorParameters[i].Name;
                parameterValues.TryGetValue(key, out gameResultData.parameterValues[i]);
            }

            return true;
        }

        /// <summary>
        /// Serializing is not supported and produces no fields.
        /// </summary>
        protected override fsResult DoSerialize(GameResultListData model, Dictionary<string, fsData> serialized)
        {
            return fsResult.Success;
        }
    }
}
