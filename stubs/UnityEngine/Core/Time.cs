// Stand-in for the Unity engine (UnityEngine.Time): clocks that follow Engine.Frame. Non-static on purpose (game code uses Time as a type argument).
namespace UnityEngine
{
	public sealed class Time
	{
		Time() { }

		public static float time { get { return (float)Engine.s_Time; } }
		public static float deltaTime { get { return Engine.s_DeltaTime; } }
		public static float unscaledTime { get { return (float)Engine.s_Realtime; } }
		public static float unscaledDeltaTime { get { return Engine.s_UnscaledDeltaTime; } }
		public static float smoothDeltaTime { get { return Engine.s_SmoothDeltaTime; } }
		public static float fixedDeltaTime { get { return Engine.FixedStep * Engine.s_TimeScale; } }
		public static float realtimeSinceStartup { get { return (float)Engine.s_Realtime; } }
		public static float timeSinceLevelLoad { get { return (float)(Engine.s_Time - Engine.s_LevelLoadTime); } }
		public static int frameCount { get { return Engine.s_Frame; } }
		public static float timeScale
		{
			get { return Engine.s_TimeScale; }
			set { Engine.s_TimeScale = value < 0f ? 0f : value; }
		}
	}
}
