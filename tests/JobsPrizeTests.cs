using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Jobs 8 (end-of-run offer), 9 (Lucky Sling), 10 (Pachinko), from the booted title.
[Collection("Engine")]
public class JobsPrizeTests
{
	static string NewDataDir() { return Path.Combine(Path.GetTempPath(), "jobsprize-" + Guid.NewGuid().ToString("N")); }

	static T Field<T>(object o, string name) { return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o); }

	// A player past the first runs and the first Lucky Sling ends a run of 50 m with 20 coins: the results come up and
	// show the run's offer (the content's one: the coin pack).
	static UIResults EndRunWithOffer()
	{
		Host.Boot(NewDataDir());
		Game.Stats.AdjustStat("sessions", 2f, true);
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("firstPrizeWheel");
		Game.State.Score.InitSession();
		Game.State.Score.SetHeight(50f);
		Game.Inventory.AddSessionCoins(20);
		Game.UI.ShowResults();
		Engine.Run(60 * 12);
		return Field<UIResults>(Game.UI, "m_results");
	}

	[Fact]
	public void Job8_PaidCoinPackOfferAtTheEndOfARunAddsItsCoins()
	{
		UIResults results = EndRunWithOffer();
		Assert.Equal("coinPackOffer", Game.Offers.GetCurrentOffer().Id);
		int before = Game.Inventory.TotalCoins;
		GooglePlayBilling.BillingClient.TestMarkNextPurchasePaid("com.torlavan.sling.coins500");

		results.OnClickedOffer();
		Engine.Run(60 * 3);

		Assert.Equal(before + 500, Game.Inventory.TotalCoins);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void Job8_UnpaidCoinPackOfferGrantsNothing()
	{
		UIResults results = EndRunWithOffer();
		int before = Game.Inventory.TotalCoins;

		results.OnClickedOffer();
		Engine.Run(60 * 3);

		Assert.Equal(before, Game.Inventory.TotalCoins);
		Assert.False(Game.Offers.IsCurrentOfferCompleted);
	}

	// From the title the player opens the prize machine (the prizes button) and waits for the screen.
	static void OpenPachinko()
	{
		Game.UI.Title.OnPachinko();
		Engine.Run(60 * 2);
	}

	[Fact]
	public void Job10_PachinkoWithoutEnoughCoinsOpensTheStore()
	{
		Host.Boot(NewDataDir());
		Game.Inventory.SpendCoins(Game.Inventory.TotalCoins - 1);
		OpenPachinko();

		Game.UI.Pachinko.OnClickPlay();
		Engine.Run(60 * 2);

		Assert.True(Game.UI.Purchases.IsShowing());
		Assert.Equal(1, Game.Inventory.TotalCoins);
	}
}
