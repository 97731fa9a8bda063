// Stand-in for FullSerializer (FullSerializer.fsDirectConverter, fsDirectConverter<TModel>): a hand-written converter of one class, named by [fsObject(Converter = ...)].
using System;
using System.Collections.Generic;

namespace FullSerializer
{
	public abstract class fsDirectConverter
	{
		public fsSerializer Serializer;

		public virtual object CreateInstance(fsData data, Type storageType)
		{
			return fsSerializer.CreateDefault(storageType);
		}

		internal abstract fsResult TrySerialize(object instance, out fsData serialized);

		internal abstract fsResult TryDeserialize(fsData data, ref object instance);

		protected fsResult CheckKey(fsData data, string key, out fsData subitem)
		{
			if (!data.IsDictionary)
			{
				subitem = null;
				return fsResult.Fail("Expected a dictionary holding " + key + " in " + data);
			}
			return CheckKey(data.AsDictionary, key, out subitem);
		}

		protected fsResult CheckKey(Dictionary<string, fsData> data, string key, out fsData subitem)
		{
			if (!data.TryGetValue(key, out subitem))
			{
				return fsResult.Fail("No key " + key + " in dictionary");
			}
			return fsResult.Success;
		}

		protected fsResult DeserializeMember<T>(Dictionary<string, fsData> data, string name, out T value)
		{
			fsData memberData;
			if (!data.TryGetValue(name, out memberData))
			{
				value = default(T);
				return fsResult.Fail("Unable to find member \"" + name + "\"");
			}
			object storage = null;
			fsResult result = Serializer.TryDeserialize(memberData, typeof(T), ref storage);
			value = storage == null ? default(T) : (T)storage;
			return result;
		}
	}

	public abstract class fsDirectConverter<TModel> : fsDirectConverter
	{
		internal override fsResult TrySerialize(object instance, out fsData serialized)
		{
			Dictionary<string, fsData> serializedDictionary = new Dictionary<string, fsData>(StringComparer.Ordinal);
			fsResult result = DoSerialize((TModel)instance, serializedDictionary);
			serialized = new fsData(serializedDictionary);
			return result;
		}

		internal override fsResult TryDeserialize(fsData data, ref object instance)
		{
			if (!data.IsDictionary)
			{
				return fsResult.Fail(GetType().Name + " expected a dictionary but got " + data);
			}
			TModel model = (TModel)instance;
			fsResult result = DoDeserialize(data.AsDictionary, ref model);
			instance = model;
			return result;
		}

		protected abstract fsResult DoSerialize(TModel model, Dictionary<string, fsData> serialized);

		protected abstract fsResult DoDeserialize(Dictionary<string, fsData> data, ref TModel model);
	}
}
