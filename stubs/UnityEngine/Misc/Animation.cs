// Stand-in for the Unity engine (UnityEngine): Animator (parameters and current state kept; no controller asset, nothing is animated), Animation, AnimationClip.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
	public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

	public class AnimatorControllerParameter
	{
		public string name { get; set; }
		public int nameHash { get { return Animator.StringToHash(name ?? ""); } }
		public AnimatorControllerParameterType type { get; set; }
		public float defaultFloat { get; set; }
		public int defaultInt { get; set; }
		public bool defaultBool { get; set; }
	}

	public struct AnimatorStateInfo
	{
		internal int m_Hash;
		internal float m_NormalizedTime;
		internal float m_Length;

		public int fullPathHash { get { return m_Hash; } }
		/// <summary>
		/// Equals shortNameHash here; in Unity, fullPathHash hashes the layer-qualified path.
		/// </summary>
		public int shortNameHash { get { return m_Hash; } }
		public int nameHash { get { return m_Hash; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		/// <summary>
		/// Fixed here; Unity reports the state's own speed, loop flag and tags. Length stays 0
		/// because Animator never sets it.
		/// </summary>
		public float speed { get { return 1f; } }
		public bool loop { get { return false; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == m_Hash; }
		public bool IsTag(string tag) { return false; }
	}

	public class Animator : Behaviour
	{
		sealed class Param
		{
			public string name;
			public AnimatorControllerParameterType type;
			public float f;
			public int i;
			public bool b;
		}

		readonly Dictionary<int, Param> m_Params = new Dictionary<int, Param>();
		readonly List<int> m_Order = new List<int>();
		readonly List<int> m_States = new List<int> { 0 };
		readonly List<float> m_StateTimes = new List<float> { 0f };
		readonly List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();

		public float speed { get; set; } = 1f;
		public AnimatorCullingMode cullingMode { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public bool applyRootMotion { get; set; }
		public bool keepAnimatorControllerStateOnDisable { get; set; }
		public bool isInitialized { get { return true; } }
		public bool hasBoundPlayables { get { return false; } }
		public int layerCount { get { return m_States.Count; } }
		public int parameterCount { get { return m_Order.Count; } }

		public AnimatorControllerParameter[] parameters
		{
			get
			{
				AnimatorControllerParameter[] a = new AnimatorControllerParameter[m_Order.Count];
				for (int i = 0; i < a.Length; i++) a[i] = GetParameter(i);
				return a;
			}
		}

		// Unity hashes names with CRC-32.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return unchecked((int)~crc);
		}

		/// <summary>
		/// An unknown id creates the parameter with the first type given; Unity instead warns that
		/// it does not exist and changes nothing.
		/// </summary>
		Param Get(int id, string name, AnimatorControllerParameterType type)
		{
			Param p;
			if (!m_Params.TryGetValue(id, out p))
			{
				p = new Param { name = name, type = type };
				m_Params[id] = p;
				m_Order.Add(id);
			}
			else if (p.name == null && name != null) p.name = name;
			return p;
		}

		Param Find(int id)
		{
			Param p;
			return m_Params.TryGetValue(id, out p) ? p : null;
		}

		public AnimatorControllerParameter GetParameter(int index)
		{
			Param p = m_Params[m_Order[index]];
			return new AnimatorControllerParameter { name = p.name, type = p.type };
		}

		public void SetBool(string name, bool value) { Get(StringToHash(name), name, AnimatorControllerParameterType.Bool).b = value; }
		public void SetBool(int id, bool value) { Get(id, null, AnimatorControllerParameterType.Bool).b = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { Param p = Find(id); return p != null && p.b; }

		public void SetInteger(string name, int value) { Get(StringToHash(name), name, AnimatorControllerParameterType.Int).i = value; }
		public void SetInteger(int id, int value) { Get(id, null, AnimatorControllerParameterType.Int).i = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { Param p = Find(id); return p != null ? p.i : 0; }

		public void SetFloat(string name, float value) { Get(StringToHash(name), name, AnimatorControllerParameterType.Float).f = value; }
		public void SetFloat(int id, float value) { Get(id, null, AnimatorControllerParameterType.Float).f = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { Param p = Find(id); return p != null ? p.f : 0f; }

		public void SetTrigger(string name) { Get(StringToHash(name), name, AnimatorControllerParameterType.Trigger).b = true; }
		public void SetTrigger(int id) { Get(id, null, AnimatorControllerParameterType.Trigger).b = true; }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { Param p = Find(id); if (p != null) p.b = false; }

		public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }

		// Switches the layer's current state and tells the attached state machine behaviours (exit old, enter new).
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			// Unity reads -1 as the first layer holding the state; here it means layer 0, and a
			// higher layer is added on demand.
			if (layer < 0) layer = 0;
			while (m_States.Count <= layer) { m_States.Add(0); m_StateTimes.Add(0f); }
			int old = m_States[layer];
			m_StateTimes[layer] = float.IsNegativeInfinity(normalizedTime) ? (old == stateNameHash ? m_StateTimes[layer] : 0f) : normalizedTime;
			if (old == stateNameHash) return;
			if (old != 0) foreach (StateMachineBehaviour b in m_Behaviours.ToArray()) b.OnStateExit(this, Info(old, layer), layer);
			m_States[layer] = stateNameHash;
			// Callbacks run at once inside Play; Unity calls them during the next animator update.
			foreach (StateMachineBehaviour b in m_Behaviours.ToArray()) b.OnStateEnter(this, Info(stateNameHash, layer), layer);
		}

		/// <summary>
		/// Switches instantly and ignores the duration; Unity blends over time, so IsInTransition
		/// can be true there.
		/// </summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName, -1); }
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Play(stateName, layer); }
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) { Play(stateName, -1); }

		AnimatorStateInfo Info(int hash, int layer) { return new AnimatorStateInfo { m_Hash = hash, m_NormalizedTime = m_StateTimes[layer] }; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (layerIndex < 0 || layerIndex >= m_States.Count) return new AnimatorStateInfo();
			return Info(m_States[layerIndex], layerIndex);
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public bool IsInTransition(int layerIndex) { return false; }
		/// <summary>
		/// SetLayerWeight is ignored, unlike in Unity, which keeps the weight set for layers above
		/// 0.
		/// </summary>
		public float GetLayerWeight(int layerIndex) { return layerIndex == 0 ? 1f : 0f; }
		public void SetLayerWeight(int layerIndex, float weight) { }
		public void Update(float deltaTime) { }

		// Parameters go back to their defaults (false / 0) and every layer to no state.
		public void Rebind()
		{
			foreach (Param p in m_Params.Values) { p.b = false; p.i = 0; p.f = 0f; }
			for (int i = 0; i < m_States.Count; i++) { m_States[i] = 0; m_StateTimes[i] = 0f; }
		}

		// Host hook: attach a state machine behaviour (what a controller asset would hold).
		public void AddBehaviour(StateMachineBehaviour behaviour) { if (behaviour != null) m_Behaviours.Add(behaviour); }

		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			foreach (StateMachineBehaviour b in m_Behaviours) if (b is T t) return t;
			return null;
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			List<T> list = new List<T>();
			foreach (StateMachineBehaviour b in m_Behaviours) if (b is T t) list.Add(t);
			return list.ToArray();
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public float frameRate { get; set; } = 60f;
		public bool legacy { get; set; }
		/// <summary>
		/// Does nothing; Unity poses the GameObject at that time.
		/// </summary>
		public void SampleAnimation(GameObject go, float time) { }
	}

	public class Animation : Behaviour
	{
		readonly List<AnimationClip> m_Clips = new List<AnimationClip>();
		string m_Playing;

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public bool isPlaying { get { return m_Playing != null; } }
		public int GetClipCount() { return m_Clips.Count; }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			clip.name = newName;
			m_Clips.Add(clip);
		}

		public AnimationClip GetClip(string name)
		{
			foreach (AnimationClip c in m_Clips) if (c != null && c.name == name) return c;
			return clip != null && clip.name == name ? clip : null;
		}

		public bool Play()
		{
			if (clip == null) return false;
			// isPlaying stays true until Stop; Unity clears it when a non-looping clip ends.
			m_Playing = clip.name;
			return true;
		}

		public bool Play(string animation)
		{
			if (GetClip(animation) == null) return false;
			m_Playing = animation;
			return true;
		}

		public bool IsPlaying(string name) { return m_Playing == name; }
		public void Stop() { m_Playing = null; }
		public void Stop(string name) { if (m_Playing == name) m_Playing = null; }
		public void Rewind() { }
		public void Sample() { }
	}
}
