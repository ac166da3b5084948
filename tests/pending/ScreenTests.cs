using System.IO;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The options' screens, on the game as the host boots it: the language chosen in UILanguageSelect.
// (The HUD, pause, resume and quit cases moved to JobsRunTests, run through a real sling.)
[Collection("Engine")]
public class ScreenTests
{
	static void Boot()
	{
		Host.Boot(Path.Combine(Path.GetTempPath(), "screen-tests-" + System.Guid.NewGuid()));
	}

	[Fact]
	public void ChoosingALanguageRelocalisesTexts()
	{
		Boot();
		LocalizationManager.SetLanguageAndCode("English", "en");
		Text label = new GameObject("label").AddComponent<Text>();
		label.SetLocalisionTerm("GAME/BUY_FAIL_TITLE");
		Assert.Equal("Purchase failed", label.text);
		try
		{
			Game.UI.Options.Show();
			Game.UI.Options.OnClickLanguageSelect();
			Engine.Run(30);
			Assert.True(Game.UI.LanguageSelect.IsShowing());

			string spanish = LocalizationManager.GetLanguageFromCode("es");
			Button choice = null;
			foreach (Button button in Game.UI.LanguageSelect.GetComponentsInChildren<Button>())
				if (button.GetComponentInChildren<Text>().text == spanish) choice = button;
			choice.onClick.Invoke();

			Assert.Equal("es", LocalizationManager.CurrentLanguageCode);
			Assert.Equal("Compra fallida", label.text);
			Engine.Run(30);
			Assert.True(Game.UI.Options.IsShowing());
			Assert.False(Game.UI.LanguageSelect.IsShowing());
		}
		finally
		{
			LocalizationManager.SetLanguageAndCode("English", "en");
		}
	}
}
