using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// StringTable over I2 Localization and the shipped I2Languages.csv: terms in English and Spanish, Texts that keep
// their term follow a language change, and a term with no translation shows as itself.
public class StringTableTests
{
	[Fact]
	public void TermsFollowTheLanguage()
	{
		// Reset and Init come first so the table is filled from the csv before a language is set.
		Engine.Reset();
		StringTable.Init();
		string changedTo = null;
		// The handler is kept in a variable so finally removes the same delegate from the static
		// event.
		System.Action<string> onSet = code => changedTo = code;
		StringTable.OnSetLanguage += onSet;
		try
		{
			LocalizationManager.SetLanguageAndCode("English", "en");
			Text title = new GameObject("title").AddComponent<Text>();
			// The Text keeps its term, so it changes to Spanish later without being set again.
			title.SetLocalisionTerm("GAME/BUY_FAIL_TITLE");
			Assert.Equal("Purchase failed", title.text);
			Assert.Equal("Facebook login failed: timeout", StringTable.LocaliseWithInsertions("GAME/CLOUD_FB_LOGIN_ERR", "timeout"));

			// The language name is looked up from the code as the csv lists it.
			LocalizationManager.SetLanguageAndCode(LocalizationManager.GetLanguageFromCode("es"), "es");
			Assert.Equal("es", changedTo);
			Assert.Equal("es", StringTable.GetLanguageCode());
			Assert.Equal("Compra fallida", title.text);
			Assert.Equal("Compra fallida", StringTable.GetString("GAME/BUY_FAIL_TITLE"));
		}
		finally
		{
			StringTable.OnSetLanguage -= onSet;
			// English is put back so later tests start from it.
			LocalizationManager.SetLanguageAndCode("English", "en");
		}
	}

	[Fact]
	public void UnknownTermShowsAsItself()
	{
		// GetString answers null for an unknown term, while Localise falls back to the term.
		Assert.Null(StringTable.GetString("GAME/NO_SUCH_TERM"));
		Assert.Equal("GAME/NO_SUCH_TERM", StringTable.Localise("GAME/NO_SUCH_TERM"));
		Text text = new GameObject("label").AddComponent<Text>();
		text.SetLocalisionTerm("Bob");
		Assert.Equal("Bob", text.text);
	}
}
