// Stand-in for the Unity engine's player loop: the host and tests drive frames with Tick/Run (simulated time, deterministic).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, which limits the fixed steps of one frame through Time.maximumDeltaTime, Tick
	/// runs as many FixedUpdate steps as the accumulated scaled time holds, so one long Tick can
	/// run many of them in a row.
	/// </summary>
	public static class EngineLoop
	{
		private static float fixedAccumulator;

		public static bool QuitRequested { get; internal set; }

		public static event Action OnBeforeFrameEvent;

		public static event Action OnAfterFrameEvent;

		public static void Tick(float deltaSeconds)
		{
			float scaled = deltaSeconds * Time.timeScale;
			Time.frameCount++;
			Time.unscaledDeltaTime = deltaSeconds;
			Time.unscaledTime += deltaSeconds;
			Time.realtimeSinceStartup += deltaSeconds;
			Time.deltaTime = scaled;
			Time.time += scaled;
			OnBeforeFrameEvent?.Invoke();
			SceneManager.RunPendingLoads();
			Canvas.PlaceRootCanvases();
			Lifecycle.RunStarts();
			fixedAccumulator += scaled;
			float fixedStep = Time.fixedDeltaTime;
			while (fixedStep > 0f && fixedAccumulator >= fixedStep)
			{
				fixedAccumulator -= fixedStep;
				Time.fixedTime += fixedStep;
				Time.inFixedTimeStep = true;
				float frameDelta = Time.deltaTime;
				Time.deltaTime = fixedStep;
				Lifecycle.RunMessage("FixedUpdate");
				Time.deltaTime = frameDelta;
				Time.inFixedTimeStep = false;
				Lifecycle.RunCoroutines(CoroutinePhase.FixedUpdate);
			}
			Lifecycle.RunMessage("Update");
			Lifecycle.RunInvokes();
			Lifecycle.RunCoroutines(CoroutinePhase.Update);
			Lifecycle.RunStarts();
			Lifecycle.RunMessage("LateUpdate");
			Camera.RenderFrame();
			Lifecycle.RunCoroutines(CoroutinePhase.EndOfFrame);
			Lifecycle.RunPendingDestroys();
			OnAfterFrameEvent?.Invoke();
			Input.EndFrame();
		}

		public static void Run(float seconds, float frameSeconds = DeviceInput.FrameSeconds)
		{
			float elapsed = 0f;
			while (elapsed < seconds - frameSeconds * 0.001f && !QuitRequested)
			{
				float step = Math.Min(frameSeconds, seconds - elapsed);
				Tick(step);
				elapsed += step;
			}
		}

		public static void SendApplicationPause(bool paused)
		{
			Broadcast("OnApplicationPause", paused);
		}

		public static void SendApplicationFocus(bool focused)
		{
			Broadcast("OnApplicationFocus", focused);
		}

		// OnApplicationQuit to every live MonoBehaviour, then every object is destroyed (OnDisable, OnDestroy), as when a player quits.
		public static void Shutdown()
		{
			Broadcast("OnApplicationQuit", null);
			List<GameObject> roots = Lifecycle.Roots();
			for (int i = roots.Count - 1; i >= 0; i--)
			{
				Lifecycle.DestroyNow(roots[i]);
			}
		}

		private static void Broadcast(string message, object argument)
		{
			foreach (MonoBehaviour behaviour in Lifecycle.Behaviours())
			{
				if (!behaviour.isDestroyed && behaviour.awoken)
				{
					Lifecycle.InvokeMessage(behaviour, message, argument);
				}
			}
		}

		public static void RunInitializeOnLoadMethods(Assembly assembly)
		{
			// Both load types run back to back with no scene load between them, whereas Unity runs
			// BeforeSceneLoad methods before the first scene loads and AfterSceneLoad methods
			// after it.
			RunInitializeOnLoadMethods(assembly, RuntimeInitializeLoadType.BeforeSceneLoad);
			RunInitializeOnLoadMethods(assembly, RuntimeInitializeLoadType.AfterSceneLoad);
		}

		public static void RunInitializeOnLoadMethods(Assembly assembly, RuntimeInitializeLoadType loadType)
		{
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types.Where(t => t != null).ToArray();
			}
			foreach (Type type in types)
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					RuntimeInitializeOnLoadMethodAttribute attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
					if (attribute == null || attribute.loadType != loadType || method.GetParameters().Length != 0 || method.ContainsGenericParameters)
					{
						continue;
					}
					try
					{
						method.Invoke(null, null);
					}
					catch (TargetInvocationException e)
					{
						Debug.LogException(e.InnerException ?? e);
					}
				}
			}
		}

		public static void Reset()
		{
			OnBeforeFrameEvent = null;
			OnAfterFrameEvent = null;
			Lifecycle.Reset();
			SceneManager.ResetState();
			QuitRequested = false;
			fixedAccumulator = 0f;
			Time.time = 0f;
			Time.deltaTime = 0f;
			Time.unscaledTime = 0f;
			Time.unscaledDeltaTime = 0f;
			Time.realtimeSinceStartup = 0f;
			Time.fixedTime = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
		}
	}
}
