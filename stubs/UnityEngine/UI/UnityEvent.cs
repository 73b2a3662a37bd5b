// Stand-in for the Unity engine (UnityEngine.Events): listener lists that really store, remove and invoke their callbacks in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	public abstract class UnityEventBase
	{
		readonly List<Delegate> m_Calls = new List<Delegate>();

		protected void AddCall(Delegate call)
		{
			if (call != null)
				m_Calls.Add(call);
		}

		// Removes every registration of the same target and method.
		protected void RemoveCall(Delegate call)
		{
			if (call != null)
				m_Calls.RemoveAll(c => c.Equals(call));
		}

		public void RemoveAllListeners()
		{
			m_Calls.Clear();
		}

		// A snapshot, so listeners added or removed while invoking take effect from the next Invoke.
		protected T[] GetCalls<T>() where T : Delegate
		{
			var calls = new T[m_Calls.Count];
			for (int i = 0; i < calls.Length; i++)
				calls[i] = (T)m_Calls[i];
			return calls;
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }

		public void Invoke()
		{
			foreach (var call in GetCalls<UnityAction>())
				call();
		}
	}

	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

		public void Invoke(T0 arg0)
		{
			foreach (var call in GetCalls<UnityAction<T0>>())
				call(arg0);
		}
	}

	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }

		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (var call in GetCalls<UnityAction<T0, T1>>())
				call(arg0, arg1);
		}
	}
}
