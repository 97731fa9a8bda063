// Stand-in for the Unity engine (UnityEngine.Input): keys, mouse and touches as set by the device (stdin commands) for the current frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		private static readonly List<Touch> touches = new List<Touch>();

		public static Vector3 mousePosition { get; set; }

		public static bool anyKey
		{
			get { return keysHeld.Count > 0 || keysDown.Count > 0; }
		}

		public static bool anyKeyDown
		{
			get { return keysDown.Count > 0; }
		}

		public static bool multiTouchEnabled { get; set; } = true;

		public static bool touchSupported { get; set; } = true;

		public static Gyroscope gyro { get; } = new Gyroscope();

		public static int touchCount
		{
			get { return touches.Count; }
		}

		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		public static bool GetKey(KeyCode key)
		{
			return keysHeld.Contains(key) || keysDown.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return keysUp.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return GetKey(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return GetKeyUp(KeyCode.Mouse0 + button);
		}

		public static float GetAxis(string axisName)
		{
			return 0f;
		}

		public static bool GetButtonDown(string buttonName)
		{
			// This always returns false here. Unity reports whether the named virtual button went
			// down this frame.
			return false;
		}

		/// <summary>
		/// The setters from here down have no counterpart in Unity's Input. They fill the sets that
		/// the getters read, and EndFrame later clears the down and up sets.
		/// </summary>
		public static void SetKeyDown(KeyCode key)
		{
			keysDown.Add(key);
			keysHeld.Add(key);
		}

		public static void SetKeyUp(KeyCode key)
		{
			keysUp.Add(key);
			keysHeld.Remove(key);
		}

		public static void SetKeyPressed(KeyCode key)
		{
			keysDown.Add(key);
			keysUp.Add(key);
		}

		public static void SetMouseButtonDown(int button)
		{
			SetKeyDown(KeyCode.Mouse0 + button);
		}

		public static void SetMouseButtonUp(int button)
		{
			SetKeyUp(KeyCode.Mouse0 + button);
		}

		public static void SetTouches(params Touch[] current)
		{
			touches.Clear();
			touches.AddRange(current);
		}

		internal static void EndFrame()
		{
			keysDown.Clear();
			keysUp.Clear();
		}
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
	}

	public struct Touch
	{
		public int fingerId { get; set; }

		public Vector2 position { get; set; }

		public Vector2 deltaPosition { get; set; }

		public float deltaTime { get; set; }

		public int tapCount { get; set; }

		public TouchPhase phase { get; set; }

		public float radius { get; set; }

		public float pressure { get; set; }
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		A = 97,
		B = 98,
		C = 99,
		D = 100,
		E = 101,
		F = 102,
		G = 103,
		H = 104,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		O = 111,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		U = 117,
		V = 118,
		W = 119,
		X = 120,
		Y = 121,
		Z = 122,
		Delete = 127,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}
}
