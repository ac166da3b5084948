/*
 * Each test drives a title-screen feature end to end. It boots the host on a fresh temporary save
 * folder, reads private UI fields by reflection through Play.Get, calls the same handlers the
 * buttons call, and runs frames with Engine.Run so that slides and settles finish before it
 * asserts. Save state outlives Host.Quit and Host.Boot on the same folder, and the tests use that
 * to check what a relaunch keeps. The "Engine" collection stops xUnit from running these tests in
 * parallel, because Game, Host and Engine are shared static state.
 */
using System;
using System.IO;
using System.Reflection;
using I2.Loc;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// The jobs of the start and the title hub (JOBS.md 1-3, 34, 35, 37-41), each from the title the host boots to,
// through the handlers the title's and the options' buttons call.
[Collection("Engine")]
public class JobsTitleTests
{
	/// <summary>
	/// Each call gets a new Guid-named folder, so the save starts empty. The folder is returned so
	/// that a test can relaunch onto the same save.
	/// </summary>
	static string Boot()
	{
		string dir = NewDataDir();
		Host.Boot(dir);
		return dir;
	}

	// The player closes the app and opens it again.
	static void Relaunch(string dir)
	{
		// Quitting first tears the running instance down, and booting the same folder then reloads
		// whatever the save holds.
		Host.Quit();
		Host.Boot(dir);
	}

	/// <summary>
	/// Rate and quit dialogs are told apart by this private title text.
	/// </summary>
	static Text DialogTitle { get { return (Text)Get(Game.UI.Dialog, "m_title"); } }

	// Presses a button of the dialog on screen once it has slid in.
	static void PressDialogButton(string button)
	{
		// The 60 frames let the dialog slide in. The button must be interactable, so a press the
		// UI would ignore fails the test instead of passing silently. The last 60 frames let the
		// dialog slide out.
		Engine.Run(60);
		Button b = (Button)Get(Game.UI.Dialog, button);
		Assert.True(b.interactable);
		b.onClick.Invoke();
		Engine.Run(60);
	}

	// The title settles again with the kong on the start node (as after a lucky sling: GameStateNormalGame.OnStateSettled).
	static void SettleTitle()
	{
		Engine.Run(60);
		// Calling OnTitleSettled directly runs the title's settle checks, such as the rate prompt,
		// but only while the kong hangs on the start node.
		Assert.True(Game.Player.IsAttached);
		Game.UI.Title.OnTitleSettled();
		Engine.Run(5);
	}

	#region 1 Launch
	[Fact]
	public void FirstLaunchTurnsTheOptionsOnAndArmsTheRatePrompt()
	{
		Boot();

		// On a first launch the save gets firstStartup, the sfx and head-start options on, the
		// next rate prompt set to requestInterval sessions, and the status REMIND.
		Assert.True(Game.Save.FirstTimeEvents.IsTutorialEventRegistered("firstStartup"));
		Assert.Equal(1, Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_SFX));
		Assert.Equal(1, Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_HEAD_START));
		Assert.Equal(Game.Instance.RateUsStrings.requestInterval, Game.Save.GetIntValue(GameSave.KeyInt.NEXT_RATE_US_PROMPT));
		Assert.Equal((int)DialogResult.REMIND, Game.Save.GetIntValue(GameSave.KeyInt.RATE_US_STATUS));
	}

	[Fact]
	public void NewVersionArmsTheRatePromptAgain()
	{
		string dir = Boot();
		// DECLINED is set before quitting so the test can see the version change reset it to
		// REMIND.
		Game.Save.SetIntValue(GameSave.KeyInt.RATE_US_STATUS, (int)DialogResult.DECLINED);
		Host.Quit();
		string version = Application.version;
		try
		{
			// Appending ".1" makes the boot see a new version, and the finally puts the real
			// version back for the rest of the collection.
			Application.version = version + ".1";
			Host.Boot(dir);
		}
		finally { Application.version = version; }

		Assert.True(Game.Instance.NewVersion);
		// The version has already been restored by now, so the expected string appends ".1" again
		// to match what the boot saved.
		Assert.Equal(Application.version + ".1", Game.Save.GetStringValue(GameSave.KeyString.LAST_PLAYED_VERSION));
		Assert.Equal((int)DialogResult.REMIND, Game.Save.GetIntValue(GameSave.KeyInt.RATE_US_STATUS));
	}
	#endregion

	#region 2 Title hub
	[Fact]
	public void TitleShowsTheCoinsTheKongsNameAndTheBestScore()
	{
		string dir = Boot();
		// These values are written before the relaunch because the title reads them when it boots.
		Game.Save.SetIntValue(GameSave.KeyInt.BEST_SCORE, 120);
		Game.Stats.SetStat("sessions", 1);
		Relaunch(dir);

		UITitle title = Game.UI.Title;
		Assert.True(title.IsShowing());
		// The coins label sits inside another component, so it takes two reflection hops.
		Assert.Equal(Game.Inventory.TotalCoins.ToString(), ((Text)Get(Get(title, "m_coins"), "m_text")).text);
		Assert.Equal("Monkey", title.CharacterName.text);
		// Sixty frames give the kong time to reach the start node before the name group and the
		// scoreboard are checked.
		Engine.Run(60);
		Assert.True(Game.Player.IsOnStartNode());	// the kong jumped up onto the start node and idles there
		Assert.True(title.NameGroup.activeSelf);
		Assert.True(Game.UI.Scoreboard.gameObject.activeSelf);
		Assert.Equal(120, Game.Scoreboard.GetMyBest());
		Assert.True(((UIScoreboardRecord)Get(Game.UI.Scoreboard, "m_myScore")).InUse);	// the marker at the best's height, up the tower
		Assert.False(Game.UI.Dialog.IsShowingDialog());
	}
	#endregion

	#region 3 Tutorial and hints
	[Fact]
	public void TutorialShowsUntilTheFirstRunHasEnded()
	{
		string dir = Boot();
		// Both objects are fetched once and checked again after the retry. After the relaunch they
		// are fetched afresh, because the boot builds a new title.
		GameObject tutorial = (GameObject)Get(Game.UI.Title, "m_tutorial");
		Selectable options = (Selectable)Get(Game.UI.Title, "m_options");
		Assert.True(tutorial.activeSelf);
		Assert.True(RunUntil(JobsRunTests.OnStartNode));
		Assert.False(options.interactable);	// the title's buttons wait for the tutorial's end

		// A climb, a fall and a retry make up the first complete run, which hides the tutorial and
		// unlocks the buttons.
		JobsRunTests.Climb(2);	// the first run
		JobsRunTests.Fall();
		JobsRunTests.Retry();
		Assert.False(tutorial.activeSelf);
		Assert.True(options.interactable);

		Relaunch(dir);
		Assert.False(((GameObject)Get(Game.UI.Title, "m_tutorial")).activeSelf);
		// After a relaunch the options button becomes interactable within RunUntil's default of
		// 600 frames.
		Assert.True(RunUntil(() => ((Selectable)Get(Game.UI.Title, "m_options")).interactable));
	}

	[Fact]
	public void AfterTheFirstLuckySlingThePrizesButtonShowsWithThePachinkoHint()
	{
		string dir = Boot();
		Assert.False(Game.UI.Title.PachinkoHint.activeSelf);
		// Together with the prize-wheel play, this puts the save in the state after a first lucky
		// sling, and the relaunch builds the title from it.
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("mainTutorial");
		Game.Offers.RegisterPrizeWheelPlayed();	// the first lucky sling
		Relaunch(dir);

		// The prizes button's parent object is the one that gets shown or hidden.
		Assert.True(((Component)Get(Game.UI.Title, "m_prizes")).transform.parent.gameObject.activeSelf);
		Assert.True(Game.UI.Title.PachinkoHint.activeSelf);
	}
	#endregion

	#region 34 Options: music and sound effects
	[Fact]
	public void OptionsTurnMusicAndSoundOffAndKeepThem()
	{
		string dir = Boot();
		Game.UI.Title.OnOptions();
		Engine.Run(30);
		UIOptions options = Game.UI.Options;
		Assert.True(options.IsShowing());
		Slider music = (Slider)Get(options, "m_musicToggle"), sfx = (Slider)Get(options, "m_sfxToggle");
		// A value of 1 on the slider means the music is on.
		Assert.Equal(1f, music.value);

		// Each slider is set to 0 and then its handler is called, as a drag on screen would do.
		music.value = 0;
		options.OnChangeMusic();
		sfx.value = 0;
		options.OnChangeSFX();
		Assert.False(Game.MusicManager.MusicEnabled);
		// Sound effects off shows up as the MasterAudio mixer being muted.
		Assert.True(DarkTonic.MasterAudio.MasterAudio.MixerMuted);
		options.OnBack();
		Engine.Run(30);
		Assert.True(Game.UI.Title.IsShowing());
		Assert.False(Game.UI.InMenus);

		// Both settings must come back off after the relaunch, which shows they were saved.
		Relaunch(dir);
		Assert.False(Game.MusicManager.MusicEnabled);
		Assert.False(Sound.IsSFXEnabled());
	}
	#endregion

	#region 35 Change language
	[Fact]
	public void ChoosingALanguageRelocalisesTexts()
	{
		Boot();
		// English is forced first so the baseline text is known, whatever an earlier test left.
		LocalizationManager.SetLanguageAndCode("English", "en");
		// A Text that keeps its term follows later language changes.
		Text label = new GameObject("label").AddComponent<Text>();
		label.SetLocalisionTerm("GAME/BUY_FAIL_TITLE");
		Assert.Equal("Purchase failed", label.text);
		try
		{
			Game.UI.Options.Show();
			Game.UI.Options.OnClickLanguageSelect();
			Engine.Run(30);
			Assert.True(Game.UI.LanguageSelect.IsShowing());

			// The Spanish button is found by the language name it displays. If none matches,
			// choice stays null and the Invoke throws.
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
			// English is restored so later tests in the collection do not inherit Spanish.
			LocalizationManager.SetLanguageAndCode("English", "en");
		}
	}
	#endregion

	#region 37 Credits, 38 help links
	[Fact]
	public void CreditsShowTheVersionAndFollowTheStudio()
	{
		Boot();
		Game.UI.Title.OnOptions();
		Engine.Run(30);
		Game.UI.Options.OnClickCredits();
		Engine.Run(30);
		UICredits credits = Game.UI.Credits;
		Assert.True(credits.IsShowing());
		Assert.False(Game.UI.Options.IsShowing());
		// The version line carries "v" plus the app version and ends with the platform tag.
		Assert.Contains("v" + Application.version, ((Text)Get(credits, "m_version")).text);
		Assert.EndsWith("GOOGLE", ((Text)Get(credits, "m_version")).text);

		credits.FollowDean();
		credits.InstagramPage();
		// Both pages must open, in the order the two buttons were pressed.
		Assert.Equal(new[] { "http://twitter.com/studioDevOne", "http://instagram.com/examplestudio" }, Application.OpenedUrls);
		credits.OnClickedBack();
		Engine.Run(30);
		Assert.True(Game.UI.Options.IsShowing());
	}

	[Fact]
	public void SupportPrivacyAndFeedbackOpenWithTheUsersData()
	{
		Boot();
		Game.UI.Options.OnClickSupport();
		Game.UI.Options.OnClickPrivacy();
		Game.UI.Options.LeaveFeedback();

		// Only two URLs open, because feedback opens an email composer through EtceteraAndroid
		// instead of a link.
		Assert.Equal(2, Application.OpenedUrls.Count);
		// The support link is compared by prefix only, because its version parameter changes
		// between builds.
		Assert.StartsWith("http://studio.example/support?sku=google&lang=en&version=", Application.OpenedUrls[0]);
		Assert.Equal("http://studio.example/legal/privacy.html", Application.OpenedUrls[1]);
		Assert.Contains(EtceteraAndroid.Calls, c => c.StartsWith("showEmailComposer:ratemefeedback@studio.example:"));	// the feedback mail
	}
	#endregion

	#region 39 Rate the app
	// Enough runs played, three of them in this sitting: the next title settle asks for a rating.
	static void PlayedEnoughForTheRatePrompt()
	{
		// The first launch set the next prompt at requestInterval sessions, so one session more
		// makes the prompt due; with an interval of 10, the prompt is at 10 and sessions is 11.
		Game.Stats.SetStat("sessions", Game.Instance.RateUsStrings.requestInterval + 1);
		Game.Stats.SetStat("sessionsContiguous", 3);
		Game.Offers.RegisterPrizeWheelPlayed();	// the lucky sling played, not due again yet
	}

	[Fact]
	public void RatingOpensTheStorePageAndIsNotAskedAgain()
	{
		Boot();
		PlayedEnoughForTheRatePrompt();
		SettleTitle();
		Assert.True(Game.UI.Dialog.IsShowingDialog());
		// The title text shows that it is the rate dialog, not some other dialog.
		Assert.Equal("Rate Sling Kong", DialogTitle.text);

		// m_button0 is the rate choice.
		PressDialogButton("m_button0");

		Assert.Contains("openReviewPageInPlayStore", EtceteraAndroid.Calls);
		Assert.Equal((int)DialogResult.RATED, Game.Save.GetIntValue(GameSave.KeyInt.RATE_US_STATUS));
		Assert.False(Game.UI.Dialog.IsShowingDialog());
		// A second settle checks that the RATED status stops any further asking.
		SettleTitle();
		Assert.False(Game.UI.Dialog.IsShowingDialog());
	}

	[Fact]
	public void LaterAsksAgainAfterAnotherIntervalOfRuns()
	{
		Boot();
		PlayedEnoughForTheRatePrompt();
		SettleTitle();

		// m_button2 is the "later" choice.
		PressDialogButton("m_button2");

		int sessions = (int)Game.Stats.GetStatPersistent("sessions");
		// The next prompt is put one interval ahead: with 11 sessions and an interval of 10, it
		// moves to 21.
		Assert.Equal(sessions + Game.Instance.RateUsStrings.requestInterval, Game.Save.GetIntValue(GameSave.KeyInt.NEXT_RATE_US_PROMPT));
		Assert.DoesNotContain("openReviewPageInPlayStore", EtceteraAndroid.Calls);
		// Right after "later" the prompt is not yet due.
		SettleTitle();
		Assert.False(Game.UI.Dialog.IsShowingDialog());
		// Pushing sessions one past the new mark makes the prompt due again.
		Game.Stats.SetStat("sessions", sessions + Game.Instance.RateUsStrings.requestInterval + 1);
		SettleTitle();
		Assert.True(Game.UI.Dialog.IsShowingDialog());
	}

	#endregion

	#region 40 Quit or background
	[Fact]
	public void BackOnTheTitleAsksAndQuitsWithTheProgressSaved()
	{
		string dir = Boot();
		Game.Stats.AdjustStat("totalDist", 250);
		Engine.Run(5);

		// Escape, which Unity reports for Android's back key, is held for a single frame and then
		// released.
		Input.SetKey(KeyCode.Escape, true);
		Engine.Frame();
		Input.SetKey(KeyCode.Escape, false);
		Assert.True(Game.UI.Dialog.IsShowingDialog());
		Assert.Equal("Quit", DialogTitle.text);
		// On the quit dialog, m_button0 confirms.
		PressDialogButton("m_button0");

		Assert.True(Application.QuitRequested);
		// The app only requested to quit, so booting the same folder reads the totalDist that was
		// saved before quitting.
		Host.Boot(dir);
		Assert.Equal(250f, Game.Stats.GetStatPersistent("totalDist"));
	}

	[Fact]
	public void LeavingTheAppSavesAndReturningResumesAtTheTitle()
	{
		string dir = Boot();
		Game.Stats.AdjustStat("totalDist", 250);

		// Losing focus writes the stats into the save's STATS string.
		Engine.Focus(false);
		Assert.Contains("totalDist", Game.Save.GetStringValue(GameSave.KeyString.STATS));
		Engine.Focus(true);
		Engine.Run(30);
		Assert.True(Game.UI.Title.IsShowing());
		// Coming back from the background resets sessionsContiguous to 0.
		Assert.Equal(0f, Game.Stats.GetStatPersistent("sessionsContiguous"));
		Assert.Empty(Engine.Errors);
	}
	#endregion

	#region 41 Secret codes
	[Fact]
	public void MattsCodeFedWithAMattKongTurnsThePlayerIntoMatt()
	{
		Boot();
		Assert.True(RunUntil(JobsRunTests.OnStartNode));
		// The code input comes from this spawned character, not from the player.
		CharacterBase matt = (CharacterBase)Game.Entities.Spawn("character", "matt", Vector3.zero);
		bool transformed = false, advance = false;
		// Each direction of the stored sequence is fed in turn. advance must be true at every
		// step, and the transform may only happen on the last step.
		foreach (MapDirection.Id direction in Field<EasterEggCode>(Game.Instance, "m_codeMatt").m_sequence)
		{
			Assert.False(transformed);
			transformed = Game.Instance.TestCode(matt, direction, out advance);
			Assert.True(advance);
		}

		Assert.True(transformed);
		// The player now uses the spawned character's template and stays on the start node.
		Assert.Equal("matt", Game.Player.Template.Id);
		Assert.True(Game.Player.IsOnStartNode());
		Assert.Empty(Engine.Errors);
	}
	#endregion
}
