// Stand-in for the Unity engine (UnityEngine.Shader): a named placeholder; global properties are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		private static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

		/// <summary>
		/// An unknown name creates and caches a new Shader here. Unity returns null when no shader
		/// has that name.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!shaders.TryGetValue(name, out shader))
			{
				shader = new Shader { name = name };
				shaders[name] = shader;
			}
			return shader;
		}

		public static void SetGlobalFloat(string name, float value)
		{
			globals[name] = value;
		}

		public static void SetGlobalColor(string name, Color value)
		{
			globals[name] = value;
		}

		public static void SetGlobalVector(string name, Vector4 value)
		{
			globals[name] = value;
		}

		public static void SetGlobalTexture(string name, Texture value)
		{
			globals[name] = value;
		}

		public static float GetGlobalFloat(string name)
		{
			object value;
			return globals.TryGetValue(name, out value) && value is float ? (float)value : 0f;
		}

		public static Color GetGlobalColor(string name)
		{
			object value;
			return globals.TryGetValue(name, out value) && value is Color ? (Color)value : default(Color);
		}

		public static Texture GetGlobalTexture(string name)
		{
			object value;
			return globals.TryGetValue(name, out value) ? value as Texture : null;
		}
	}
}
