// Stand-in for the Unity engine's serialization as used by Object.Instantiate: copies serialized fields, remapping references inside the copied tree.
// Game scripts: public or [SerializeField] fields (not static, const, readonly or [NonSerialized]) of serializable types
// (primitives, strings, enums, engine structs, UnityEngine.Object references, [Serializable] classes/structs, arrays and List<> of these).
// Engine stand-in types (this assembly): every instance field except delegates and [NonSerialized] ones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		private const int MaxDepth = 10;
		private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation, bool makeLive = true)
		{
			if (ReferenceEquals(original, null) || original.isDestroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject originalObject = original as GameObject;
			Component originalComponent = original as Component;
			if (originalComponent != null)
			{
				originalObject = originalComponent.gameObject;
			}
			if (originalObject == null)
			{
				return CloneAsset(original);
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(originalObject, null, map);
			clone.name = originalObject.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			Transform cloneTransform = clone.transform;
			if (parent != null)
			{
				cloneTransform.SetParent(parent, worldPositionStays && !position.HasValue);
			}
			if (position.HasValue)
			{
				cloneTransform.position = position.Value;
			}
			if (rotation.HasValue)
			{
				cloneTransform.rotation = rotation.Value;
			}
			if (makeLive && (parent == null || parent.owner.isLive))
			{
				Lifecycle.MakeLive(clone);
			}
			return originalComponent != null ? map[originalComponent] : clone;
		}

		private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(original.name, false);
			if (original.transform is RectTransform)
			{
				clone.ReplaceTransform(new RectTransform());
			}
			clone.activeSelfValue = original.activeSelfValue;
			clone.layer = original.layer;
			clone.tag = original.tag;
			clone.isStatic = original.isStatic;
			clone.hideFlags = original.hideFlags;
			Transform source = original.transform;
			Transform target = clone.transform;
			CopyTransform(source, target);
			if (parent != null)
			{
				target.parentTransform = parent;
				parent.children.Add(target);
			}
			map[original] = clone;
			map[source] = target;
			foreach (Component component in original.components)
			{
				if (component is Transform || component.isDestroyed)
				{
					continue;
				}
				Component componentClone = (Component)CreateInstance(component.GetType());
				clone.AttachComponent(componentClone);
				map[component] = componentClone;
			}
			foreach (Transform child in source.children)
			{
				if (!child.isDestroyed)
				{
					CloneTree(child.owner, target, map);
				}
			}
			return clone;
		}

		private static void CopyTransform(Transform source, Transform target)
		{
			target.localPosition = source.localPosition;
			target.localRotation = source.localRotation;
			target.localScale = source.localScale;
			RectTransform sourceRect = source as RectTransform;
			RectTransform targetRect = target as RectTransform;
			if (sourceRect != null && targetRect != null)
			{
				targetRect.anchorMin = sourceRect.anchorMin;
				targetRect.anchorMax = sourceRect.anchorMax;
				targetRect.pivot = sourceRect.pivot;
				targetRect.sizeDelta = sourceRect.sizeDelta;
			}
		}

		private static Object CloneAsset(Object original)
		{
			Object clone = (Object)CreateInstance(original.GetType());
			CopyFields(original, clone, new Dictionary<Object, Object> { { original, clone } });
			clone.name = original.name + "(Clone)";
			ScriptableObject scriptableObject = clone as ScriptableObject;
			if (scriptableObject != null)
			{
				scriptableObject.Created();
			}
			return clone;
		}

		internal static object CreateInstance(Type type)
		{
			if (type.IsValueType)
			{
				return Activator.CreateInstance(type);
			}
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		internal static bool IsEngineType(Type type)
		{
			return type.Assembly == typeof(Object).Assembly;
		}

		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields))
			{
				return fields;
			}
			List<FieldInfo> result = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerialized(field, IsEngineType(t)))
					{
						result.Add(field);
					}
				}
			}
			fields = result.ToArray();
			fieldCache[type] = fields;
			return fields;
		}

		private static bool IsSerialized(FieldInfo field, bool engine)
		{
			if (field.IsStatic || field.IsLiteral || field.IsNotSerialized || IsDelegate(field.FieldType))
			{
				return false;
			}
			if (engine)
			{
				return !IsDelegateCollection(field.FieldType);
			}
			if (field.IsInitOnly)
			{
				return false;
			}
			if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
			{
				return false;
			}
			return IsSerializableType(field.FieldType);
		}

		private static bool IsDelegate(Type type)
		{
			return typeof(Delegate).IsAssignableFrom(type);
		}

		private static bool IsDelegateCollection(Type type)
		{
			Type element = ElementType(type);
			return element != null && IsDelegate(element);
		}

		internal static Type ElementType(Type type)
		{
			if (type.IsArray)
			{
				return type.GetElementType();
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return type.GetGenericArguments()[0];
			}
			return null;
		}

		private static bool IsSerializableType(Type type)
		{
			Type element = ElementType(type);
			if (element != null)
			{
				return ElementType(element) == null && IsSerializableType(element);
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			if (IsEngineType(type))
			{
				return type.IsValueType || type.IsSerializable;
			}
			if (type.IsAbstract || type.IsInterface || IsDelegate(type) || type.IsGenericTypeDefinition)
			{
				return false;
			}
			return type.IsSerializable && type.Namespace != "System" && !(type.Namespace ?? "").StartsWith("System.");
		}

		internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			CopyFields(source, target, map, 0);
		}

		private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo field in SerializedFields(source.GetType()))
			{
				field.SetValue(target, CloneValue(field.GetValue(source), field.FieldType, map, depth));
			}
		}

		private static object CloneValue(object value, Type declaredType, Dictionary<Object, Object> map, int depth)
		{
			// Null stays null here, while Unity's serializer gives a null field of a serializable
			// class, array or list type a new, empty value.
			if (value == null)
			{
				return null;
			}
			Object unityObject = value as Object;
			if (unityObject != null || value is Object)
			{
				Object mapped;
				return map.TryGetValue(unityObject, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string)
			{
				return value;
			}
			if (depth >= MaxDepth)
			{
				return null;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CloneValue(array.GetValue(i), type.GetElementType(), map, depth + 1), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)value;
				IList copy = (IList)Activator.CreateInstance(type, list.Count);
				Type element = type.GetGenericArguments()[0];
				foreach (object item in list)
				{
					copy.Add(CloneValue(item, element, map, depth + 1));
				}
				return copy;
			}
			IDictionary dictionary = value as IDictionary;
			if (dictionary != null && type.IsGenericType)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(type);
				Type valueType = type.GetGenericArguments()[1];
				foreach (DictionaryEntry entry in dictionary)
				{
					copy[entry.Key] = CloneValue(entry.Value, valueType, map, depth + 1);
				}
				return copy;
			}
			bool system = type.Namespace == "System" || (type.Namespace ?? "").StartsWith("System.");
			if (system || (type.IsValueType && IsEngineType(type)) || IsDelegate(type))
			{
				return value;
			}
			if (!type.IsSerializable && !IsEngineType(type))
			{
				return value;
			}
			// The copy keeps the value's runtime type; Unity serializes a plain field by its
			// declared type, so a derived instance comes back as the base type.
			object clone = CreateInstance(type);
			CopyFields(value, clone, map, depth + 1);
			return clone;
		}
	}
}
