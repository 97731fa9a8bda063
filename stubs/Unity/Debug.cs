// Stand-in for the Unity engine (UnityEngine.Debug): logs to standard output.
using System;
using System.Globalization;

namespace UnityEngine
{
	public static class Debug
	{
		// A release player by default; the host or a test may turn the development build on.
		public static bool isDebugBuild { get; set; }

		// Where the log goes (standard output unless the host or a test sets another writer, or null for none).
		public static System.IO.TextWriter Output { get; set; } = Console.Out;

		public static event Action<string, string, LogType> OnLogEvent;

		/// <summary>
		/// The context is dropped here; Unity uses it to point at the object in the editor.
		/// </summary>
		private static void Write(LogType type, object message, Object context)
		{
			string text = message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture);
			string prefix = type == LogType.Log ? "" : "[" + type + "] ";
			if (Output != null)
			{
				Output.WriteLine(prefix + text);
				Output.Flush();
			}
			// Exception listeners get the stack of this call rather than the exception's own
			// trace, which Unity passes.
			OnLogEvent?.Invoke(text, type == LogType.Exception ? Environment.StackTrace : "", type);
		}

		public static void Log(object message)
		{
			Write(LogType.Log, message, null);
		}

		public static void Log(object message, Object context)
		{
			Write(LogType.Log, message, context);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Write(LogType.Log, string.Format(format, args), null);
		}

		public static void LogFormat(Object context, string format, params object[] args)
		{
			Write(LogType.Log, string.Format(format, args), context);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message, null);
		}

		public static void LogWarning(object message, Object context)
		{
			Write(LogType.Warning, message, context);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			Write(LogType.Warning, string.Format(format, args), null);
		}

		public static void LogWarningFormat(Object context, string format, params object[] args)
		{
			Write(LogType.Warning, string.Format(format, args), context);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message, null);
		}

		public static void LogError(object message, Object context)
		{
			Write(LogType.Error, message, context);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			Write(LogType.Error, string.Format(format, args), null);
		}

		public static void LogErrorFormat(Object context, string format, params object[] args)
		{
			Write(LogType.Error, string.Format(format, args), context);
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception, null);
		}

		public static void LogException(Exception exception, Object context)
		{
			Write(LogType.Exception, exception, context);
		}

		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Write(LogType.Assert, "Assertion failed", null);
			}
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
			{
				Write(LogType.Assert, message, null);
			}
		}

		public static void Assert(bool condition, object message, Object context)
		{
			if (!condition)
			{
				Write(LogType.Assert, message, context);
			}
		}

		public static void AssertFormat(bool condition, string format, params object[] args)
		{
			if (!condition)
			{
				Write(LogType.Assert, string.Format(format, args), null);
			}
		}

		/// <summary>
		/// These draw methods and Break do nothing here; Unity draws the lines and pauses only in
		/// the editor.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}

		public static void Break()
		{
		}
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}
}
