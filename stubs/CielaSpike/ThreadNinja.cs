// Stand-in for CielaSpike Thread Ninja: coroutines that hop between a worker thread and the Unity thread.
// The routine starts on a worker; "yield return Ninja.JumpToUnity" continues it inside a normal coroutine
// on the frame loop, "yield return Ninja.JumpBack" sends it back to a worker.
using System;
using System.Collections;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace CielaSpike
{
	public static class Ninja
	{
		public static readonly object JumpBack = new Marker("Ninja.JumpBack");
		public static readonly object JumpToUnity = new Marker("Ninja.JumpToUnity");

		private sealed class Marker
		{
			private readonly string _name;
			public Marker(string name) { _name = name; }
			public override string ToString() { return _name; }
		}
	}

	public static class ThreadNinjaMonoBehaviourExtensions
	{
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
		{
			return behaviour.StartCoroutine(Drive(routine));
		}

		private static IEnumerator Drive(IEnumerator routine)
		{
			bool background = true;
			while (true)
			{
				if (background)
				{
					// Other yields in the background part do not wait: the worker runs on to JumpToUnity or the end.
					bool more = false;
					Exception error = null;
					System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Run(() =>
					{
						try
						{
							while ((more = routine.MoveNext()) && routine.Current != Ninja.JumpToUnity) { }
						}
						catch (Exception e)
						{
							error = e;
						}
					});
					// A frame here lasts up to 10 ms while the worker runs, as a real frame would take
					// time, so headless frames do not race ahead of it.
					while (!task.Wait(10))
						yield return null;
					if (error != null)
						ExceptionDispatchInfo.Capture(error).Throw();
					if (!more)
						yield break;
					background = false;
				}
				else
				{
					if (!routine.MoveNext())
						yield break;
					object current = routine.Current;
					if (current == Ninja.JumpBack)
						background = true;
					else if (current != Ninja.JumpToUnity)
						yield return current;
				}
			}
		}
	}
}
