// Stand-in for the Unity engine (UnityEngine.AndroidJavaObject, AndroidJavaClass): there is no Java VM; calls are logged and answer default values,
// but an activity started with an intent to view an address parsed by android.net.Uri opens it (Application.OpenURL), as the device does.
using System;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		private readonly string className;

		private string address;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			foreach (AndroidJavaObject data in args.OfType<AndroidJavaObject>())
			{
				address = data.address;
			}
		}

		private static T Answer<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject("java.lang.Object");
			}
			return default(T);
		}

		public void Call(string methodName, params object[] args)
		{
			Debug.Log("AndroidJavaObject " + className + "." + methodName + " (no Java VM)");
			if (methodName == "startActivity")
			{
				Application.OpenURL(((AndroidJavaObject)args[0]).address);
			}
		}

		public T Call<T>(string methodName, params object[] args)
		{
			Call(methodName, args);
			return Answer<T>();
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Call(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			Call(methodName, args);
			if (methodName == "parse")
			{
				return (T)(object)new AndroidJavaObject(className) { address = (string)args[0] };
			}
			return Answer<T>();
		}

		public T Get<T>(string fieldName)
		{
			return Answer<T>();
		}

		public T GetStatic<T>(string fieldName)
		{
			return Answer<T>();
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
