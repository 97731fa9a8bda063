// Stand-in for the Unity engine (UnityEngine.SceneManagement.SceneManager): no scene files exist, so the host fills a scene through the SceneLoader callback; loads complete at the start of the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		private static readonly List<Scene> loadedScenes = new List<Scene> { new Scene(1, "Main", 0) };
		private static readonly List<KeyValuePair<Scene, LoadSceneMode>> pendingLoads = new List<KeyValuePair<Scene, LoadSceneMode>>();
		private static readonly List<AsyncOperation> pendingOperations = new List<AsyncOperation>();
		private static int nextHandle = 2;
		private static int activeHandle = 1;

		internal static int creationHandle = 1;

		// Names of the scenes by build index (as in the build settings); set by the host.
		public static string[] BuildScenes { get; set; } = new string[0];

		// Fills a scene being loaded (creates its objects); set by the host. Objects created meanwhile belong to that scene.
		public static Action<Scene> SceneLoader { get; set; }

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static event UnityAction<Scene> sceneUnloaded;

		public static event UnityAction<Scene, Scene> activeSceneChanged;

		public static int sceneCount
		{
			get { return loadedScenes.Count; }
		}

		public static int sceneCountInBuildSettings
		{
			get { return BuildScenes.Length; }
		}

		internal static bool IsLoaded(int handle)
		{
			return loadedScenes.Any(s => s.handleValue == handle);
		}

		public static Scene GetActiveScene()
		{
			return loadedScenes.FirstOrDefault(s => s.handleValue == activeHandle);
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (!IsLoaded(scene.handleValue))
			{
				return false;
			}
			Scene previous = GetActiveScene();
			activeHandle = scene.handleValue;
			creationHandle = activeHandle;
			if (previous != scene)
			{
				activeSceneChanged?.Invoke(previous, scene);
			}
			return true;
		}

		public static Scene GetSceneAt(int index)
		{
			return loadedScenes[index];
		}

		public static Scene GetSceneByName(string name)
		{
			return loadedScenes.FirstOrDefault(s => s.nameValue == name);
		}

		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			return loadedScenes.FirstOrDefault(s => s.buildIndexValue == buildIndex);
		}

		private static Scene Describe(int buildIndex)
		{
			// An index outside BuildScenes still gives a scene, named Scene plus the index; Unity
			// logs an error and loads nothing for an index not in the build settings.
			string name = buildIndex >= 0 && buildIndex < BuildScenes.Length ? BuildScenes[buildIndex] : "Scene" + buildIndex;
			return new Scene(nextHandle++, name, buildIndex);
		}

		private static Scene Describe(string name)
		{
			// A name not in BuildScenes still loads, with build index -1; Unity logs an error and
			// loads nothing for a scene not added to the build settings.
			int buildIndex = Array.FindIndex(BuildScenes, n => n == name || n.EndsWith("/" + name));
			return new Scene(nextHandle++, name, buildIndex);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(sceneBuildIndex, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			Queue(Describe(sceneBuildIndex), mode);
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Queue(Describe(sceneName), mode);
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			LoadScene(sceneBuildIndex, mode);
			AsyncOperation operation = new AsyncOperation();
			pendingOperations.Add(operation);
			return operation;
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			LoadScene(sceneName, mode);
			AsyncOperation operation = new AsyncOperation();
			pendingOperations.Add(operation);
			return operation;
		}

		private static void Queue(Scene scene, LoadSceneMode mode)
		{
			pendingLoads.Add(new KeyValuePair<Scene, LoadSceneMode>(scene, mode));
		}

		internal static void RunPendingLoads()
		{
			while (pendingLoads.Count > 0)
			{
				KeyValuePair<Scene, LoadSceneMode> load = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				Load(load.Key, load.Value);
			}
			AsyncOperation[] operations = pendingOperations.ToArray();
			pendingOperations.Clear();
			foreach (AsyncOperation operation in operations)
			{
				operation.Complete();
			}
		}

		private static void Load(Scene scene, LoadSceneMode mode)
		{
			Scene previousActive = GetActiveScene();
			if (mode == LoadSceneMode.Single)
			{
				foreach (Scene loaded in loadedScenes.ToArray())
				{
					Unload(loaded);
				}
				Time.levelLoadTime = Time.time;
			}
			loadedScenes.Add(scene);
			int previousCreation = creationHandle;
			creationHandle = scene.handleValue;
			if (mode == LoadSceneMode.Single)
			{
				activeHandle = scene.handleValue;
			}
			try
			{
				SceneLoader?.Invoke(scene);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			creationHandle = mode == LoadSceneMode.Single ? scene.handleValue : previousCreation;
			sceneLoaded?.Invoke(scene, mode);
			if (mode == LoadSceneMode.Single)
			{
				activeSceneChanged?.Invoke(previousActive, scene);
			}
		}

		private static void Unload(Scene scene)
		{
			foreach (GameObject root in scene.GetRootGameObjects())
			{
				Lifecycle.DestroyNow(root);
			}
			loadedScenes.RemoveAll(s => s.handleValue == scene.handleValue);
			sceneUnloaded?.Invoke(scene);
		}

		public static bool UnloadScene(int sceneBuildIndex)
		{
			Scene scene = GetSceneByBuildIndex(sceneBuildIndex);
			return UnloadScene(scene);
		}

		public static bool UnloadScene(string sceneName)
		{
			return UnloadScene(GetSceneByName(sceneName));
		}

		public static bool UnloadScene(Scene scene)
		{
			if (!IsLoaded(scene.handleValue) || loadedScenes.Count == 1)
			{
				return false;
			}
			Unload(scene);
			if (activeHandle == scene.handleValue)
			{
				SetActiveScene(loadedScenes[0]);
			}
			return true;
		}

		/// <summary>
		/// Unloads at once and returns an operation already complete; Unity unloads over later
		/// frames.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
		{
			UnloadScene(sceneBuildIndex);
			AsyncOperation operation = new AsyncOperation();
			operation.Complete();
			return operation;
		}

		public static void MergeScenes(Scene sourceScene, Scene destinationScene)
		{
			foreach (GameObject root in sourceScene.GetRootGameObjects())
			{
				root.sceneHandle = destinationScene.handleValue;
			}
			loadedScenes.RemoveAll(s => s.handleValue == sourceScene.handleValue);
			if (activeHandle == sourceScene.handleValue)
			{
				activeHandle = destinationScene.handleValue;
				creationHandle = activeHandle;
			}
		}

		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			go.sceneHandle = scene.handleValue;
		}

		internal static void ResetState()
		{
			loadedScenes.Clear();
			loadedScenes.Add(new Scene(1, BuildScenes.Length > 0 ? BuildScenes[0] : "Main", 0));
			pendingLoads.Clear();
			pendingOperations.Clear();
			nextHandle = 2;
			activeHandle = 1;
			creationHandle = 1;
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
		}

		public static Scene CreateScene(string sceneName)
		{
			Scene scene = new Scene(nextHandle++, sceneName, -1);
			loadedScenes.Add(scene);
			return scene;
		}
	}
}
