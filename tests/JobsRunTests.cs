using System;
using System.IO;
using System.Reflection;
using DarkTonic.MasterAudio;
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
	internal static UIResults Results { get { return (UIResults)Get(Game.UI, "m_results"); } }
	static UIPause Pause { get { return (UIPause)Get(Game.UI, "m_pause"); } }

	internal static bool OnStartNode() { return Game.Player != null && Game.Player.IsOnStartNode() && Game.State.IsReady && Game.State.CurrentState.Settled; }

	// Boots to the title and waits for the kong to hang on the start node.
	static void Boot()
	{
		Host.Boot(Path.Combine(Path.GetTempPath(), "jobs-run-" + Guid.NewGuid()));
		Assert.True(RunUntil(OnStartNode));
	}

	// Slings up from node to node.
	internal static void Climb(int nodes)
	{
		for (int i = 0; i < nodes; i++)
		{
			Sling();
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
		Engine.Run(300);
		Results.OnClickedRetry();
		Assert.True(RunUntil(() => !Results.IsShowing() && OnStartNode()));
	}

	[Fact]
	public void NormalRunSlingsUpTheNodesDiesAndBanksItsCoinsAndDistance()
	{
		Boot();
		int coins = Game.Inventory.TotalCoins;

		Climb(5);
		Assert.True(Game.State.IsPlaying);
		Assert.True(Game.UI.InGame.IsShowing());
		Engine.Frame();
		Assert.Equal(Game.State.Score.Distance.ToString(), ((UIScore)Get(Game.UI.InGame, "m_distance")).GetString());
		Fall();

		int distance = Game.State.Score.Distance, sessionCoins = Game.Inventory.SessionCoins;
		Assert.True(distance >= 10);
		Assert.True(sessionCoins > 0);	// the coins between the nodes
		Assert.False(Game.UI.InGame.IsShowing());
		Retry();

		Assert.Equal(coins + sessionCoins, Game.Inventory.TotalCoins);
		Assert.Equal(distance, Game.Scoreboard.GetMyBest());
		Assert.Equal(1f, Game.Stats.GetStatPersistent("sessions"));
		Assert.Equal(distance, Game.Stats.GetStatPersistent("totalDist"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ALongerRunThanTheBestIsANewBestAndPaysItsBonus()
	{
		Boot();
		Climb(2);
		Fall();
		Retry();
		int best = Game.Scoreboard.GetMyBest(), coins = Game.Inventory.TotalCoins;

		Climb(6);
		Fall();
		int sessionCoins = Game.Inventory.SessionCoins;

		Assert.True(Game.Scoreboard.GetMyBest() > best);
		Assert.True(RunUntil(() => ((Text)Get(Results, "m_newBestTitle")).text == "New best!"));
		Engine.Run(120);
		Assert.Equal(sessionCoins + Game.Scoreboard.GetNewBestBonus(), Game.Inventory.SessionCoins);
		Results.OnClickedRetry();	// (from the second run on, retry leads to the lucky sling)
		Assert.True(RunUntil(() => !Results.IsShowing()));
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
		Climb(8);
		Game.UI.InGame.OnClickedPause();
		Engine.Frame();

		Pause.OnClickedQuit();
		bool results = false;
		Assert.True(RunUntil(() => { results |= Results.IsShowing(); return OnStartNode(); }));	// the run ends when the kong is back on the start node
		Assert.False(results);
		Assert.False(Game.State.IsPlaying);
		Assert.Equal(0f, Game.Stats.GetStatPersistent("sessions"));
		Assert.False(Pause.IsShowing());
		Assert.False(Game.UI.InGame.IsShowing());
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Game.State.NormalMode);
		Assert.True(Game.UI.Title.IsShowing());
	}

	[Fact]
	public void HeadStartRocketsTheKongUpAndUsesOneBoost()
	{
		Boot();
		Game.Inventory.AwardNonCharacterPrize(NonCharacterPrizes.HEAD_START, 1);
		((Slider)Get(Game.UI.Title, "m_headStartToggle")).value = 1;
		Game.UI.Title.OnChangeHeadStart();

		Sling();

		Assert.True(Game.State.IsPlaying);
		Assert.True(RunUntil(() => Game.Inventory.GetBonusCount(GameBonus.HEAD_START) == 0));
		Assert.True(Game.State.Score.Distance >= 80);
	}

	[Fact]
	public void ReviveAfterDyingPutsTheKongBackOnANodeOncePerRun()
	{
		Boot();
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
}
