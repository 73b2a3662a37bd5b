// Stand-in for the Unity engine (UnityEngine): LayerMask and the layer-name table.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		int m_Mask;

		// Unity's built-in layers; a project's own layer names (no tag manager asset here) get the next free user slot (8..31) on first use.
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>();
		static readonly string[] s_ByIndex = new string[32];

		static LayerMask()
		{
			for (int i = 0; i < s_Names.Length; i++)
				if (s_Names[i] != null) SetLayerName(i, s_Names[i]);
		}

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m;
			m.m_Mask = intVal;
			return m;
		}

		// Host/test hook: name a layer slot explicitly.
		public static void SetLayerName(int layer, string layerName)
		{
			lock (s_Layers)
			{
				if (s_ByIndex[layer] != null) s_Layers.Remove(s_ByIndex[layer]);
				s_ByIndex[layer] = layerName;
				s_Layers[layerName] = layer;
			}
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_Layers)
			{
				int layer;
				if (s_Layers.TryGetValue(layerName, out layer)) return layer;
				for (int i = 8; i < 32; i++)
				{
					if (s_ByIndex[i] != null) continue;
					SetLayerName(i, layerName);
					return i;
				}
				return -1;
			}
		}

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer > 31) return "";
			lock (s_Layers) return s_ByIndex[layer] ?? "";
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			if (layerNames == null) return mask;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
