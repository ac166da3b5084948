using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Facebook.Unity;
using PlayFab;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;
using Xunit.Abstractions;

// Jobs 28-33 (online: Facebook, cloud save, Google Play Games, live events, frenzy, news), from the booted title.
// The accounts on the device are only the test's own (FB.TestSignIn, PlayGameServices.TestSignIn), which the game's
// sign-ins answer with; server data is what the test puts in PlayFabServer.
[Collection("Engine")]
public class JobsOnlineTests
{
	readonly ITestOutputHelper m_out;
	public JobsOnlineTests(ITestOutputHelper o) { m_out = o; }

	/// <summary>
	/// Each test gets a fresh save folder, so no login or unlock leaks between tests.
	/// </summary>
	static void Boot() { Host.Boot(Path.Combine(Path.GetTempPath(), "jobsonline-" + Guid.NewGuid().ToString("N"))); }


	/// <summary>
	/// The dialog's title and body, joined with " | ", so one assert can check both.
	/// </summary>
	static string DialogText() { return ((Text)Get(Game.UI.Dialog, "m_title")).text + " | " + ((Text)Get(Game.UI.Dialog, "m_body")).text; }

	// The player taps a button of the dialog on screen once it has slid in.
	static void Press(UIDialog.ButtonPressed button)
	{
		Assert.True(Game.UI.Dialog.IsShowingDialog());
		// The button field is found by name, "m_button" followed by the button's number.
		Button b = (Button)Get(Game.UI.Dialog, "m_button" + (int)button);
		// The buttons only become interactable once the dialog has slid in, so this waits up to
		// 120 frames before tapping.
		for (int i = 0; i < 120 && !b.interactable; i++) Engine.Frame();
		b.onClick.Invoke();
		Engine.Run(60);
	}

	// Job 28: signed in anonymously (the first-login prompt's "No"), the player connects Facebook from the options:
	// the PlayFab account gets linked and the options show "connected"; pressing again disconnects.
	[Fact]
	public void FacebookConnectFromOptionsLinksTheAccountAndDisconnects()
	{
		Boot();
		FB.TestSignIn("fb1", "Fay");
		// On the first-login prompt, BUTTON_1 is "No", which signs in anonymously.
		Game.Backend.DoFirstLogin();
		Press(UIDialog.ButtonPressed.BUTTON_1);
		Assert.True(Game.Backend.IsConnected());
		Game.UI.Title.OnOptions();
		Engine.Run(90);
		GameObject tick = (GameObject)Get(Game.UI.Options, "m_facebookTick");
		// The tick stays hidden until Facebook is linked.
		Assert.False(tick.activeSelf);

		Game.UI.Options.OnFacebookButton();
		Engine.Run(90);

		Assert.Equal("fb1", PlayFabServer.Current.FacebookId);
		Assert.True(tick.activeSelf);
		Game.UI.Options.OnFacebookButton();
		Engine.Run(90);
		Assert.False(tick.activeSelf);
		Assert.False(Game.Backend.IsLoggedInAndOnFacebook());
		Assert.Empty(Engine.Errors);
	}

	// Job 29: the Google saved game lists a cloud account; once Google Play Games signs in, the game offers to
	// restore it ("N kongs, M coins") and restoring logs in to it and takes its coins.
	[Fact]
	public void GoogleSnapshotOffersTheCloudAccountAndRestoreTakesItsCoins()
	{
		Boot();
		PlayFabServer.Account cloud = PlayFabServer.CreateAccount("old device");
		cloud.CustomId = "old-custom-id";
		cloud.VirtualCurrency["cn"] = 700;
		CloudAccountRecords records = new CloudAccountRecords();
		// The 3 and 700 here are the counts the restore prompt quotes, "3 kongs and 700 coins".
		records.records.Add(new CloudAccountRecords.AccountRecord(cloud.PlayFabId, cloud.CustomId, null, null, 3, 700));
		GoogleSaveManager.GoogleSaveDataJSON save = new GoogleSaveManager.GoogleSaveDataJSON { accounts = records };
		PlayGameServices.Snapshots["SlingKongCharacters"] = new GPGSnapshot
		{
			metadata = new GPGSnapshotMetadata { name = "SlingKongCharacters", lastModifiedTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
			snapshotData = Encoding.Unicode.GetBytes(PlayFab.Json.JsonWrapper.SerializeObject(save))
		};
		PlayGameServices.TestSignIn("g1", "Gina");
		// 240 frames are four seconds, past the two-second delay before the sign-in, with time to
		// load the snapshot.
		Engine.Run(240);	// the game signs in to Google Play Games 2 s after the start and loads the saved game

		Assert.Contains("3 kongs and 700 coins", DialogText());
		Press(UIDialog.ButtonPressed.BUTTON_0);

		// Restoring switches the server's current account to the cloud one instead of merging it.
		Assert.Same(cloud, PlayFabServer.Current);
		Assert.Equal(700, Game.Inventory.TotalCoins);
		Assert.Empty(Engine.Errors);
	}

	// Job 30: with a Google account on the device the game signs in to Google Play Games by itself after the start,
	// submits the kong count to its leaderboard, and the title's game-services panel opens.
	[Fact]
	public void GooglePlayGamesSignsInSubmitsTheKongCountAndTheTitleOpensItsPanel()
	{
		Boot();
		PlayGameServices.TestSignIn("g1", "Gina");
		Engine.Run(240);

		Assert.True(Game.GameServicesNative.IsLoggedIn());
		Assert.Equal("Gina", Game.GameServicesNative.PlayerDisplayName);
		Assert.Equal(Game.Inventory.GetNumUnlockedNonPremium(), PlayGameServices.Scores[BackendDefines.PLAYER_STAT_TOTAL_CHARACTERS]);
		Game.UI.Title.OnShowGameServices();
		Assert.True(Game.UI.Title.GameServicesScreen.IsShowing());
		Assert.Empty(Engine.Errors);
	}

	// Job 33: news put in the title data arrives on logging in; the options show its text, mark it read, and
	// its button opens the news link.
	[Fact]
	public void NewsFromTheTitleDataShowsInTheOptionsAndOpensItsLink()
	{
		Boot();
		// seq is what marks the news read: the options store it as NEWS_SEQ.
		PlayFabServer.TitleData["news"] = "{\"seq\":3,\"options\":0,\"local\":[{\"lang\":\"en\",\"txt\":\"New kongs!\",\"url\":\"https://news.example/kongs\"}]}";
		Game.Backend.DoFirstLogin();
		Press(UIDialog.ButtonPressed.BUTTON_1);

		Game.UI.Title.OnOptions();
		Engine.Run(60);

		Assert.Equal("New kongs!", ((Text)Get(Game.UI.Options, "m_newsText")).text);
		Assert.Equal(3, Game.Save.GetIntValue(GameSave.KeyInt.NEWS_SEQ));
		Game.UI.Options.OnClickedNews();
		Assert.Contains("https://news.example/kongs", Application.OpenedUrls);
		Assert.Empty(Engine.Errors);
	}

	// An event that started a minute ago and runs a day, as the server's title data holds it (written by JsonUtility).
	static string LiveEventJson(string id, params LiveEventManager.EventDefinition.Modifier[] modifiers)
	{
		return JsonUtility.ToJson(new LiveEventManager.EventDefinition
		{
			id = id, dateStart = DateTimeOffset.UtcNow.AddMinutes(-1).ToUnixTimeMilliseconds(), periodSeconds = 86400,
			txtTitle = new[] { "en", "Jungle Fest" }, txtIntro = new[] { "en", "Double coins!" }, txtOutro = new[] { "en", "Thanks!" },
			trialItems = new LiveEventManager.EventDefinition.TrialItems[0], collectibles = new LiveEventManager.EventDefinition.Collectibles[0], modifiers = modifiers
		});
	}

	// Logs in (the first-login prompt's "No": an anonymous account), which fetches the title data.
	static void LogIn()
	{
		Game.Backend.DoFirstLogin();
		Press(UIDialog.ButtonPressed.BUTTON_1);
	}

	// Job 31: a live event put in the title data arrives on logging in; the title's event button shows its intro,
	// and once the player has seen it the event is live with its modifier (double coins for the jungle set's kongs) in force.
	[Fact]
	public void LiveEventFromTheTitleDataGoesLiveAfterItsIntro()
	{
		Boot();
		Game.Stats.SetStat("sessions", 3f, true);	// a player who has played three runs
		PlayFabServer.TitleData["liveEvent"] = LiveEventJson("fest", new LiveEventManager.EventDefinition.Modifier { modifierType = "MULTIPLY_GAME_COINS", param = 2f, requiredSetName = "jungle" });
		LogIn();
		Game.UI.Title.OnShowEvent();
		// The dialog shows the event's title in capitals and the intro as given.
		Assert.Equal("JUNGLE FEST | Double coins!", DialogText());
		Press(UIDialog.ButtonPressed.BUTTON_0);

		Assert.True(Game.LiveEvents.IsEventLive());
		Assert.True(Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.MULTIPLY_GAME_COINS, out float multiplier));
		Assert.Equal(2f, multiplier);
		Assert.Empty(Engine.Errors);
	}

	// Job 31, a COLLECTABLES quest: the event's title data names the seasonal collectible ("eventCollectible") among its
	// collectibles; the run passes one (in turn with the level's own) and the HUD's quest counter counts it caught.
	[Fact]
	public void QuestCollectiblesShowInTheRunAndTheHudCountsThoseCaught()
	{
		Boot();
		Game.Stats.SetStat("sessions", 3f, true);
		LiveEventManager.EventDefinition quest = JsonUtility.FromJson<LiveEventManager.EventDefinition>(LiveEventJson("quest"));
		quest.quest = new LiveEventManager.EventDefinition.Quest { questType = "COLLECTABLES", amount = 3, collectible = "eventCollectible" };
		quest.collectibles = new[] { new LiveEventManager.EventDefinition.Collectibles { template = "eventCollectible", distribution = "normal" } };
		PlayFabServer.TitleData["liveEvent"] = JsonUtility.ToJson(quest);
		LogIn();
		Game.UI.Title.OnShowEvent();
		Press(UIDialog.ButtonPressed.BUTTON_0);
		Assert.True(RunUntil(JobsRunTests.OnStartNode));

		Text counter = (Text)Get(Game.UI.InGame, "m_collectableCount");
		JobsRunTests.Climb(1);
		Assert.True(counter.gameObject.activeInHierarchy);
		Assert.Equal("0 / 3", counter.text);
		bool shown = false;
		// At most 25 single climbs, so a run that never catches the collectible fails instead of
		// looping forever.
		for (int i = 0; i < 25 && counter.text != "1"; i++)
		{
			JobsRunTests.Climb(1);
			shown |= System.Array.Exists(Game.Level.LevelEntityContainer.GetComponentsInChildren<Collectible>(), c => c.IsSpawned && c.Template.Id == "eventCollectible");
		}
		Assert.True(shown);
		Assert.Equal("1", counter.text);
		Assert.Empty(Engine.Errors);
	}

	// Job 32: a frenzy event of the type, lasting seconds on the device's clock, goes live after its intro.
	static void StartFrenzy(string type, float seconds)
	{
		Boot();
		Game.Stats.SetStat("sessions", 3f, true);
		LiveEventManager.EventDefinition frenzy = JsonUtility.FromJson<LiveEventManager.EventDefinition>(LiveEventJson("frenzy"));
		frenzy.specialMode = "frenzy";
		frenzy.frenzyType = type;
		frenzy.frenzyDurationSeconds = seconds;
		PlayFabServer.TitleData["liveEvent"] = JsonUtility.ToJson(frenzy);
		LogIn();
		Game.UI.Title.OnShowEvent();
		Press(UIDialog.ButtonPressed.BUTTON_0);
	}

	// Frames until the frenzy's time is up, the game's time no faster than the device's.
	static void UntilTheFrenzyEnds()
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		// The frenzy runs on the device's clock, so each frame sleeps 20 ms to keep game time from
		// outrunning it; the loop stops after 10 real seconds.
		while (Game.LiveEvents.IsFrenzyActive() && clock.Elapsed.TotalSeconds < 10) { Engine.Frame(); System.Threading.Thread.Sleep(20); }
		// The extra second lets the menus return and the run end.
		Engine.Run(60);
	}

	static object FrenzyPanel() { return typeof(UIResults).GetField("m_resultsFrenzyPanel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Get(Game.UI, "m_results")); }

	// READY, the title's menus hidden, the normal game forced; the kong climbs for coins; when its time is up the
	// frenzy ends, the menus come back and the run is ended for the frenzy's results, which show the coins collected.
	[Fact]
	public void FrenzyEventGoesLiveAndEndsOnItsClock()
	{
		StartFrenzy("COINS", 3f);

		GameObject menus = (GameObject)Get(Game.UI.Title, "m_buttons");
		Assert.True(Game.LiveEvents.IsFrenzyActive());
		Assert.False(menus.activeSelf);
		Assert.Equal(GameStateNormalGame.ID, Game.State.CurrentStateID);
		Assert.True(RunUntil(JobsRunTests.OnStartNode));
		JobsRunTests.Climb(3);	// the coins between the nodes
		int coins = Game.Inventory.SessionCoins;
		Assert.True(coins > 0);
		UntilTheFrenzyEnds();	// the kong still hangs

		Assert.False(Game.LiveEvents.IsFrenzyActive());
		Assert.True(menus.activeSelf);
		Assert.True(Game.Player.IsDead);

		// the results show the frenzy's panel with the coins it collected, instead of the score
		Engine.Run(300);
		object panel = FrenzyPanel();
		Assert.True(((GameObject)Get(panel, "m_frenzyPanel")).activeInHierarchy);
		Assert.Equal("You collected " + coins + " coins!", ((Text)Get(panel, "m_frenzyAmountText")).text);
		Assert.True(((GameObject)Get(panel, "m_coinIcons")).activeSelf);
		Assert.False(((GameObject)Get(panel, "m_reviveIcons")).activeSelf);
		Assert.False(((GameObject)Get(panel, "m_scorePanel")).activeSelf);
		Assert.Empty(Engine.Errors);
	}

	// Job 32, a REVIVES frenzy: once its clock runs (READY, SET, GO), a fall from the first node with less than three
	// seconds left revives the kong on a node and the run goes on; the frenzy's end ends the run for its results.
	[Fact]
	public void RevivesFrenzyRespawnsTheKongAfterAFallAndEndsWithItsResults()
	{
		StartFrenzy("REVIVES", 4f);
		Assert.True(RunUntil(() => ((GameObject)Get(Game.UI.Title, "m_frenzyTimer")).activeSelf));
		JobsRunTests.Climb(1);
		while (Game.LiveEvents.GetTimeTillFrenzyEnds().TotalSeconds > 2.8) System.Threading.Thread.Sleep(10);	// the kong hangs a while

		Sling(30f);
		// A fallen kong leaves Game.Player null until it is revived, which can take up to 180
		// frames.
		Assert.True(RunUntil(() => Game.Player == null));	// fallen: gone until revived
		Assert.True(RunUntil(() => Game.Player != null && Game.Player.IsAttached, 180));
		Assert.True(Game.State.IsPlaying);
		Assert.False(Game.Player.IsOnStartNode());
		UntilTheFrenzyEnds();

		Engine.Run(300);
		Assert.True(JobsRunTests.Results.IsShowing());
		Assert.True(((GameObject)Get(FrenzyPanel(), "m_reviveIcons")).activeSelf);
		Assert.Empty(Engine.Errors);
	}
}
