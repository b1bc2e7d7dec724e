// Stand-in for I2 Localization's LocalizationManager: terms read from Resources/I2Languages.json, the current language and its change event.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		public delegate void OnLocalizeCallback();
		public static event OnLocalizeCallback OnLocalizeEvent;

		static List<KeyValuePair<string, string>> languages; // name, code
		static JObject terms;
		static string current;

		static void Load()
		{
			if (languages != null) return;
			TextAsset asset = Resources.Load<TextAsset>("I2Languages");
			JObject root = asset != null ? JObject.Parse(asset.text) : new JObject();
			languages = (root["languages"] as JArray ?? new JArray()).Select(l => new KeyValuePair<string, string>((string)l["name"], (string)l["code"])).ToList();
			terms = root["terms"] as JObject ?? new JObject();
			current = languages.Count > 0 ? languages[0].Key : "";
		}

		public static string CurrentLanguageCode
		{
			get { Load(); return languages.FirstOrDefault(l => l.Key == current).Value ?? ""; }
			set { Load(); SetLanguage(languages.FirstOrDefault(l => l.Value == value)); }
		}

		// Like I2, a language that is not in the list is ignored, and the event is raised only on a change.
		static void SetLanguage(KeyValuePair<string, string> language)
		{
			if (language.Key == null || language.Key == current) return;
			current = language.Key;
			OnLocalizeEvent?.Invoke();
		}

		public static List<string> GetAllLanguages() { Load(); return languages.Select(l => l.Key).ToList(); }

		// A term missing from the file, or without text in the language, gives the term itself (callers use the result
		// with Replace and string.Format, so it is never null).
		public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
		{
			Load();
			string name = overrideLanguage ?? current;
			string code = languages.FirstOrDefault(l => l.Key == name).Value;
			string text = code != null ? (string)terms[Term ?? ""]?[code] : null;
			return string.IsNullOrEmpty(text) ? Term : text;
		}
	}
}
