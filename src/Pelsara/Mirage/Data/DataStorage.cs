/*
 * Per-key-type object store persisted as one JSON string in PlayerPrefs. Initialize loads it,
 * every SetData rewrites the whole dictionary, and GetData reads from memory. The static fields
 * belong to each closed DataStorage<TKey>, so all subclasses with the same TKey share one
 * dictionary and one save key. Initialize must run before any get or set.
 */
using Pelsara.Framework.External;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pelsara.Mirage.Data
{
    public class DataStorage<TKey>
    {
        static Dictionary<TKey, object> storage;
        static string key;

        protected static void Initialize(string dataStorageKey)
        {
            key = dataStorageKey;
            string json = PlayerPrefs.GetString(key, string.Empty);
            JsonWrapperExt.FromJson<Dictionary<TKey, object>>(json, ref storage);
            // If nothing was saved or the JSON can't be read, storage stays null, so an empty
            // store is created and written at once.
            if (storage == null)
            {
                storage = new Dictionary<TKey, object>();
                SaveData();
            }
        }

        static void SaveData()
        {
            string json = JsonWrapperExt.ToJson(storage, false);
            PlayerPrefs.SetString(key, json);
        }

        public static void SetData<TData>(TKey key, TData value)
        {
            storage[key] = value;
            SaveData();
        }

        public static TData GetData<TData>(TKey key, TData defaultValue = default(TData))
        {
            object target;
            if(!storage.TryGetValue(key, out target))
            {
                return defaultValue;
            }

            // Converts a stored value of another convertible type, for example a long requested as
            // int. A failed conversion falls through to the type check below, which returns
            // defaultValue when target is not a TData.
            if (!(target is TData) && target is System.IConvertible)
            {
                try
                {
                    return (TData)System.Convert.ChangeType(target, typeof(TData), System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (System.Exception)
                {
                }
            }

            var result = (new List<object> { target }).OfType<TData>().DefaultIfEmpty(defaultValue).First();
            return result;
        }
    }
}
