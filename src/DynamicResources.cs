/*
 * Holds inspector-assigned materials, shaders, fonts and sprites behind a single static instance.
 * The instance is found by GameObject name on first use or set in Awake. Sprites are indexed by
 * name for lookup.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class DynamicResources : MonoBehaviour {
	public static DynamicResources _instance;

	[Serializable]
	public class TMPAsset {
		public TMP_FontAsset font;
		public Material outlineMaterial;
	}

	[SerializeField] Sprite[] sprites;
	public Material palette;
	public Material batchingPalette;
	public Material vertLightPalette;
	public Material uiLockedItem;
	public Material redTintPalette;
	public Material xRayMaterial;
	public Shader diffuseShader;
	public Shader colorDiffuseShader;
	public Shader outlineShader;
	public AnimationCurve soundRolloffCurve;

	public Font defaultFont;
	public Font eastEuropeFont;
	public Font chineseFont;


	public TMPAsset defaultTextMeshProFont;
	public TMPAsset eastEuropeTextMeshProFont;
	public TMPAsset chineseTextMeshProFont;

	private Dictionary<string, Sprite> _map = new Dictionary<string, Sprite>();

	public static DynamicResources instance {
		get {
			if (_instance == null) {
				// Lazy path used when instance is read before any Awake has run.
				_instance = GameObject.Find("DynamicResources").GetComponent<DynamicResources>();
			}

			return _instance;
		}
	}

	void Awake() {
		// A newer component replaces the older one, whose whole GameObject is destroyed.
		if (_instance != null && _instance != this) {
			Destroy(_instance.gameObject);
		}

		_instance = this;

		// Null slots are skipped. A later sprite with the same name overwrites an earlier one.
		foreach (Sprite sp in sprites) {
			if (sp != null) {
				_map[sp.name] = sp;
			}
		}

		if (palette) {
			palette.SetOverrideTag("ForceNoShadowCasting", "True");
		}
	}

	public Sprite GetSprite(string name) {
		// Unknown names give null instead of throwing.
		return _map.ContainsKey(name) ? _map[name] : null;
	}

	public bool Contains(string name) {
		return _map.ContainsKey(name);
	}
}
