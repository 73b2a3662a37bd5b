// Stand-in for the Unity engine (UnityEngine): ParticleSystem as a holder of its settings and play state (nothing is simulated); modules write through to the system like Unity's.
namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
	public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
	public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode { get; set; }
			public float constantMin { get; set; }
			public float constantMax { get; set; }
			public float curveMultiplier { get; set; }
			public float constant { get { return constantMax; } set { constantMax = value; } }

			public MinMaxCurve(float constant) : this() { constantMax = constant; curveMultiplier = 1f; }
			public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }

			/// <summary>
			/// Time is ignored and no curve is held, so the Curve and TwoCurves modes give
			/// constantMax, where Unity evaluates the curve at that time.
			/// </summary>
			public float Evaluate(float time) { return mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(constantMin, constantMax, 0.5f) : constantMax; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct MinMaxGradient
		{
			public ParticleSystemGradientMode mode { get; set; }
			public Color colorMin { get; set; }
			public Color colorMax { get; set; }
			public Color color { get { return colorMax; } set { colorMax = value; } }

			public MinMaxGradient(Color color) : this() { colorMax = color; }
			public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }

			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		public struct MainModule
		{
			readonly ParticleSystem m_System;
			internal MainModule(ParticleSystem system) { m_System = system; }

			public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
			public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
			public bool playOnAwake { get { return m_System.m_PlayOnAwake; } set { m_System.m_PlayOnAwake = value; } }
			public MinMaxCurve startDelay { get { return m_System.m_StartDelay; } set { m_System.m_StartDelay = value; } }
			public MinMaxCurve startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
			public MinMaxCurve startSpeed { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value; } }
			public MinMaxCurve startSize { get { return m_System.m_StartSize; } set { m_System.m_StartSize = value; } }
			public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
			public float simulationSpeed { get { return m_System.m_SimulationSpeed; } set { m_System.m_SimulationSpeed = value; } }
			public int maxParticles { get { return m_System.m_MaxParticles; } set { m_System.m_MaxParticles = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem m_System;
			internal EmissionModule(ParticleSystem system) { m_System = system; }

			public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return m_System.m_RateOverTime; } set { m_System.m_RateOverTime = value; } }
			public MinMaxCurve rate { get { return rateOverTime; } set { rateOverTime = value; } }
			public float rateOverTimeMultiplier { get { return m_System.m_RateOverTime.constantMax; } set { MinMaxCurve c = m_System.m_RateOverTime; c.constantMax = value; m_System.m_RateOverTime = c; } }
			public MinMaxCurve rateOverDistance { get { return m_System.m_RateOverDistance; } set { m_System.m_RateOverDistance = value; } }
		}

		public struct ShapeModule
		{
			readonly ParticleSystem m_System;
			internal ShapeModule(ParticleSystem system) { m_System = system; }

			public bool enabled { get { return m_System.m_ShapeEnabled; } set { m_System.m_ShapeEnabled = value; } }
			public float radius { get { return m_System.m_ShapeRadius; } set { m_System.m_ShapeRadius = value; } }
			public float angle { get { return m_System.m_ShapeAngle; } set { m_System.m_ShapeAngle = value; } }
		}

		internal float m_Duration = 5f;
		internal bool m_Loop = true;
		internal bool m_PlayOnAwake = true;
		internal MinMaxCurve m_StartDelay = 0f;
		internal MinMaxCurve m_StartLifetime = 5f;
		internal MinMaxCurve m_StartSpeed = 5f;
		internal MinMaxCurve m_StartSize = 1f;
		internal MinMaxGradient m_StartColor = Color.white;
		internal float m_SimulationSpeed = 1f;
		internal int m_MaxParticles = 1000;
		internal bool m_EmissionEnabled = true;
		internal MinMaxCurve m_RateOverTime = 10f;
		internal MinMaxCurve m_RateOverDistance = 0f;
		internal bool m_ShapeEnabled = true;
		internal float m_ShapeRadius = 1f;
		internal float m_ShapeAngle = 25f;
		bool m_Playing, m_Paused;

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public ShapeModule shape { get { return new ShapeModule(this); } }

		public float duration { get { return m_Duration; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public float startLifetime { get { return m_StartLifetime.constantMax; } set { m_StartLifetime = value; } }
		public float startSpeed { get { return m_StartSpeed.constantMax; } set { m_StartSpeed = value; } }
		public float startSize { get { return m_StartSize.constantMax; } set { m_StartSize = value; } }
		public Color startColor { get { return m_StartColor.colorMax; } set { m_StartColor = value; } }
		public float emissionRate { get { return m_RateOverTime.constantMax; } set { m_RateOverTime = value; } }
		public bool enableEmission { get { return m_EmissionEnabled; } set { m_EmissionEnabled = value; } }
		public float time { get; set; }
		/// <summary>
		/// Always 0 because nothing is simulated; Unity counts the live particles.
		/// </summary>
		public int particleCount { get { return 0; } }

		public bool isPlaying { get { return m_Playing && !m_Paused; } }
		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !m_Playing; } }
		public bool isEmitting { get { return isPlaying && m_EmissionEnabled; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { ForEach(withChildren, p => { p.m_Playing = true; p.m_Paused = false; }); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
		/// <summary>
		/// stopBehavior is ignored; with no particles held, clearing would have nothing to remove.
		/// </summary>
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { ForEach(withChildren, p => { p.m_Playing = false; p.m_Paused = false; p.time = 0f; }); }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { ForEach(withChildren, p => { if (p.m_Playing) p.m_Paused = true; }); }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		/// <summary>
		/// Spawns nothing; Unity emits count particles at once.
		/// </summary>
		public void Emit(int count) { }
		/// <summary>
		/// Only adds t to time; Unity's Simulate restarts the system by default before stepping it.
		/// </summary>
		public void Simulate(float t) { time += t; }
		public bool IsAlive() { return IsAlive(true); }
		/// <summary>
		/// Equals the playing flag. In Unity a stopped system stays alive until its last particles
		/// die, and withChildren also counts child systems.
		/// </summary>
		public bool IsAlive(bool withChildren) { return m_Playing; }

		void ForEach(bool withChildren, System.Action<ParticleSystem> action)
		{
			if (!withChildren || gameObject == null) { action(this); return; }
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) action(p);
		}
	}
}
