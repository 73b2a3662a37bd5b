// Stand-in for SmartLocalization: the language manager. Reads the culture list (Localization/cultures,
// lines "code|English name|native name|rtl") and each language's texts (Localization/<code>, lines
// "key=value", "\n" for a line break) from the game's Resources as TextAssets.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace SmartLocalization
{
	public class LanguageManager : MonoBehaviour
	{
		public const string ResourceFolder = "Localization/";

		public string defaultLanguage = "en";
		public event Action<LanguageManager> OnChangeLanguage;

		private static LanguageManager _instance;
		private List<SmartCultureInfo> _cultures;
		private Dictionary<string, string> _texts = new Dictionary<string, string>();
		private SmartCultureInfo _currentCulture;

		public static LanguageManager Instance
		{
			get
			{
				if (_instance == null)
					_instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
				_instance.Initialize();
				return _instance;
			}
		}

		public static void SetDontDestroyOnLoad()
		{
			DontDestroyOnLoad(Instance.gameObject);
		}

		private void Awake()
		{
			if (_instance != null && _instance != this)
			{
				Destroy(this);
				return;
			}
			_instance = this;
			Initialize();
		}

		private void OnDestroy()
		{
			if (_instance == this)
				_instance = null;
		}

		private void Initialize()
		{
			if (_cultures != null)
				return;
			_cultures = new List<SmartCultureInfo>();
			TextAsset asset = Resources.Load<TextAsset>(ResourceFolder + "cultures");
			if (asset == null)
			{
				Debug.LogError("LanguageManager: no " + ResourceFolder + "cultures resource");
				return;
			}
			foreach (string raw in asset.text.Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				string[] parts = line.Split('|');
				_cultures.Add(new SmartCultureInfo(parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : parts[0].Trim(),
					parts.Length > 2 ? parts[2].Trim() : parts[0].Trim(), parts.Length > 3 && bool.Parse(parts[3].Trim())));
			}
			if (IsCultureSupported(defaultLanguage))
				ChangeLanguage(defaultLanguage);
		}

		public SmartCultureInfo CurrentlyLoadedCulture
		{
			get { return _currentCulture; }
		}

		public Dictionary<string, string> LanguageDatabase
		{
			get { return _texts; }
		}

		public List<SmartCultureInfo> GetSupportedLanguages()
		{
			return new List<SmartCultureInfo>(_cultures);
		}

		public bool IsCultureSupported(string languageCode)
		{
			return GetCultureInfo(languageCode) != null;
		}

		public SmartCultureInfo GetCultureInfo(string languageCode)
		{
			return _cultures.Find(c => string.Equals(c.languageCode, languageCode, StringComparison.OrdinalIgnoreCase));
		}

		// The device's UI culture ("zh-CN"), else its language ("ja"), when one of them is available.
		public SmartCultureInfo GetDeviceCultureIfSupported()
		{
			CultureInfo device = CultureInfo.CurrentUICulture;
			return GetCultureInfo(device.Name) ?? GetCultureInfo(device.TwoLetterISOLanguageName);
		}

		public void ChangeLanguage(SmartCultureInfo cultureInfo)
		{
			ChangeLanguage(cultureInfo.languageCode);
		}

		public void ChangeLanguage(string languageCode)
		{
			SmartCultureInfo culture = GetCultureInfo(languageCode);
			if (culture == null)
			{
				Debug.LogError("LanguageManager: language not supported: " + languageCode);
				return;
			}
			TextAsset asset = Resources.Load<TextAsset>(ResourceFolder + culture.languageCode);
			if (asset == null)
			{
				Debug.LogError("LanguageManager: no texts for language " + culture.languageCode);
				return;
			}
			Dictionary<string, string> texts = new Dictionary<string, string>();
			foreach (string raw in asset.text.Split('\n'))
			{
				string line = raw.TrimEnd('\r');
				int eq = line.IndexOf('=');
				if (line.TrimStart().StartsWith("#") || eq <= 0)
					continue;
				texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
			}
			_texts = texts;
			_currentCulture = culture;
			if (OnChangeLanguage != null)
				OnChangeLanguage(this);
		}

		// Null for a key the current language lacks; callers fall back to the key.
		public string GetTextValue(string key)
		{
			string value;
			return key != null && _texts.TryGetValue(key, out value) ? value : null;
		}

		public bool HasKey(string key)
		{
			return key != null && _texts.ContainsKey(key);
		}
	}
}
