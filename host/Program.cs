using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Pelsara.Framework.Core;
using Pelsara.Pangaea.Client;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Mirage.Host
{
	/// <summary>
	/// The engine's part: loads the scenes of the build (the prefabs Resources/Scenes/NAME), runs frames in real time
	/// and hands the device's command lines (see DeviceInput) to the game between frames.
	/// </summary>
	public static class Program
	{
		// Boot and Game, then the board layouts' environment scenes (EnvironmentLoader loads layout + 2 additively).
		private static readonly string[] Scenes = { "Boot", "Game", "Neutral_4x5", "Preserve", "Swarm", "Besiege", "Counter", "Neutral_4x4", "Preserve_4x4", "Swarm_4x4", "Besiege_4x4", "Counter_4x4" };

		private static readonly Stopwatch clock = Stopwatch.StartNew();
		private static double nextFrameTime;

		public static int Main(string[] args)
		{
			Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "PlayerData");
			Directory.CreateDirectory(Application.persistentDataPath);

			string port = Environment.GetEnvironmentVariable("MIRAGE_PORT");
			if (!string.IsNullOrEmpty(port))
			{
				UseServerPort(int.Parse(port));
			}
			Boot();

			RunFrames(ReadLines(Console.In));

			Stop();
			return 0;
		}

		/// <summary>
		/// Does what the engine does when the game starts: runs the load methods and loads the first scene of the build,
		/// whose objects come to life on the next frame. Frames from then on keep to the clock.
		/// </summary>
		public static void Boot()
		{
			SceneManager.BuildScenes = Scenes;
			SceneManager.SceneLoader = LoadScene;
			EngineLoop.OnBeforeFrameEvent -= WaitForFrameTime;
			EngineLoop.OnBeforeFrameEvent += WaitForFrameTime;

			EngineLoop.RunInitializeOnLoadMethods(typeof(ApplicationServices).Assembly, RuntimeInitializeLoadType.BeforeSceneLoad);
			SceneManager.sceneLoaded -= RunAfterSceneLoadMethods;
			SceneManager.sceneLoaded += RunAfterSceneLoadMethods;
			SceneManager.LoadScene(0);
		}

		/// <summary>
		/// Runs frames in real time until the condition holds (true) or the seconds have passed (false).
		/// </summary>
		public static bool RunUntil(Func<bool> condition, float seconds)
		{
			Stopwatch waited = Stopwatch.StartNew();
			while (!condition())
			{
				if (waited.Elapsed.TotalSeconds >= seconds)
				{
					return false;
				}
				EngineLoop.Tick(DeviceInput.FrameSeconds);
			}
			return true;
		}

		/// <summary>
		/// Quits as a player does: every object gets OnApplicationQuit and is destroyed; frames no longer keep to the clock.
		/// </summary>
		public static void Stop()
		{
			EngineLoop.Shutdown();
			EngineLoop.OnBeforeFrameEvent -= WaitForFrameTime;
		}

		// Points every environment of the settings asset at another port of this machine (the start's stand-in server).
		public static void UseServerPort(int port)
		{
			foreach (PangaeaEnvironment environment in Resources.Load<PangaeaSettings>(PangaeaSettings.RESOURCE_PATH).Environments)
			{
				JsonUtility.FromJsonOverwrite("{\"port\":" + port + "}", environment);
			}
		}

		private static void RunAfterSceneLoadMethods(Scene scene, LoadSceneMode mode)
		{
			SceneManager.sceneLoaded -= RunAfterSceneLoadMethods;
			EngineLoop.RunInitializeOnLoadMethods(typeof(ApplicationServices).Assembly, RuntimeInitializeLoadType.AfterSceneLoad);
		}

		// A scene's objects are the children of its prefab's root: each becomes a root object of the scene, wired as in the file.
		private static void LoadScene(Scene scene)
		{
			GameObject template = Resources.Load<GameObject>("Scenes/" + scene.name);
			if (template == null && scene.buildIndex >= 2)
			{
				// An environment scene holds only the layout's art: it stays empty.
				return;
			}
			if (template == null)
			{
				Debug.LogError("No scene '" + scene.name + "' (Resources/Scenes/" + scene.name + ".prefab.json)");
				return;
			}

			GameObject holder = Object.Instantiate(template);
			Object.DestroyImmediate(template, true);
			while (holder.transform.childCount > 0)
			{
				holder.transform.GetChild(0).SetParent(null, false);
			}
			Object.DestroyImmediate(holder);
		}

		private static BlockingCollection<string> ReadLines(TextReader input)
		{
			BlockingCollection<string> lines = new BlockingCollection<string>();
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = input.ReadLine()) != null)
				{
					lines.Add(line);
				}
				lines.CompleteAdding();
			});
			reader.IsBackground = true;
			reader.Start();
			return lines;
		}

		private static void RunFrames(BlockingCollection<string> lines)
		{
			while (!EngineLoop.QuitRequested && !lines.IsCompleted)
			{
				string line;
				if (lines.TryTake(out line))
				{
					try
					{
						DeviceInput.Execute(line);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
					DeviceInput.Output.Flush();
				}
				else
				{
					EngineLoop.Tick(DeviceInput.FrameSeconds);
				}
			}
		}

		// Frames follow the clock, so that what the network brings arrives in game time as on a device.
		private static void WaitForFrameTime()
		{
			double now = clock.Elapsed.TotalSeconds;
			if (nextFrameTime > now)
			{
				Thread.Sleep(TimeSpan.FromSeconds(nextFrameTime - now));
			}
			nextFrameTime = Math.Max(now, nextFrameTime) + DeviceInput.FrameSeconds;
		}
	}
}
