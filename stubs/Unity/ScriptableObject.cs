// Stand-in for the Unity engine (UnityEngine.ScriptableObject).
using System;

namespace UnityEngine
{
	public partial class ScriptableObject : Object
	{
		public ScriptableObject()
		{
			name = "";
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Cloner.CreateInstance(type);
			instance.Created();
			return instance;
		}

		public static ScriptableObject CreateInstance(string className)
		{
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (Type type in SafeTypes(assembly))
				{
					if ((type.Name == className || type.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
					{
						return CreateInstance(type);
					}
				}
			}
			Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
			return null;
		}

		private static Type[] SafeTypes(System.Reflection.Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (System.Reflection.ReflectionTypeLoadException e)
			{
				return Array.FindAll(e.Types, t => t != null);
			}
		}

		internal void Created()
		{
			Lifecycle.Register(this);
			Lifecycle.Call(this, "Awake");
			Lifecycle.Call(this, "OnEnable");
		}

		/// <summary>
		/// Does nothing here; in the Unity editor it marks the object as changed so it is saved.
		/// </summary>
		public void SetDirty()
		{
		}
	}
}
