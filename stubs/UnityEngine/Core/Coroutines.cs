// Stand-in for the Unity engine (UnityEngine coroutines and yield instructions): run by Engine.Frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal string m_MethodName;
		internal bool m_Done;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		object m_Wait;
		int m_WaitFrame;
		Engine.Phase m_WaitPhase;
		double m_WaitUntil;

		Coroutine() { }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.m_GameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
			c.m_Stack.Push(routine);
			Engine.s_Coroutines.Add(c);
			c.Step();
			return c;
		}

		internal void Stop() { m_Done = true; }
		internal static void StopWhere(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in Engine.s_Coroutines)
				if (c.m_Owner == (object)owner && (match == null || match(c))) c.m_Done = true;
		}

		// Runs until the next yield that has to wait; nested enumerators run at once, inside this one.
		void Step()
		{
			while (!m_Done)
			{
				IEnumerator top = m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { m_Done = true; Debug.LogException(e); return; }
				if (m_Done) return;
				if (!more)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0) { m_Done = true; return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
				m_Wait = y;
				m_WaitFrame = Engine.s_Frame;
				m_WaitPhase = Engine.s_Phase;
				if (y is WaitForSeconds ws) m_WaitUntil = Engine.s_Time + ws.m_Seconds;
				return;
			}
		}

		// Called by the engine in each coroutine phase; resumes when the awaited thing is ready.
		internal void Tick(Engine.Phase phase)
		{
			if (m_Done) return;
			if (!Object.IsAlive(m_Owner)) { m_Done = true; return; }
			bool later = Engine.s_Frame > m_WaitFrame || (Engine.s_Frame == m_WaitFrame && m_WaitPhase < phase);
			bool ready;
			if (m_Wait is WaitForEndOfFrame) ready = phase == Engine.Phase.EndOfFrame && later;
			else if (m_Wait is WaitForFixedUpdate) ready = phase == Engine.Phase.FixedCoroutines && later;
			else if (phase != Engine.Phase.Coroutines || Engine.s_Frame <= m_WaitFrame) ready = false;
			else if (m_Wait is WaitForSeconds) ready = Engine.s_Time >= m_WaitUntil;
			else if (m_Wait is AsyncOperation op) ready = op.isDone;
			else if (m_Wait is Coroutine co) ready = co.m_Done;
			else ready = true;
			if (ready) { m_Wait = null; Step(); }
		}
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_Until = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < m_Until) return true;
				m_Until = -1f;
				return false;
			}
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get { return isDone ? 1f : m_Progress; } internal set { m_Progress = value; } }
		float m_Progress;
		internal void SetDone() { isDone = true; }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
