/*
 * Checks first-time flags through a GameSave whose data folder is a fresh temporary directory, and
 * through a FirstTimeEventControl on its own. The first test registers events, drops one and
 * writes the save, then resets the engine before building a second GameSave, so every flag
 * asserted afterwards has come back from disk. The second test checks that the two skip methods
 * register their tutorials and leave an unrelated prompt unseen.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Tutorials and first-time prompts are shown once: what the player has seen must survive a save and a restart.
public class FirstTimeEventTests
{
	[Fact]
	public void RegisteredEventsSurviveSaveAndReload()
	{
		// A new folder on each run, so no earlier run's saved prefs can supply a registered event.
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		Engine.Reset();
		GameSave save = new GameSave();
		save.Init();
		Assert.False(save.FirstTimeEvents.IsTutorialEventRegistered("mainTutorial"));

		save.FirstTimeEvents.RegisterTutorialEvent("mainTutorial");
		save.FirstTimeEvents.RegisterTutorialEvent("firstPrizeWheel");
		save.FirstTimeEvents.RegisterTutorialEvent("pachinkoSpecial");
		// Registered and then unregistered in the same session, so after the reload it must read
		// as unseen.
		save.FirstTimeEvents.UnregisterTutorialEvent("pachinkoSpecial");
		save.SaveFirstTimeEvents();
		save.ForceWrite();
		Engine.Reset();	// a restart: PlayerPrefs are read back from the file

		GameSave reloaded = new GameSave();
		reloaded.Init();
		Assert.True(reloaded.FirstTimeEvents.IsTutorialEventRegistered("mainTutorial"));
		Assert.True(reloaded.FirstTimeEvents.IsTutorialEventRegistered("firstPrizeWheel"));
		Assert.False(reloaded.FirstTimeEvents.IsTutorialEventRegistered("pachinkoSpecial"));
		// A name that was never registered reads as unseen.
		Assert.False(reloaded.FirstTimeEvents.IsTutorialEventRegistered("seenPachinko"));
	}

	[Fact]
	public void SkippingTutorialsMarksThemSeen()
	{
		FirstTimeEventControl events = new FirstTimeEventControl();
		// Built without any GameSave: Init is given null, and only the in-memory flags are
		// checked.
		events.Init(null);
		events.SkipInitialTutorials();
		events.SkipCustomCharacterTutorials();
		Assert.True(events.IsTutorialEventRegistered("mainTutorial"));
		Assert.True(events.IsTutorialEventRegistered(HintDefines.DONE_CUSTOMIZE));
		Assert.False(events.IsTutorialEventRegistered("bundlePrompt"));
	}
}
