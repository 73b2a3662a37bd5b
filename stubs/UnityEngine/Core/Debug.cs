// Stand-in for the Unity engine (UnityEngine.Debug, LogType): logs to the standard streams and raises Application.logMessageReceived.
using System;
using System.Threading;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public class Debug
	{
		public static void Log(object message) { Write(LogType.Log, Str(message), null); }
		/// <summary>
		/// The context object is ignored here; Unity attaches it to the log entry so the editor
		/// console can highlight that object.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, Str(message), null); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, Str(message), null); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.ToString()); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void LogAssertion(object message) { Write(LogType.Assert, Str(message), null); }
		public static void Assert(bool condition) { if (!condition) LogAssertion("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) LogAssertion(message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }

		static string Str(object message) { return message == null ? "Null" : message.ToString(); }

		static void Write(LogType type, string condition, string stackTrace)
		{
			bool toErr = type == LogType.Error || type == LogType.Exception || type == LogType.Assert;
			string text = "[" + type + "] " + (type == LogType.Exception ? stackTrace : condition);
			if (toErr) Console.Error.WriteLine(text); else Console.Out.WriteLine(text);
			if (!Application.HasLogListeners) return;
			string trace = stackTrace ?? new System.Diagnostics.StackTrace(2, true).ToString();
			Application.RaiseThreaded(condition, trace, type);
			if (Thread.CurrentThread.ManagedThreadId == Engine.s_MainThreadId) Application.Raise(condition, trace, type);
			else Engine.s_Context.Post(_ => Application.Raise(condition, trace, type), null);
		}
	}
}
