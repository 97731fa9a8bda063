using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Pelsara.Framework.Core;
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
		private static readonly string[] Scenes = { "Boot", "Game" };

		private static readonly Stopwatch clock = Stopwatch.StartNew();
		private static double nextFrameTime;

		public static int Main(string[] args)
		{
			Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "PlayerData");
			Directory.CreateDirectory(Application.persistentDataPath);

			SceneManager.BuildScenes = Scenes;
			SceneManager.SceneLoader = LoadScene;
			EngineLoop.OnBeforeFrameEvent += WaitForFrameTime;

			EngineLoop.RunInitializeOnLoadMethods(typeof(ApplicationServices).Assembly, RuntimeInitializeLoadType.BeforeSceneLoad);
			SceneManager.sceneLoaded += RunAfterSceneLoadMethods;
			SceneManager.LoadScene(0);

			RunFrames(ReadLines(Console.In));

			EngineLoop.Shutdown();
			return 0;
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
