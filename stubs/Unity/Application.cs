// Stand-in for the Unity engine (UnityEngine.Application): the player's settings, those of the game's Android build; the host sets persistentDataPath.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		private static string persistentDataPathValue;

		public static string persistentDataPath
		{
			get
			{
				if (persistentDataPathValue == null)
				{
					persistentDataPathValue = Path.Combine(Path.GetTempPath(), "Mirage");
				}
				Directory.CreateDirectory(persistentDataPathValue);
				return persistentDataPathValue;
			}
			set { persistentDataPathValue = value; }
		}

		public static string temporaryCachePath
		{
			get { return Path.Combine(persistentDataPath, "cache"); }
		}

		public static string dataPath { get; set; } = AppContext.BaseDirectory;

		public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isMobilePlatform
		{
			get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; }
		}

		public static string version { get; set; } = "1.0";

		public static string bundleIdentifier { get; set; } = "com.pelsara.mirage";

		public static string identifier
		{
			get { return bundleIdentifier; }
		}

		public static string productName { get; set; } = "Mirage";

		public static string companyName { get; set; } = "Pelsara";

		public static string unityVersion
		{
			get { return "stand-in"; }
		}

		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static int targetFrameRate { get; set; } = -1;

		public static bool runInBackground { get; set; }

		/// <summary>
		/// Always true here; Unity reports false while the player lacks focus.
		/// </summary>
		public static bool isFocused
		{
			get { return true; }
		}

		public static string lastOpenedUrl { get; private set; }

		public static event Action<string, string, LogType> logMessageReceived
		{
			add { Debug.OnLogEvent += value; }
			remove { Debug.OnLogEvent -= value; }
		}

		/// <summary>
		/// Only records and logs the address; Unity hands it to the device, which opens it.
		/// </summary>
		public static void OpenURL(string url)
		{
			lastOpenedUrl = url;
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void Quit()
		{
			EngineLoop.QuitRequested = true;
		}

		/// <summary>
		/// Drops the exit code, unlike Unity, which returns it from the player process on desktop
		/// platforms.
		/// </summary>
		public static void Quit(int exitCode)
		{
			EngineLoop.QuitRequested = true;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum SystemLanguage
	{
		Afrikaans = 0,
		Arabic = 1,
		Basque = 2,
		Belarusian = 3,
		Bulgarian = 4,
		Catalan = 5,
		Chinese = 6,
		Czech = 7,
		Danish = 8,
		Dutch = 9,
		English = 10,
		Estonian = 11,
		Faroese = 12,
		Finnish = 13,
		French = 14,
		German = 15,
		Greek = 16,
		Hebrew = 17,
		Icelandic = 19,
		Indonesian = 20,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Latvian = 24,
		Lithuanian = 25,
		Norwegian = 26,
		Polish = 27,
		Portuguese = 28,
		Romanian = 29,
		Russian = 30,
		SerboCroatian = 31,
		Slovak = 32,
		Slovenian = 33,
		Spanish = 34,
		Swedish = 35,
		Thai = 36,
		Turkish = 37,
		Ukrainian = 38,
		Vietnamese = 39,
		ChineseSimplified = 40,
		ChineseTraditional = 41,
		Unknown = 42,
		Hungarian = 18
	}
}
