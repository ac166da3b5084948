using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine.UI;

/// <summary>
/// The game's localised strings, on top of I2 Localization: terms (see TermDefines) looked up in the current
/// language, Text fields that keep their term and are localised again when the language changes.
/// A term that has no translation shows as the term itself.
/// </summary>
public static class StringTable
{
	/// <summary>Raised with the new language code after the language changed and every term was localised again.</summary>
	public static event Action<string> OnSetLanguage;

	private static readonly Dictionary<Text, string> s_localisedTexts = new Dictionary<Text, string>();
	private static bool s_inited;

	public static void Init()
	{
		if (s_inited)
		{
			return;
		}
		s_inited = true;
		LocalizationManager.OnLocalizeEvent += OnLanguageChanged;
	}

	public static string GetLanguageCode()
	{
		return LocalizationManager.CurrentLanguageCode;
	}

	/// <summary>The term's text in the current language, or null when the term has none.</summary>
	public static string GetString(string term, bool fixForRTL = true)
	{
		string text = LocalizationManager.GetTranslation(term);
		if (text != null && fixForRTL && LocalizationManager.IsRight2Left)
		{
			text = LocalizationManager.ApplyRTLfix(text);
		}
		return text;
	}

	/// <summary>The term's text in the current language; the term itself when it has none.</summary>
	public static string Localise(string term, bool ignoreRTLFix = false)
	{
		if (string.IsNullOrEmpty(term))
		{
			return term;
		}
		return GetString(term, !ignoreRTLFix) ?? term;
	}

	/// <summary>The term's text with {0}, {1}, ... replaced by the insertions.</summary>
	public static string LocaliseWithInsertions(string term, params object[] insertions)
	{
		return string.Format(Localise(term), insertions);
	}

	/// <summary>Localises again every Text that holds a term (I2 Localize components follow the language themselves).</summary>
	public static void LocaliseAll()
	{
		foreach (KeyValuePair<Text, string> entry in new List<KeyValuePair<Text, string>>(s_localisedTexts))
		{
			if (entry.Key == null)
			{
				s_localisedTexts.Remove(entry.Key);
			}
			else
			{
				entry.Key.text = Localise(entry.Value);
			}
		}
	}

	/// <summary>Shows the term's text on the Text, and keeps the term (also on a Localize there) so that a language change updates it.</summary>
	public static void SetLocalisionTerm(this Text text, string term)
	{
		s_localisedTexts[text] = term;
		Localize localize = text.GetComponent<Localize>();
		if (localize != null)
		{
			localize.enabled = true;
			localize.Term = term;
		}
		text.text = Localise(term);
	}

	/// <summary>Shows the string as it is, and drops any term the Text (or a Localize on it) held.</summary>
	public static void SetTextNonLocalised(this Text text, string value)
	{
		s_localisedTexts.Remove(text);
		Localize localize = text.GetComponent<Localize>();
		if (localize != null)
		{
			localize.enabled = false;
		}
		text.text = value;
	}

	private static void OnLanguageChanged()
	{
		LocaliseAll();
		if (OnSetLanguage != null)
		{
			OnSetLanguage(GetLanguageCode());
		}
	}
}
