/*
 * Name-to-value lookup for an enum type T, built lazily on first use and cached per T. GetValue
 * matches a name after FirstToUpper and returns default(T) when nothing matches. The GetValues
 * overloads map each name in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace System
{
    public class EnumExtensions<T>
    {
        static Dictionary<string, T> valuesByName;
        static Dictionary<string, T> ValuesByName
        {
            get
            {
                if(valuesByName == null)
                {
                    valuesByName = new Dictionary<string, T>();
                    var tType = typeof(T);
                    // Enum.GetNames and Enum.GetValues list members in the same order, so index i
                    // pairs each name with its value; a non-enum T throws here.
                    var enumTypeNames = Enum.GetNames(tType);
                    var enumTypeValues = (T[])Enum.GetValues(tType);
                    for (int i = 0; i < enumTypeNames.Length; i++)
                    {
                        valuesByName[enumTypeNames[i]] = enumTypeValues[i];
                    }
                }
                return valuesByName;
            }
        }

        public static T GetValue(string enumName)
        {
            T result;
            if (ValuesByName.TryGetValue(enumName.FirstToUpper(), out result))
            {
                return result;
            }
            return default(T);
        }

        public static List<T> GetValues(string[] enumNames)
        {
            return GetValues(new List<string>(enumNames));
        }

        public static List<T> GetValues(List<string> enumNames)
        {
            // Null or empty input gives a new empty list. Otherwise the result has one entry per
            // name, with unknown names becoming default(T).
            if(enumNames == null || enumNames.Count == 0)
            {
                return new List<T>();
            }
            return enumNames.Select<string, T>(s => GetValue(s)).ToList();
        }
    }
}
