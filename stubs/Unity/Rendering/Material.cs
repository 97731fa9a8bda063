// Stand-in for the Unity engine (UnityEngine.Material): keeps its properties and keywords by name.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		private readonly HashSet<string> keywords = new HashSet<string>();

		public Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : string.Empty;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			properties = new Dictionary<string, object>(source.properties);
			keywords = new HashSet<string>(source.keywords);
		}

		public Shader shader { get; set; }

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		private T Get<T>(string name)
		{
			object value;
			return properties.TryGetValue(name, out value) && value is T ? (T)value : default(T);
		}

		public void SetFloat(string name, float value)
		{
			properties[name] = value;
		}

		public float GetFloat(string name)
		{
			return Get<float>(name);
		}

		public void SetColor(string name, Color value)
		{
			properties[name] = value;
		}

		public Color GetColor(string name)
		{
			return Get<Color>(name);
		}

		public void SetVector(string name, Vector4 value)
		{
			properties[name] = value;
		}

		public void SetTexture(string name, Texture value)
		{
			properties[name] = value;
		}

		public Texture GetTexture(string name)
		{
			return Get<Texture>(name);
		}

		public void SetMatrix(string name, Matrix4x4 value)
		{
			properties[name] = value;
		}

		public void EnableKeyword(string keyword)
		{
			keywords.Add(keyword);
		}

		public void DisableKeyword(string keyword)
		{
			keywords.Remove(keyword);
		}

		/// <summary>
		/// Always true here, and no pass is activated. Unity activates the given shader pass for
		/// rendering and can return false.
		/// </summary>
		public bool SetPass(int pass)
		{
			return true;
		}
	}
}
