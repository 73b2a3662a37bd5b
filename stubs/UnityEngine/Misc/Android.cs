// Stand-in for the Unity engine (UnityEngine): the Android Java bridge. There is no Android runtime here, so every call
// throws, but android.os.SystemClock.elapsedRealtime, which answers this machine's uptime in milliseconds.
using System;

namespace UnityEngine
{
	public sealed class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		internal static Exception NoRuntime() { return new AndroidJavaException("Android runtime not available"); }

		const string SystemClock = "android.os.SystemClock";
		readonly string _className;

		public AndroidJavaObject(string className, params object[] args) { if (className != SystemClock) throw NoRuntime(); _className = className; }
		protected AndroidJavaObject() { }

		public void Call(string methodName, params object[] args) { throw NoRuntime(); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { throw NoRuntime(); }
		public void CallStatic(string methodName, params object[] args) { throw NoRuntime(); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			// The boxed long from Environment.TickCount64 unboxes only to long, so any other
			// ReturnType throws InvalidCastException.
			if (_className == SystemClock && methodName == "elapsedRealtime") return (ReturnType)(object)Environment.TickCount64;
			throw NoRuntime();
		}
		public FieldType Get<FieldType>(string fieldName) { throw NoRuntime(); }
		public void Set<FieldType>(string fieldName, FieldType val) { throw NoRuntime(); }
		public FieldType GetStatic<FieldType>(string fieldName) { throw NoRuntime(); }
		public void SetStatic<FieldType>(string fieldName, FieldType val) { throw NoRuntime(); }
		/// <summary>
		/// Frees nothing; in Unity, Dispose releases the underlying Java object reference.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public class AndroidJavaProxy
	{
		public readonly string javaInterface;
		public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
		public virtual AndroidJavaObject Invoke(string methodName, object[] args) { throw AndroidJavaObject.NoRuntime(); }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { throw AndroidJavaObject.NoRuntime(); }
		public static int DetachCurrentThread() { throw AndroidJavaObject.NoRuntime(); }
	}
}
