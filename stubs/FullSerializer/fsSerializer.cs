// Stand-in for FullSerializer (FullSerializer.fsSerializer): turns objects into fsData trees and back by reflection (public fields and [SerializeField] fields, lists, arrays, dictionaries, enums by name, primitives), calling the converter that [fsObject] names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace FullSerializer
{
	public sealed class fsSerializer
	{
		private readonly Dictionary<Type, fsDirectConverter> converters = new Dictionary<Type, fsDirectConverter>();

		private static readonly Dictionary<Type, List<FieldInfo>> fieldsPerType = new Dictionary<Type, List<FieldInfo>>();

		public fsResult TrySerialize<T>(T instance, out fsData data)
		{
			return TrySerialize(typeof(T), instance, out data);
		}

		/// <summary>
		/// storageType is ignored and no metadata is written. FullSerializer adds a $type entry
		/// when the runtime type differs from storageType, plus $id and $ref entries for shared
		/// references. Here, a derived object read back as its declared type comes back as that
		/// declared type.
		/// </summary>
		public fsResult TrySerialize(Type storageType, object instance, out fsData data)
		{
			data = new fsData();
			if (instance == null)
			{
				return fsResult.Success;
			}

			Type type = instance.GetType();
			fsDirectConverter converter = GetConverter(type);
			if (converter != null)
			{
				return converter.TrySerialize(instance, out data);
			}
			if (instance is fsData)
			{
				data = (fsData)instance;
				return fsResult.Success;
			}
			if (type.IsEnum)
			{
				data = new fsData(instance.ToString());
				return fsResult.Success;
			}
			if (instance is string || instance is char)
			{
				data = new fsData(instance.ToString());
				return fsResult.Success;
			}
			if (instance is bool)
			{
				data = new fsData((bool)instance);
				return fsResult.Success;
			}
			if (instance is DateTime)
			{
				data = new fsData(((DateTime)instance).ToString("o", CultureInfo.InvariantCulture));
				return fsResult.Success;
			}
			if (instance is float)
			{
				data = new fsData(double.Parse(((float)instance).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
				return fsResult.Success;
			}
			if (instance is double || instance is decimal)
			{
				data = new fsData(Convert.ToDouble(instance, CultureInfo.InvariantCulture));
				return fsResult.Success;
			}
			if (IsInteger(type))
			{
				if (instance is ulong && (ulong)instance > long.MaxValue)
				{
					data = new fsData((double)(ulong)instance);
				}
				else
				{
					data = new fsData(Convert.ToInt64(instance, CultureInfo.InvariantCulture));
				}
				return fsResult.Success;
			}

			fsResult result = fsResult.Success;
			if (instance is IDictionary)
			{
				Dictionary<string, fsData> dict = new Dictionary<string, fsData>(StringComparer.Ordinal);
				foreach (DictionaryEntry entry in (IDictionary)instance)
				{
					fsData item;
					if ((result += TrySerialize(typeof(object), entry.Value, out item)).Failed)
					{
						return result;
					}
					dict[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = item;
				}
				data = new fsData(dict);
				return result;
			}
			if (instance is IEnumerable)
			{
				List<fsData> list = new List<fsData>();
				foreach (object element in (IEnumerable)instance)
				{
					fsData item;
					if ((result += TrySerialize(typeof(object), element, out item)).Failed)
					{
						return result;
					}
					list.Add(item);
				}
				data = new fsData(list);
				return result;
			}

			Dictionary<string, fsData> members = new Dictionary<string, fsData>(StringComparer.Ordinal);
			foreach (FieldInfo field in GetFields(type))
			{
				fsData item;
				if ((result += TrySerialize(field.FieldType, field.GetValue(instance), out item)).Failed)
				{
					return result;
				}
				members[field.Name] = item;
			}
			data = new fsData(members);
			return result;
		}

		public fsResult TryDeserialize<T>(fsData data, ref T instance)
		{
			object storage = instance;
			fsResult result = TryDeserialize(data, typeof(T), ref storage);
			if (!result.Failed)
			{
				instance = storage == null ? default(T) : (T)storage;
			}
			return result;
		}

		public fsResult TryDeserialize(fsData data, Type storageType, ref object result)
		{
			try
			{
				return Deserialize(data, storageType, ref result);
			}
			catch (Exception exception) when (exception is InvalidCastException || exception is OverflowException || exception is FormatException || exception is ArgumentException)
			{
				return fsResult.Fail("Unable to deserialize " + data + " as " + storageType.Name + ": " + exception.Message);
			}
		}

		private fsResult Deserialize(fsData data, Type storageType, ref object instance)
		{
			Type nullableOf = Nullable.GetUnderlyingType(storageType);
			if (data.IsNull)
			{
				if (storageType.IsValueType && nullableOf == null)
				{
					return fsResult.Fail("Unable to deserialize null as " + storageType.Name);
				}
				instance = null;
				return fsResult.Success;
			}
			if (nullableOf != null)
			{
				storageType = nullableOf;
			}

			fsDirectConverter converter = GetConverter(storageType);
			if (converter != null)
			{
				if (instance == null)
				{
					instance = converter.CreateInstance(data, storageType);
				}
				return converter.TryDeserialize(data, ref instance);
			}
			if (storageType == typeof(fsData))
			{
				instance = data;
				return fsResult.Success;
			}
			if (storageType == typeof(object))
			{
				instance = ToPlainObject(data);
				return fsResult.Success;
			}
			if (storageType.IsEnum)
			{
				if (data.IsString)
				{
					instance = Enum.Parse(storageType, data.AsString);
					return fsResult.Success;
				}
				if (data.IsInt64)
				{
					instance = Enum.ToObject(storageType, data.AsInt64);
					return fsResult.Success;
				}
				return fsResult.Fail("Unable to deserialize " + data + " as the enum " + storageType.Name);
			}
			if (storageType == typeof(string))
			{
				if (!data.IsString)
				{
					return fsResult.Fail("Expected a string but got " + data);
				}
				instance = data.AsString;
				return fsResult.Success;
			}
			if (storageType == typeof(char))
			{
				if (!data.IsString || data.AsString.Length != 1)
				{
					return fsResult.Fail("Expected a one-character string but got " + data);
				}
				instance = data.AsString[0];
				return fsResult.Success;
			}
			if (storageType == typeof(bool))
			{
				if (!data.IsBool)
				{
					return fsResult.Fail("Expected a bool but got " + data);
				}
				instance = data.AsBool;
				return fsResult.Success;
			}
			if (storageType == typeof(DateTime))
			{
				if (!data.IsString)
				{
					return fsResult.Fail("Expected a date string but got " + data);
				}
				instance = DateTime.Parse(data.AsString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
				return fsResult.Success;
			}
			if (IsInteger(storageType) || storageType == typeof(float) || storageType == typeof(double) || storageType == typeof(decimal))
			{
				if (data.IsInt64)
				{
					instance = Convert.ChangeType(data.AsInt64, storageType, CultureInfo.InvariantCulture);
					return fsResult.Success;
				}
				if (data.IsDouble)
				{
					instance = Convert.ChangeType(data.AsDouble, storageType, CultureInfo.InvariantCulture);
					return fsResult.Success;
				}
				return fsResult.Fail("Expected a number but got " + data);
			}

			fsResult result = fsResult.Success;
			if (typeof(IDictionary).IsAssignableFrom(storageType))
			{
				if (!data.IsDictionary)
				{
					return fsResult.Fail("Expected a dictionary but got " + data);
				}
				Type[] arguments = DictionaryArguments(storageType);
				IDictionary dict = (IDictionary)CreateDefault(storageType);
				foreach (KeyValuePair<string, fsData> pair in data.AsDictionary)
				{
					object value = null;
					if ((result += TryDeserialize(pair.Value, arguments[1], ref value)).Failed)
					{
						return result;
					}
					dict[ParseKey(pair.Key, arguments[0])] = value;
				}
				instance = dict;
				return result;
			}
			if (storageType.IsArray || typeof(IEnumerable).IsAssignableFrom(storageType))
			{
				if (!data.IsList)
				{
					return fsResult.Fail("Expected a list but got " + data);
				}
				Type elementType = ElementType(storageType);
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
				foreach (fsData item in data.AsList)
				{
					object value = null;
					if ((result += TryDeserialize(item, elementType, ref value)).Failed)
					{
						return result;
					}
					list.Add(value);
				}
				if (storageType.IsArray)
				{
					Array array = Array.CreateInstance(elementType, list.Count);
					list.CopyTo(array, 0);
					instance = array;
				}
				else if (storageType.IsAssignableFrom(list.GetType()))
				{
					instance = list;
				}
				else
				{
					IList target = (IList)CreateDefault(storageType);
					foreach (object value in list)
					{
						target.Add(value);
					}
					instance = target;
				}
				return result;
			}

			if (!data.IsDictionary)
			{
				return fsResult.Fail("Expected an object of " + storageType.Name + " but got " + data);
			}
			if (instance == null)
			{
				instance = CreateDefault(storageType);
			}
			Dictionary<string, fsData> members = data.AsDictionary;
			foreach (FieldInfo field in GetFields(instance.GetType()))
			{
				fsData item;
				if (!members.TryGetValue(field.Name, out item))
				{
					continue;
				}
				object value = null;
				if ((result += TryDeserialize(item, field.FieldType, ref value)).Failed)
				{
					return result;
				}
				field.SetValue(instance, value);
			}
			return result;
		}

		internal static object CreateDefault(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		/// <summary>
		/// Converters come only from an [fsObject] attribute, which must name an fsDirectConverter
		/// subclass here. FullSerializer also accepts fsConverter types there and lets converters
		/// be registered with AddConverter, which this stub does not offer.
		/// </summary>
		private fsDirectConverter GetConverter(Type type)
		{
			fsDirectConverter converter;
			if (converters.TryGetValue(type, out converter))
			{
				return converter;
			}
			fsObjectAttribute attribute = (fsObjectAttribute)Attribute.GetCustomAttribute(type, typeof(fsObjectAttribute), true);
			if (attribute != null && attribute.Converter != null)
			{
				converter = (fsDirectConverter)Activator.CreateInstance(attribute.Converter);
				converter.Serializer = this;
			}
			converters[type] = converter;
			return converter;
		}

		/// <summary>
		/// Only fields are collected, and auto-property backing fields are dropped as
		/// compiler-generated, so properties are never serialized. FullSerializer also serializes
		/// public auto-properties by default and honors its fsProperty and fsIgnore attributes,
		/// which this stub does not read.
		/// </summary>
		private static List<FieldInfo> GetFields(Type type)
		{
			lock (fieldsPerType)
			{
				List<FieldInfo> fields;
				if (fieldsPerType.TryGetValue(type, out fields))
				{
					return fields;
				}
				fields = new List<FieldInfo>();
				List<Type> hierarchy = new List<Type>();
				for (Type current = type; current != null && current != typeof(object); current = current.BaseType)
				{
					hierarchy.Insert(0, current);
				}
				foreach (Type current in hierarchy)
				{
					foreach (FieldInfo field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsDefined(typeof(CompilerGeneratedAttribute), false))
						{
							continue;
						}
						if (field.IsPublic || HasAttributeNamed(field, "SerializeField"))
						{
							fields.Add(field);
						}
					}
				}
				fieldsPerType[type] = fields;
				return fields;
			}
		}

		private static bool HasAttributeNamed(FieldInfo field, string name)
		{
			foreach (object attribute in field.GetCustomAttributes(true))
			{
				string typeName = attribute.GetType().Name;
				if (typeName == name || typeName == name + "Attribute")
				{
					return true;
				}
			}
			return false;
		}

		private static object ToPlainObject(fsData data)
		{
			if (data.IsDictionary)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (KeyValuePair<string, fsData> pair in data.AsDictionary)
				{
					dict[pair.Key] = ToPlainObject(pair.Value);
				}
				return dict;
			}
			if (data.IsList)
			{
				List<object> list = new List<object>();
				foreach (fsData item in data.AsList)
				{
					list.Add(ToPlainObject(item));
				}
				return list;
			}
			if (data.IsString)
			{
				return data.AsString;
			}
			if (data.IsInt64)
			{
				return data.AsInt64;
			}
			if (data.IsDouble)
			{
				return data.AsDouble;
			}
			if (data.IsBool)
			{
				return data.AsBool;
			}
			return null;
		}

		private static object ParseKey(string key, Type keyType)
		{
			if (keyType == typeof(string) || keyType == typeof(object))
			{
				return key;
			}
			if (keyType.IsEnum)
			{
				return Enum.Parse(keyType, key);
			}
			return Convert.ChangeType(key, keyType, CultureInfo.InvariantCulture);
		}

		private static Type[] DictionaryArguments(Type type)
		{
			for (Type current = type; current != null; current = current.BaseType)
			{
				if (current.IsGenericType && current.GetGenericTypeDefinition() == typeof(Dictionary<,>))
				{
					return current.GetGenericArguments();
				}
			}
			foreach (Type face in type.GetInterfaces())
			{
				if (face.IsGenericType && face.GetGenericTypeDefinition() == typeof(IDictionary<,>))
				{
					return face.GetGenericArguments();
				}
			}
			return new[] { typeof(string), typeof(object) };
		}

		private static Type ElementType(Type type)
		{
			if (type.IsArray)
			{
				return type.GetElementType();
			}
			if (type.IsGenericType && type.GetGenericArguments().Length == 1)
			{
				return type.GetGenericArguments()[0];
			}
			foreach (Type face in type.GetInterfaces())
			{
				if (face.IsGenericType && face.GetGenericTypeDefinition() == typeof(IEnumerable<>))
				{
					return face.GetGenericArguments()[0];
				}
			}
			return typeof(object);
		}

		private static bool IsInteger(Type type)
		{
			return type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte) || type == typeof(sbyte)
				|| type == typeof(uint) || type == typeof(ulong) || type == typeof(ushort);
		}
	}
}
