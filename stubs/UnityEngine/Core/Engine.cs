// Stand-in for the Unity engine's player loop: the public entry the host and tests drive (Setup, Frame, Quit, Reset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		internal enum Phase { FixedUpdate, FixedCoroutines, Update, Coroutines, LateUpdate, EndOfFrame, Idle }

		public static float FixedStep = 1f / 30f;
		public static bool QuitRequested;
		public static Action<string> SceneLoader;
		// Asked by Resources.Load for a prefab path nobody registered; what it answers is registered under that path.
		public static Func<string, GameObject> PrefabProvider;
		public static string AppVersion = "1.0";
		public static string AppIdentifier = "com.example.game";
		public static string ProductName = "Game";

		internal static string s_PersistentDataPath = "", s_DataPath = "", s_ResourcesPath = "";
		internal static int s_Frame;
		internal static Phase s_Phase = Phase.Idle;
		internal static double s_Time, s_Realtime, s_LevelLoadTime;
		internal static float s_DeltaTime, s_UnscaledDeltaTime, s_SmoothDeltaTime, s_TimeScale = 1f;
		internal static int s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
		internal static readonly MainThreadContext s_Context = new MainThreadContext();

		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
		static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
		internal static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		static string s_PendingScene;
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

		class InvokeEntry { public MonoBehaviour owner; public MethodInfo method; public double due; public float repeat; public bool cancelled; }

		// ---- public entry

		public static void Setup(string persistentDataPath, string resourcesPath)
		{
			s_PersistentDataPath = Path.GetFullPath(persistentDataPath);
			Directory.CreateDirectory(s_PersistentDataPath);
			s_ResourcesPath = Path.GetFullPath(resourcesPath);
			s_DataPath = Path.GetDirectoryName(s_ResourcesPath.TrimEnd(Path.DirectorySeparatorChar)) ?? s_ResourcesPath;
			s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
			SynchronizationContext.SetSynchronizationContext(s_Context);
			PlayerPrefs.Unload();
		}

		public static void Frame()
		{
			if (SynchronizationContext.Current != s_Context && Thread.CurrentThread.ManagedThreadId == s_MainThreadId)
				SynchronizationContext.SetSynchronizationContext(s_Context);
			s_Frame++;
			// Each frame lasts exactly FixedStep and runs at most one fixed step, so time here
			// does not follow the wall clock; Unity measures real elapsed time and runs
			// FixedUpdate zero or more times per frame to keep pace with the fixed timestep.
			s_UnscaledDeltaTime = FixedStep;
			s_Realtime += FixedStep;
			s_DeltaTime = FixedStep * s_TimeScale;
			s_Time += s_DeltaTime;
			s_SmoothDeltaTime = s_Frame == 1 ? s_DeltaTime : s_SmoothDeltaTime + (s_DeltaTime - s_SmoothDeltaTime) * 0.2f;

			s_Context.RunPosted();
			RunPendingStarts();
			if (s_TimeScale > 0f)
			{
				s_Phase = Phase.FixedUpdate;
				CallAll("FixedUpdate");
				Physics.StepBodies();
				Physics.StepTriggers();
				TickCoroutines(Phase.FixedCoroutines);
				RunPendingStarts();
			}
			s_Phase = Phase.Update;
			CallAll("Update");
			s_Phase = Phase.Coroutines;
			RunInvokes();
			TickCoroutines(Phase.Coroutines);
			RunPendingStarts();
			s_Phase = Phase.LateUpdate;
			CallAll("LateUpdate");
			TickCoroutines(Phase.EndOfFrame);
			RunDestroys();
			s_Phase = Phase.Idle;
			s_Coroutines.RemoveAll(c => c.m_Done);
			s_Invokes.RemoveAll(i => i.cancelled);
			s_GameObjects.RemoveAll(g => g.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			if (s_PendingScene != null) LoadPendingScene();
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static void Advance(float seconds)
		{
			if (s_TimeScale <= 0f)
			{
				Debug.LogWarning("Engine.Advance: Time.timeScale is 0, running frames by unscaled time");
				RunFrames((int)Math.Ceiling(seconds / FixedStep));
				return;
			}
			double end = s_Time + seconds - 1e-6;
			while (s_Time < end && s_TimeScale > 0f) Frame();
		}

		public static void Quit()
		{
			List<MonoBehaviour> live = s_Behaviours.FindAll(b => !b.m_Destroyed && b.m_Awoken && !b.m_GameObject.m_Transform.root.m_GameObject.m_IsAsset);
			foreach (MonoBehaviour b in live) if (!b.m_Destroyed) Send(b, "OnApplicationPause", true);
			foreach (MonoBehaviour b in live) if (!b.m_Destroyed) Send(b, "OnApplicationQuit");
			PlayerPrefs.Save();
			QuitRequested = true;
		}

		public static void Reset()
		{
			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
			foreach (ScriptableObject so in s_ScriptableObjects.ToArray()) DestroyNow(so);
			s_GameObjects.Clear(); s_Behaviours.Clear(); s_PendingStart.Clear(); s_ScriptableObjects.Clear();
			s_Coroutines.Clear(); s_Invokes.Clear(); s_Destroys.Clear(); s_Prefabs.Clear();
			Resources.ClearCache();
			Physics.ResetTriggers();
			// Keys and buttons are kept by frame number, and the frames count from 0 again.
			Input.ResetInputAxes();
			s_PendingScene = null;
			s_Context.Clear();
			s_Frame = 0; s_Phase = Phase.Idle;
			s_Time = s_Realtime = s_LevelLoadTime = 0;
			s_DeltaTime = s_UnscaledDeltaTime = s_SmoothDeltaTime = 0f;
			s_TimeScale = 1f;
			QuitRequested = false;
		}

		// The prefab becomes an asset: out of the running world, found by Resources.Load, copied by Instantiate.
		public static void RegisterPrefab(string resourcesPath, GameObject prefab)
		{
			if (prefab == null) return;
			if (prefab.m_Transform.m_Parent != null) prefab.m_Transform.SetParent(null, false);
			bool was = prefab.IsLive;
			prefab.m_IsAsset = true;
			if (was) ActivationChanged(prefab);
			s_Prefabs[resourcesPath.Replace('\\', '/').Trim('/')] = prefab;
		}

		// ---- registry and lookups

		internal static void RegisterGameObject(GameObject go) { s_GameObjects.Add(go); }
		internal static void RegisterComponent(Component c) { if (c is MonoBehaviour b) s_Behaviours.Add(b); }
		internal static void RegisterScriptableObject(ScriptableObject so)
		{
			s_ScriptableObjects.Add(so);
			SendObject(so, "Awake");
			SendObject(so, "OnEnable");
		}
		internal static IEnumerable<GameObject> AllGameObjects()
		{
			for (int i = 0; i < s_GameObjects.Count; i++) if (!s_GameObjects[i].m_Destroyed) yield return s_GameObjects[i];
		}
		internal static IEnumerable<Object> FindLive(Type type)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				foreach (ScriptableObject so in s_ScriptableObjects.ToArray()) if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
				yield break;
			}
			foreach (GameObject go in s_GameObjects.ToArray())
			{
				// The type is looked for before the object's place in the tree, which is the slower test.
				if (!type.IsInstanceOfType(go) && !go.m_Components.Exists(type.IsInstanceOfType) || !go.IsLive) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.m_Components.ToArray()) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// Finds an instance method by name in the class and its bases, down to the engine's own base classes.
		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			(Type, string, int) key = (type, name, paramCount);
			MethodInfo found;
			lock (s_Methods)
			{
				if (s_Methods.TryGetValue(key, out found)) return found;
				for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == paramCount) { found = m; break; }
				s_Methods[key] = found;
			}
			return found;
		}

		static object Call(Object target, MethodInfo m, object arg, bool hasArg)
		{
			try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, hasArg ? new[] { arg } : null, null); }
			catch (Exception e) { Debug.LogException(e); return null; }
		}
		// Sends a Unity message (Awake, Update, ...); a message returning IEnumerator runs as a coroutine.
		internal static void Send(MonoBehaviour b, string message, object arg = null, bool hasArg = false)
		{
			MethodInfo m = FindMethod(b.GetType(), message, hasArg ? 1 : 0);
			if (m == null) return;
			// Any message sent this way, Awake and OnEnable included, is started as a coroutine if
			// it returns an IEnumerator; Unity allows this for Start and some event messages, but
			// not for Awake or OnEnable.
			if (Call(b, m, arg, hasArg) is IEnumerator e && !b.m_Destroyed) Coroutine.Start(b, e, null);
		}
		static void Send(MonoBehaviour b, string message, bool arg) { Send(b, message, arg, true); }
		static void SendObject(ScriptableObject so, string message)
		{
			MethodInfo m = FindMethod(so.GetType(), message, 0);
			if (m != null) Call(so, m, null, false);
		}

		// ---- life cycle

		internal static void Activate(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.m_Destroyed) return;
			if (!b.m_Awoken)
			{
				b.m_Awoken = true;
				Send(b, "Awake");
				if (b.m_Destroyed) return;
				s_PendingStart.Add(b);
				if (!b.m_GameObject.IsLive) return;
			}
			if (b.m_Enabled && !b.m_OnEnableCalled)
			{
				b.m_OnEnableCalled = true;
				Send(b, "OnEnable");
			}
		}
		static void Deactivate(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			if (b.m_OnEnableCalled)
			{
				b.m_OnEnableCalled = false;
				Send(b, "OnDisable");
			}
			Coroutine.StopWhere(b, null);
		}
		internal static void EnabledChanged(Behaviour c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || !b.m_Awoken) return;
			if (b.m_Enabled && !b.m_OnEnableCalled) { b.m_OnEnableCalled = true; Send(b, "OnEnable"); }
			else if (!b.m_Enabled && b.m_OnEnableCalled) { b.m_OnEnableCalled = false; Send(b, "OnDisable"); }
		}
		// The object's place in the running world changed (SetActive, SetParent, prefab registration).
		// The objects it reaches are listed before any callback, so one that a callback moves or switches off still gets its
		// message once; one that a callback puts back in the state it had gets none.
		internal static void ActivationChanged(GameObject go)
		{
			bool live = go.IsLive;
			List<GameObject> reached = new List<GameObject>();
			Walk(go.m_Transform, reached, true);
			foreach (GameObject g in reached)
				foreach (Component c in g.m_Components.ToArray())
				{
					if (g.m_Destroyed || g.IsLive != live) break;
					if (live) Activate(c); else Deactivate(c);
				}
		}
		static void Walk(Transform t, List<GameObject> reached, bool top)
		{
			if (!top && !t.m_GameObject.m_ActiveSelf) return;
			reached.Add(t.m_GameObject);
			foreach (Transform child in t.m_Children) Walk(child, reached, false);
		}

		static void RunPendingStarts()
		{
			if (s_PendingStart.Count == 0) return;
			List<MonoBehaviour> list = s_PendingStart;
			s_PendingStart = new List<MonoBehaviour>();
			foreach (MonoBehaviour b in list)
			{
				if (b.m_Destroyed || b.m_Started) continue;
				if (b.m_Enabled && b.m_GameObject.IsLive) { b.m_Started = true; Send(b, "Start"); }
				else s_PendingStart.Add(b);
			}
		}

		static void CallAll(string message)
		{
			int n = s_Behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour b = s_Behaviours[i];
				if (!b.m_Started || !b.m_Enabled || b.m_Destroyed || !b.m_GameObject.IsLive) continue;
				MethodInfo m = FindMethod(b.GetType(), message, 0);
				if (m != null) Call(b, m, null, false);
			}
		}

		static void TickCoroutines(Phase phase)
		{
			s_Phase = phase;
			int n = s_Coroutines.Count;
			for (int i = 0; i < n; i++) s_Coroutines[i].Tick(phase);
		}

		// ---- Invoke

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
		{
			MethodInfo m = FindMethod(owner.GetType(), name, 0);
			if (m == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called."); return; }
			s_Invokes.Add(new InvokeEntry { owner = owner, method = m, due = s_Time + time, repeat = repeat });
		}
		internal static void CancelInvokes(MonoBehaviour owner, string name)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (e.owner == (object)owner && (name == null || e.method.Name == name)) e.cancelled = true;
		}
		internal static bool IsInvoking(MonoBehaviour owner, string name)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (!e.cancelled && e.owner == (object)owner && (name == null || e.method.Name == name)) return true;
			return false;
		}
		static void RunInvokes()
		{
			int n = s_Invokes.Count;
			for (int i = 0; i < n; i++)
			{
				InvokeEntry e = s_Invokes[i];
				if (e.cancelled || e.due > s_Time) continue;
				if (e.owner.m_Destroyed) { e.cancelled = true; continue; }
				if (e.repeat < 0f) e.cancelled = true;
				else e.due += Math.Max(e.repeat, 1e-5);
				Call(e.owner, e.method, null, false);
			}
		}

		// ---- Destroy

		internal static void QueueDestroy(Object obj, float t)
		{
			s_Destroys.Add(new KeyValuePair<Object, double>(obj, t > 0f ? s_Time + t : double.MinValue));
		}
		static void RunDestroys()
		{
			if (s_Destroys.Count == 0) return;
			List<KeyValuePair<Object, double>> due = new List<KeyValuePair<Object, double>>();
			s_Destroys.RemoveAll(p => { if (p.Value > s_Time) return false; due.Add(p); return true; });
			foreach (KeyValuePair<Object, double> p in due) DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj) || obj.m_Destroying) return;
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			obj.m_Destroying = true;
			if (obj is GameObject go)
			{
				DestroyCallbacks(go.m_Transform, go.IsLive);
				if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				go.m_Transform.m_Parent = null;
				MarkDestroyed(go.m_Transform);
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour b)
				{
					if (b.m_GameObject.IsLive) Deactivate(b);
					if (b.m_Awoken) Send(b, "OnDestroy");
					CancelInvokes(b, null);
					Coroutine.StopWhere(b, null);
				}
				c.m_GameObject.m_Components.Remove(c);
				c.m_Destroyed = true;
			}
			else
			{
				if (obj is ScriptableObject so)
				{
					SendObject(so, "OnDisable");
					SendObject(so, "OnDestroy");
					s_ScriptableObjects.Remove(so);
				}
				obj.m_Destroyed = true;
			}
		}
		static void DestroyCallbacks(Transform t, bool live)
		{
			GameObject g = t.m_GameObject;
			g.m_Destroying = true;
			bool here = live && g.activeInHierarchy;
			foreach (Component c in g.m_Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.m_Destroyed) continue;
				if (here) Deactivate(b);
				if (b.m_Awoken) Send(b, "OnDestroy");
			}
			foreach (Transform child in t.m_Children.ToArray()) DestroyCallbacks(child, live);
		}
		static void MarkDestroyed(Transform t)
		{
			GameObject g = t.m_GameObject;
			foreach (Component c in g.m_Components)
			{
				c.m_Destroyed = true;
				if (c is MonoBehaviour b) { CancelInvokes(b, null); Coroutine.StopWhere(b, null); }
			}
			g.m_Destroyed = true;
			foreach (Transform child in t.m_Children) MarkDestroyed(child);
		}

		// ---- scenes

		internal static void RequestScene(string name) { s_PendingScene = name; }
		// Unloads the current scene (all but DontDestroyOnLoad objects and prefabs), then lets the host build the next one.
		static void LoadPendingScene()
		{
			string scene = s_PendingScene;
			s_PendingScene = null;
			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroy && !go.m_IsAsset) DestroyNow(go);
			s_GameObjects.RemoveAll(g => g.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_LevelLoadTime = s_Time;
			if (SceneLoader == null) { Debug.LogWarning("LoadScene(" + scene + "): no Engine.SceneLoader set"); return; }
			try { SceneLoader(scene); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	// The main thread's SynchronizationContext: Post runs in the next Engine.Frame, Send runs on the main thread.
	internal sealed class MainThreadContext : SynchronizationContext
	{
		readonly Queue<KeyValuePair<SendOrPostCallback, object>> m_Queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();

		public override void Post(SendOrPostCallback d, object state)
		{
			lock (m_Queue) m_Queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
		}
		public override void Send(SendOrPostCallback d, object state)
		{
			if (Thread.CurrentThread.ManagedThreadId == Engine.s_MainThreadId) { d(state); return; }
			using (ManualResetEventSlim done = new ManualResetEventSlim())
			{
				Exception error = null;
				Post(s => { try { d(s); } catch (Exception e) { error = e; } finally { done.Set(); } }, state);
				done.Wait();
				if (error != null) throw error;
			}
		}
		public override SynchronizationContext CreateCopy() { return this; }

		internal void RunPosted()
		{
			int n;
			lock (m_Queue) n = m_Queue.Count;
			for (int i = 0; i < n; i++)
			{
				KeyValuePair<SendOrPostCallback, object> item;
				lock (m_Queue) item = m_Queue.Dequeue();
				try { item.Key(item.Value); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
		internal void Clear() { lock (m_Queue) m_Queue.Clear(); }
	}
}
