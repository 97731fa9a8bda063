// Stand-in for the Unity engine (UnityEngine.Time): simulated time, advanced by EngineLoop.Tick.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }

		public static float deltaTime { get; internal set; }

		public static float unscaledTime { get; internal set; }

		public static float unscaledDeltaTime { get; internal set; }

		public static float realtimeSinceStartup { get; internal set; }

		public static float timeSinceLevelLoad
		{
			get { return time - levelLoadTime; }
		}

		internal static float levelLoadTime;

		public static float fixedTime { get; internal set; }

		public static float fixedUnscaledTime { get; internal set; }

		public static int frameCount { get; internal set; }

		public static float timeScale { get; set; } = 1f;

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float maximumDeltaTime { get; set; } = 1f / 3f;

		/// <summary>
		/// Plain deltaTime here; Unity smooths it over recent frames.
		/// </summary>
		public static float smoothDeltaTime
		{
			get { return deltaTime; }
		}

		public static bool inFixedTimeStep { get; internal set; }
	}
}
