// Stand-in for the Unity engine (UnityEngine.AI, UnityEngine.Assertions, UnityEngine.SocialPlatforms): small sub-namespaces the scripts import.
using System;

namespace UnityEngine.AI
{
	// Plain holder: no navigation mesh exists headless.
	public class NavMeshAgent : Behaviour
	{
		public Vector3 destination { get; set; }
		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120f;
		public float acceleration { get; set; } = 8f;
		public float stoppingDistance { get; set; }
		public bool isStopped { get; set; }
		public bool hasPath { get { return false; } }
		public bool isOnNavMesh { get { return false; } }
		public Vector3 velocity { get; set; }
		/// <summary>
		/// Only stores the target and returns false; Unity's agent asks the NavMesh for a path and
		/// returns true when the request is accepted. No path is ever made, so the agent never
		/// moves.
		/// </summary>
		public bool SetDestination(Vector3 target) { destination = target; return false; }
		public void ResetPath() { }
		/// <summary>
		/// Moves the transform and succeeds every time; Unity's Warp returns false when no NavMesh
		/// lies near the position.
		/// </summary>
		public bool Warp(Vector3 newPosition) { transform.position = newPosition; return true; }
	}
}

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		public AssertionException(string message, string userMessage) : base(userMessage != null ? userMessage + "\n" + message : message) { }
	}

	public static class Assert
	{
		public static bool raiseExceptions = true;

		static void Fail(string message, string userMessage)
		{
			if (raiseExceptions) throw new AssertionException(message, userMessage);
			Debug.LogError(userMessage != null ? userMessage + "\n" + message : message);
		}

		public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
		public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
		public static void IsNull(object value, string message = null) { if (!IsNullValue(value)) Fail("Value was not Null", message); }
		public static void IsNotNull(object value, string message = null) { if (IsNullValue(value)) Fail("Value was Null", message); }

		public static void AreEqual<T>(T expected, T actual, string message = null)
		{
			if (!Equals(expected, actual)) Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
		}

		public static void AreNotEqual<T>(T expected, T actual, string message = null)
		{
			if (Equals(expected, actual)) Fail("Values are equal.\nExpected: " + expected + " != " + actual, message);
		}

		public static void AreApproximatelyEqual(float expected, float actual, float tolerance = 1E-05f, string message = null)
		{
			if (Math.Abs(expected - actual) > tolerance) Fail("Values are not close enough.\nExpected: " + expected + " == " + actual, message);
		}

		static bool IsNullValue(object value) { return value is Object o ? o == null : value == null; }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}
