using System;
using System.IO;
using PlayFab;
using UnityEngine;
using Xunit;

// The daily challenge (jobs 24, 25): the challenge arrives in PlayFab title data put there by the test, the player
// owns five kongs and signs in to the cloud without Facebook, then opens the challenge from the title.
[Collection("Engine")]
public class JobsChallengeTests
{
	static string NewDataDir() { return Path.Combine(Path.GetTempPath(), "jobschallenge-" + Guid.NewGuid().ToString("N")); }

	static string Challenge(int seed, DateTime end)
	{
		long ms = (long)(end - DateTime.UnixEpoch).TotalMilliseconds;
		return "{\"seed\":" + seed + ",\"distance\":30,\"scoreTarget\":\"daily" + seed + "\",\"endTime\":" + ms
			+ ",\"cats\":[\"basic\"],\"nameLocal\":[\"en\",\"Day " + seed + "\"]}";
	}

	// Boots (again, in dir), with today's and tomorrow's challenge on the server, signs in and opens the challenge.
	static void OpenChallenge(string dir)
	{
		Host.Boot(dir);
		PlayFabServer.TitleData["dailyChallenge"] = Challenge(1, DateTime.UtcNow.AddHours(5));
		PlayFabServer.TitleData["dailyChallengeNext"] = Challenge(2, DateTime.UtcNow.AddHours(29));
		foreach (string kong in new[] { "gorilla", "baboon", "gibbon", "lemur" }) Game.Inventory.UnlockCharacter(kong);
		if (!Game.Backend.HasLoggedInBefore()) Game.Backend.DoFirstLoginWithoutFacebook();	// the first-login dialog's "no Facebook" button
		Engine.Run(60);
		Game.UI.Title.OnChallengeMode();
		Engine.Run(300);
	}

	[Fact]
	public void ChallengeFromTitleDataOpensWithThePlayerOnItsBase()
	{
		OpenChallenge(NewDataDir());

		Assert.Equal(GameStateDailyChallenge.ID, Game.State.CurrentStateID);
		Assert.True(Game.DailyChallengeManager.IsModeReady());
		Assert.Equal("Day 1", Game.DailyChallengeManager.CurrentChallengeName);
		Assert.True(Game.Player.IsAttached);
		Assert.Equal("tplStart", Game.Player.Node.Template.Id);
		Assert.Equal(3, Game.DailyChallengeManager.NumberOfLives);
		Assert.Empty(Engine.Errors);
	}

	// Job 25: no lives left (saved from an earlier visit to the same challenge); no ad is ready, so the coin refill.
	static void OpenChallengeWithNoLives(string dir, int coins)
	{
		OpenChallenge(dir);
		Game.Save.SetIntValue(GameSave.KeyInt.DAILY_NUM_LIVES, 0);
		Host.Quit();
		OpenChallenge(dir);
		Game.Inventory.CoinsWon(coins - Game.Inventory.TotalCoins);
	}

	[Fact]
	public void CoinsRefillTheLivesWhenNoAdIsReady()
	{
		OpenChallengeWithNoLives(NewDataDir(), 100);
		Assert.Equal(0, Game.DailyChallengeManager.NumberOfLives);

		Game.UI.ChallengeTitle.OnRetryAd();	// no ad ready: nothing happens
		Engine.Run(60);
		Assert.Equal(0, Game.DailyChallengeManager.NumberOfLives);
		Game.UI.ChallengeTitle.OnRetryCoins();
		Engine.Run(480);	// the coin tally, then its ending delay, then the hearts refill

		Assert.Equal(3, Game.DailyChallengeManager.NumberOfLives);
		Assert.Equal(75, Game.Inventory.TotalCoins);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TooFewCoinsForARefillOpenTheStore()
	{
		OpenChallengeWithNoLives(NewDataDir(), 10);

		Game.UI.ChallengeTitle.OnRetryCoins();
		Engine.Run(120);

		Assert.Equal(0, Game.DailyChallengeManager.NumberOfLives);
		Assert.Equal(10, Game.Inventory.TotalCoins);
		Assert.True(Game.UI.Purchases.IsShowing());
	}
}
