using System;
using System.IO;
using System.Reflection;
using DarkTonic.MasterAudio;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// Playing (jobs 4-7), from the booted title the way a player does it: the kong is dragged off the start node by its
// grab handle and slung from node to node; a sideways sling misses the nodes and the fall ends the run; the HUD's
// pause button, the results' retry and revive buttons are their handlers.
[Collection("Engine")]
public class JobsRunTests
{
	/// <summary>
	/// The results screen is taken from a private field of the UI, so renaming `m_results` breaks
	/// every test that reads it.
	/// </summary>
	internal static UIResults Results { get { return (UIResults)Get(Game.UI, "m_results"); } }
	static UIPause Pause { get { return (UIPause)Get(Game.UI, "m_pause"); } }

	/// <summary>
	/// Being on the start node is not enough: the state must also be ready and settled, so that a
	/// sling is never fed to a title that is still moving in.
	/// </summary>
	internal static bool OnStartNode() { return Game.Player != null && Game.Player.IsOnStartNode() && Game.State.IsReady && Game.State.CurrentState.Settled; }

	// Boots to the title and waits for the kong to hang on the start node.
	static void Boot()
	{
		// Each boot gets its own data directory, so saves and stats never carry from one test into
		// another.
		Host.Boot(Path.Combine(Path.GetTempPath(), "jobs-run-" + Guid.NewGuid()));
		Assert.True(RunUntil(OnStartNode));
	}

	// Slings up from node to node.
	internal static void Climb(int nodes)
	{
		for (int i = 0; i < nodes; i++)
		{
			Sling();
			// Each sling must land on a node within 120 frames before the next one starts, so a
			// climb of n slings passes n nodes.
			Assert.True(RunUntil(() => Game.Player.IsAttached, 120));
		}
	}

	// A sideways sling misses every node; the kong falls out of the view and the run ends on the results.
	internal static void Fall()
	{
		Sling(30f);
		Assert.True(RunUntil(() => Results.IsShowing()));
	}

	// Retry once the results have tallied: back to the title, the kong on the start node again (after a first run).
	internal static void Retry()
	{
		// The wait is a fixed 300 frames, not a poll, so the tally must fit in that time for the
		// retry to see its final numbers.
		Engine.Run(300);
		Results.OnClickedRetry();
		// Waiting for both the results to be gone and the kong to be settled lets the next Climb
		// start from a ready title.
		Assert.True(RunUntil(() => !Results.IsShowing() && OnStartNode()));
	}

	[Fact]
	public void NormalRunSlingsUpTheNodesDiesAndBanksItsCoinsAndDistance()
	{
		Boot();
		// The total before the run is the base for the banked sum: with 100 before and 12 picked
		// up, the total after Retry must be 112.
		int coins = Game.Inventory.TotalCoins;

		Climb(5);
		Assert.True(Game.State.IsPlaying);
		Assert.True(Game.UI.InGame.IsShowing());
		// One more frame lets the HUD label catch up with the score before the two are compared.
		Engine.Frame();
		Assert.Equal(Game.State.Score.Distance.ToString(), ((UIScore)Get(Game.UI.InGame, "m_distance")).GetString());
		Fall();

		// Both values are read before Retry, while the ended run's numbers are still on hand.
		int distance = Game.State.Score.Distance, sessionCoins = Game.Inventory.SessionCoins;
		Assert.True(distance >= 10);
		Assert.True(sessionCoins > 0);	// the coins between the nodes
		Assert.False(Game.UI.InGame.IsShowing());
		Retry();

		Assert.Equal(coins + sessionCoins, Game.Inventory.TotalCoins);
		Assert.Equal(distance, Game.Scoreboard.GetMyBest());
		// One finished run counts as exactly one session.
		Assert.Equal(1f, Game.Stats.GetStatPersistent("sessions"));
		Assert.Equal(distance, Game.Stats.GetStatPersistent("totalDist"));
		Assert.Empty(Engine.Errors);
	}

	// Jobs 4 and 11: the run passes a hat the kong lacks (the level's first collectible, past 20 m); the kong slinging
	// through it wears it, and back on the title the hat cycle offers it (off, then on again).
	[Fact]
	public void AHatCaughtInARunIsWornAndTheTitleCyclesToIt()
	{
		Boot();
		GameObject hatCycle = (GameObject)Get(Game.UI.Title, "m_hatButtonHolder");
		Assert.False(hatCycle.activeSelf);	// the monkey has no hat yet
		// This gives at most 20 single climbs, so a run that never passes a hat fails at the
		// assert below instead of climbing forever.
		for (int i = 0; i < 20 && Game.Player.GetHat() == HatDefines.HatId.NONE; i++) Climb(1);
		HatDefines.HatId hat = Game.Player.GetHat();
		Assert.NotEqual(HatDefines.HatId.NONE, hat);
		Fall();
		Retry();

		// The hat cycle shows only once a hat is owned, which the retry back to the title brings
		// up.
		Assert.True(hatCycle.activeSelf);
		Game.UI.Title.OnClickedHatCycle();
		Assert.Equal(HatDefines.HatId.NONE, Game.Player.GetHat());
		Game.UI.Title.OnClickedHatCycle();
		Assert.Equal(hat, Game.Player.GetHat());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ALongerRunThanTheBestIsANewBestAndPaysItsBonus()
	{
		Boot();
		Climb(2);
		Fall();
		Retry();
		// The 2-node run sets a baseline best, and the 6-node run must beat it.
		int best = Game.Scoreboard.GetMyBest(), coins = Game.Inventory.TotalCoins;

		Climb(6);
		Fall();
		int sessionCoins = Game.Inventory.SessionCoins;

		Assert.True(Game.Scoreboard.GetMyBest() > best);
		Assert.True(RunUntil(() => ((Text)Get(Results, "m_newBestTitle")).text == "New best!"));
		// These frames let the new-best bonus be added to the session coins before they are
		// compared.
		Engine.Run(120);
		Assert.Equal(sessionCoins + Game.Scoreboard.GetNewBestBonus(), Game.Inventory.SessionCoins);
		Results.OnClickedRetry();	// (from the second run on, retry leads to the lucky sling)
		Assert.True(RunUntil(() => !Results.IsShowing()));
		// The bonus lands in the total too: with 200 before, 15 picked up and a bonus of 50, the
		// total is 265.
		Assert.Equal(coins + sessionCoins + Game.Scoreboard.GetNewBestBonus(), Game.Inventory.TotalCoins);
	}

	[Fact]
	public void PauseStopsTheRunAndResumeContinuesIt()
	{
		Boot();
		Climb(2);

		Game.UI.InGame.OnClickedPause();
		Engine.Frame();
		Assert.True(Pause.IsShowing());
		Assert.True(MasterAudio.IsPaused);
		float sessionTime = Game.State.SessionTime;
		Vector3 position = Game.Player.transform.position;
		// With the time scale at 0, neither the session time nor the kong's position may move over
		// these 30 frames.
		Engine.Run(30);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(sessionTime, Game.State.SessionTime);
		Assert.Equal(position, Game.Player.transform.position);

		Pause.OnClickedResume();
		Engine.Run(30);
		Assert.False(Pause.IsShowing());
		Assert.False(MasterAudio.IsPaused);
		Assert.True(Game.State.IsPlaying);
		Assert.True(Game.State.SessionTime > sessionTime);
	}

	[Fact]
	public void QuitFromPauseEndsTheRunAtTheTitleWithoutResults()
	{
		Boot();
		Climb(2);
		Engine.Run(60);	// hangs on the node a second
		Game.UI.InGame.OnClickedPause();
		Engine.Frame();

		Pause.OnClickedQuit();
		bool results = false;
		// The `|=` records any frame on which the results showed, not just the last one, so a
		// brief flash of the results still fails the test.
		Assert.True(RunUntil(() => { results |= Results.IsShowing(); return OnStartNode(); }));	// the run ends when the kong is back on the start node
		Assert.False(results);
		Assert.False(Game.State.IsPlaying);
		// A run quit from the pause menu is not counted as a session.
		Assert.Equal(0f, Game.Stats.GetStatPersistent("sessions"));
		Assert.False(Pause.IsShowing());
		Assert.False(Game.UI.InGame.IsShowing());
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Game.State.NormalMode);
		Assert.True(Game.UI.Title.IsShowing());
	}

	// Three head starts on the player's server account (`bo`) and the title's toggle on (as the first launch sets it): the
	// sling off the start node rockets the kong up and uses one; where the boost ends it grabs a node and the run goes on.
	[Fact]
	public void HeadStartRocketsTheKongUpToANodeAndUsesOneBoost()
	{
		string dir = NewDataDir();
		Host.Boot(dir);
		Game.Backend.DoFirstLoginWithoutFacebook();	// the first-login dialog's "no Facebook" choice
		Engine.Run(10);
		string customId = PlayFabServer.Current.CustomId;
		Host.Quit();
		// The handler removes itself, so it runs only at the next reset, before the second boot
		// reads the account.
		Action server = null;	// while the app is closed the account holds three boosts (the server outlives the app)
		server = () =>
		{
			Engine.Resetting -= server;
			// The account is keyed by "custom:" plus the id, so the second boot finds the same
			// player.
			PlayFabServer.Account account = PlayFabServer.CreateAccount("custom:" + customId);
			account.CustomId = customId;
			account.VirtualCurrency["bo"] = 3;
		};
		Engine.Resetting += server;
		UnityEngine.Random.InitState(2);	// the kong's sway, so the sling's slant a few degrees aside, repeats
		Host.Boot(dir);
		Assert.True(RunUntil(OnStartNode));
		Text counter = (Text)Get(Game.UI.Title, "m_superSlingCount");
		Assert.Equal("3", counter.text);

		Sling();
		// The boosted flight takes longer than a plain sling, hence the 300-frame limit.
		Assert.True(RunUntil(() => Game.Player.IsAttached, 300));
		Assert.True(Game.State.IsPlaying);
		Assert.True(Game.Player.transform.position.y >= 80f);
		// Three boosts on the account minus the one used leaves 2.
		Assert.Equal(2, Game.Inventory.GetBonusCount(GameBonus.HEAD_START));

		Assert.True(RunUntil(() => Results.IsShowing()));	// the node gives way after its hang time and the kong falls
		Retry();
		Assert.Equal("2", counter.text);
	}

	[Fact]
	public void ReviveAfterDyingPutsTheKongBackOnANodeOncePerRun()
	{
		Boot();
		// Two revives are awarded. After one is used, one is left, yet the button must be off on
		// the second death, so the limit is per run and not per stock.
		Game.Inventory.AwardNonCharacterPrize(NonCharacterPrizes.AUTO_REVIVE, 2);
		Climb(4);
		Fall();
		Engine.Run(300);

		Results.OnClickedItemRevive();
		Assert.True(RunUntil(() => !Results.IsShowing() && Game.Player != null && Game.Player.IsAttached));
		Assert.True(Game.State.IsPlaying);
		Assert.Equal(1, Game.Inventory.GetBonusCount(GameBonus.AUTO_REVIVE));
		Climb(1);

		Fall();
		Engine.Run(300);
		Assert.False(((UIButton)Get(Results, "m_itemReviveButton")).ButtonEnabled);
	}

	// A player past the first runs and the first Lucky Sling dies past 40 m: the results offer the second chance for
	// coins, which spends them and puts the kong back on a node; the next death in the run offers it no more.
	[Fact]
	public void SecondChanceForCoinsPutsTheKongBackOnANodeOncePerRun()
	{
		UnityEngine.Random.InitState(1);	// the offer drawn among the valid ones repeats
		Boot();
		Climb(1);
		// These two set-ups stand for a player past the first runs and the first Lucky Sling,
		// which the end-of-run offers require.
		Game.Stats.AdjustStat("sessions", 2f, true);
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("firstPrizeWheel");
		while (Game.State.Score.Distance <= 40) Climb(1);
		Fall();
		// This is twelve seconds of frames at 60 per second for the offer to be drawn.
		Engine.Run(60 * 12);
		Assert.Equal("reviveForCoins", Game.Offers.GetCurrentOffer().Id);
		int coins = Game.Inventory.TotalCoins;

		Results.OnClickedOffer();
		Assert.True(RunUntil(() => !Results.IsShowing() && Game.Player != null && Game.Player.IsAttached));
		Assert.True(Game.State.IsPlaying);
		// The second chance costs exactly 100 coins.
		Assert.Equal(coins - 100, Game.Inventory.TotalCoins);
		Climb(1);

		Fall();
		Engine.Run(60 * 12);
		// The `?.` is there because a second death may show no offer at all.
		Assert.NotEqual("reviveForCoins", Game.Offers.GetCurrentOffer()?.Id);
	}
}
