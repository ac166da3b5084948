// Stands in for I2 Localization's LocalizationManager (namespace I2.Loc). The languages and terms are read from
// the plain data file that ships with the game: I2Languages.csv (a header "Key,English [en],Spanish [es],..."
// then one term a line), found next to the program.
// The chosen language is remembered in PlayerPrefs; a language change raises OnLocalizeEvent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
	public static partial class LocalizationManager
	{
		private const string PREF_LANGUAGE = "I2 Language";
		private static readonly string[] RTL_CODES = { "ar", "he", "fa", "ur" };
		private static readonly string SOURCE_PATH = Path.Combine(AppContext.BaseDirectory, "I2Languages.csv");

		/// <summary>Raised after the current language changed.</summary>
		public static event Action OnLocalizeEvent;

		private static bool s_loaded;
		private static readonly List<string> s_languages = new List<string>();
		private static readonly List<string> s_codes = new List<string>();
		private static readonly Dictionary<string, string[]> s_terms = new Dictionary<string, string[]>();
		private static int s_current;

		static LocalizationManager()
		{
			Engine.Resetting += () => s_loaded = false;	// read again, with the language PlayerPrefs then remembers
		}

		public static string CurrentLanguage { get { Load(); return s_languages.Count > 0 ? s_languages[s_current] : string.Empty; } }

		public static string CurrentLanguageCode { get { Load(); return s_codes.Count > 0 ? s_codes[s_current] : string.Empty; } }

		public static bool IsRight2Left { get { return IsRTL(CurrentLanguageCode); } }

		public static bool IsRTL(string code)
		{
			return code != null && Array.IndexOf(RTL_CODES, BaseCode(code)) >= 0;
		}

		/// <summary>The text drawn left to right shows right-to-left script in reading order: each line reversed.</summary>
		public static string ApplyRTLfix(string line)
		{
			if (string.IsNullOrEmpty(line)) return line;
			string[] lines = line.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				char[] chars = lines[i].ToCharArray();
				Array.Reverse(chars);
				lines[i] = new string(chars);
			}
			return string.Join("\n", lines);
		}

		public static List<string> GetAllLanguages() { Load(); return new List<string>(s_languages); }

		public static List<string> GetAllLanguagesCode() { Load(); return new List<string>(s_codes); }

		/// <summary>The name of the language with this code ("es", or "es-MX" for the base "es"); null if the data has none.</summary>
		public static string GetLanguageFromCode(string code)
		{
			int index = IndexOfCode(code);
			return index < 0 ? null : s_languages[index];
		}

		/// <summary>Makes the language current if the data holds it (by name, else by code); unknown ones are ignored.</summary>
		public static void SetLanguageAndCode(string language, string code, bool rememberLanguage = true, bool force = false)
		{
			Load();
			int index = language != null ? s_languages.IndexOf(language) : -1;
			if (index < 0) index = IndexOfCode(code);
			if (index < 0 || (index == s_current && !force)) return;
			s_current = index;
			if (rememberLanguage) PlayerPrefs.SetString(PREF_LANGUAGE, s_languages[index]);
			OnLocalizeEvent?.Invoke();
		}

		/// <summary>The term's text in the current language (the first language's when that cell is empty); null for an unknown term.</summary>
		public static string GetTranslation(string term)
		{
			Load();
			string[] row;
			if (term == null || !s_terms.TryGetValue(term, out row)) return null;
			string text = s_current < row.Length ? row[s_current] : null;
			return string.IsNullOrEmpty(text) ? row[0] : text;
		}

		private static int IndexOfCode(string code)
		{
			Load();
			if (string.IsNullOrEmpty(code)) return -1;
			int index = s_codes.FindIndex(c => string.Equals(c, code, StringComparison.OrdinalIgnoreCase));
			return index >= 0 ? index : s_codes.FindIndex(c => string.Equals(c, BaseCode(code), StringComparison.OrdinalIgnoreCase));
		}

		private static string BaseCode(string code)
		{
			int dash = code.IndexOfAny(new[] { '-', '_' });
			return (dash < 0 ? code : code.Substring(0, dash)).ToLowerInvariant();
		}

		private static void Load()
		{
			if (s_loaded) return;
			s_loaded = true;
			s_languages.Clear();
			s_codes.Clear();
			s_terms.Clear();
			s_current = 0;
			if (!File.Exists(SOURCE_PATH))
			{
				Debug.LogError("I2 Localization: no language data at " + SOURCE_PATH);
				return;
			}
			List<List<string>> rows = ReadCsv(File.ReadAllText(SOURCE_PATH, Encoding.UTF8));
			if (rows.Count == 0) return;
			for (int i = 1; i < rows[0].Count; i++)
			{
				// "English [en]": the name, then the code in brackets
				string head = rows[0][i].Trim();
				int open = head.LastIndexOf('[');
				s_languages.Add(open < 0 ? head : head.Substring(0, open).Trim());
				s_codes.Add(open < 0 ? head : head.Substring(open + 1).TrimEnd(']').Trim());
			}
			for (int r = 1; r < rows.Count; r++)
			{
				List<string> row = rows[r];
				if (row.Count < 2 || row[0].Length == 0) continue;
				s_terms[row[0]] = row.GetRange(1, row.Count - 1).ToArray();
			}
			string remembered = PlayerPrefs.HasKey(PREF_LANGUAGE) ? PlayerPrefs.GetString(PREF_LANGUAGE) : null;
			if (remembered != null && s_languages.IndexOf(remembered) >= 0) s_current = s_languages.IndexOf(remembered);
		}

		/// <summary>RFC 4180 CSV: fields may be quoted, with "" for a quote and line breaks inside quotes.</summary>
		private static List<List<string>> ReadCsv(string text)
		{
			List<List<string>> rows = new List<List<string>>();
			List<string> row = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quoted)
				{
					if (c != '"') field.Append(c);
					else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
					else quoted = false;
				}
				else if (c == '"') quoted = true;
				else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
				else if (c == '\n' || c == '\r')
				{
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
					row.Add(field.ToString()); field.Clear();
					rows.Add(row); row = new List<string>();
				}
				else field.Append(c);
			}
			if (field.Length > 0 || row.Count > 0) { row.Add(field.ToString()); rows.Add(row); }
			return rows;
		}
	}
}
