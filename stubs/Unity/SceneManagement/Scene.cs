// Stand-in for the Unity engine (UnityEngine.SceneManagement.Scene): a loaded scene's name and build index; its objects are the live roots created while it was active.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene : IEquatable<Scene>
	{
		internal int handleValue;
		internal string nameValue;
		internal int buildIndexValue;

		internal Scene(int handle, string name, int buildIndex)
		{
			handleValue = handle;
			nameValue = name;
			buildIndexValue = buildIndex;
		}

		internal static readonly Scene DontDestroyOnLoadScene = new Scene(-1, "DontDestroyOnLoad", -1);

		public int handle
		{
			get { return handleValue; }
		}

		public string name
		{
			get { return nameValue; }
			set { nameValue = value; }
		}

		public int buildIndex
		{
			get { return buildIndexValue; }
		}

		public string path
		{
			// Built from the name under Assets/Scenes; Unity gives the scene asset's real path.
			get { return nameValue == null ? "" : "Assets/Scenes/" + nameValue + ".unity"; }
		}

		public bool isLoaded
		{
			get { return SceneManager.IsLoaded(handleValue); }
		}

		public bool isDirty
		{
			// Always false here; in the Unity editor it tells whether the scene has unsaved
			// changes.
			get { return false; }
		}

		public int rootCount
		{
			get { return GetRootGameObjects().Length; }
		}

		public bool IsValid()
		{
			return handleValue != 0;
		}

		public GameObject[] GetRootGameObjects()
		{
			int sceneHandle = handleValue;
			return Lifecycle.Roots().Where(g => g.sceneHandle == sceneHandle).ToArray();
		}

		public void GetRootGameObjects(List<GameObject> rootGameObjects)
		{
			rootGameObjects.Clear();
			rootGameObjects.AddRange(GetRootGameObjects());
		}

		public static bool operator ==(Scene lhs, Scene rhs)
		{
			return lhs.handleValue == rhs.handleValue;
		}

		public static bool operator !=(Scene lhs, Scene rhs)
		{
			return lhs.handleValue != rhs.handleValue;
		}

		public bool Equals(Scene other)
		{
			return handleValue == other.handleValue;
		}

		public override bool Equals(object other)
		{
			return other is Scene s && Equals(s);
		}

		public override int GetHashCode()
		{
			return handleValue;
		}
	}

	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}
}
