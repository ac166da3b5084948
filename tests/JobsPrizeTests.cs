using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// Jobs 8 (end-of-run offer), 9 (Lucky Sling), 10 (Pachinko), from the booted title.
[Collection("Engine")]
public class JobsPrizeTests
{

	// A player past the first runs and the first Lucky Sling ends a run of 50 m with 20 coins: the results come up and
	// show the run's offer (the content's one: the coin pack).
	static UIResults EndRunWithOffer()
	{
		Host.Boot(NewDataDir());
		// With two sessions and the first prize wheel seen, the results show a store offer instead
		// of the first-run flow.
		Game.Stats.AdjustStat("sessions", 2f, true);
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("firstPrizeWheel");
		Game.State.Score.InitSession();
		Game.State.Score.SetHeight(50f);
		Game.Inventory.AddSessionCoins(20);
		Game.UI.ShowResults();
		// Twelve seconds let the results and their offer finish coming up.
		Engine.Run(60 * 12);
		return Field<UIResults>(Game.UI, "m_results");
	}

	[Fact]
	public void Job8_CoinPackOfferAtTheEndOfARunGrantsNothingUnpaidThenAddsItsCoinsPaid()
	{
		UIResults results = EndRunWithOffer();
		Assert.Equal("coinPackOffer", Game.Offers.GetCurrentOffer().Id);
		int before = Game.Inventory.TotalCoins;

		results.OnClickedOffer();
		Engine.Run(60 * 3);
		// An unpaid store answer leaves the coins and the offer untouched.
		Assert.Equal(before, Game.Inventory.TotalCoins);
		Assert.False(Game.Offers.IsCurrentOfferCompleted);

		GooglePlayBilling.BillingClient.TestMarkNextPurchasePaid("com.torlavan.sling.coins500");
		results.OnClickedOffer();
		Engine.Run(60 * 3);

		Assert.Equal(before + 500, Game.Inventory.TotalCoins);
		Assert.Empty(Engine.Errors);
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
		// This leaves exactly one coin, below any play cost.
		Game.Inventory.SpendCoins(Game.Inventory.TotalCoins - 1);
		OpenPachinko();

		Game.UI.Pachinko.OnClickPlay();
		Engine.Run(60 * 2);

		Assert.True(Game.UI.Purchases.IsShowing());
		// The play spent nothing, so the one coin is still there.
		Assert.Equal(1, Game.Inventory.TotalCoins);
	}


	// The slings a player tries on the prize machine (sideways pixels a step): straight, left, right, a little left, a
	// little right; each leads the kong into a slot of its own.
	static readonly float[] PACHINKO_SLINGS = { 0f, -30f, 30f, -3f, 3f };

	static string[] RackPrizes()
	{
		string[] prizes = new string[5];
		for (int i = 0; i < prizes.Length; i++) prizes[i] = Game.Offers.GetPrize(i);
		return prizes;
	}

	// Each play lands in the slot its sling leads to and wins what it held; the first kong won, equipped, comes back to
	// the title with its name (other plays go back with the back button). The rack emptied, the button hurries new
	// prizes: it spends its cost and fills the rack again.
	[Fact]
	public void Job10_PachinkoPlaysWinTheSlotsTheSlingsLeadTo_AKongWonIsEquipped_AnEmptyRackIsHurried()
	{
		// Seeded before the boot, so the rack filled at start-up is the same each run.
		UnityEngine.Random.InitState(1);	// the same prizes each run
		Host.Boot(NewDataDir());
		OpenPachinko();
		string equipped = null;
		foreach (float sideways in PACHINKO_SLINGS)
		{
			string[] held = RackPrizes();
			Game.UI.Pachinko.OnClickPlay();
			Assert.True(RunUntil(() => Game.State.IsReady && Game.Player != null && Game.Player.IsAttached, 60 * 10));	// the spend tallied, the kong on the start node
			Engine.Run(120);	// the camera settles over the machine
			Sling(sideways);
			Assert.True(RunUntil(() => Game.State.CurrentState.Finished, 60 * 5));
			Engine.Run(60 * 4);
			Assert.True(Field<RectTransform>(Game.UI.Pachinko, "m_resultsPanel").gameObject.activeSelf);

			// Only a prize that was won leaves the rack, so the slot won is the one whose prize is
			// gone.
			int slot = Array.FindIndex(held, prize => !RackPrizes().Contains(prize));	// a slot's prize won leaves the rack
			Assert.True(slot >= 0);
			Assert.Contains(Game.Offers.RecentPrizeUnlock, held[slot]);	// and is the prize shown (a hat shows its kong)
			Assert.Equal("You won!", Field<Text>(Game.UI.Pachinko, "m_resultText").text);
			// Only the first kong won is equipped; the other plays leave through the back button.
			if (equipped == null && Game.Offers.RecentPrizeIsCharacter)
			{
				equipped = Game.Offers.RecentPrizeUnlock;
				Assert.True(Game.Inventory.IsCharacterUnlocked(equipped));
				Game.UI.Pachinko.OnEquipCharacter();
				Assert.True(RunUntil(() => Game.State.NormalMode && Game.UI.Title.gameObject.activeInHierarchy, 60 * 5));
				Engine.Run(60);
				Assert.Equal(StringTable.Localise(Game.Entities.GetTemplate<CharacterTemplate>("character", equipped).DisplayName), Game.UI.Title.CharacterName.text);
			}
			else
			{
				Game.UI.PachinkoBack();	// the back button: to the title
				Engine.Run(60 * 3);
			}
			OpenPachinko();
		}
		Assert.NotNull(equipped);
		Assert.Equal(0, Game.Offers.NumPrizesAvailable);
		// Once the rack is empty, the play button shows the hurry cost.
		Assert.Equal(Game.Offers.PachinkoHurryCost.ToString(), Field<Text>(Game.UI.Pachinko, "m_pachinkoCost").text);

		int coins = Game.Inventory.TotalCoins;
		Game.UI.Pachinko.OnClickPlay();
		Engine.Run(60 * 2);
		Assert.Equal(coins - Game.Offers.PachinkoHurryCost, Game.Inventory.TotalCoins);
		Assert.Equal(5, Game.Offers.NumPrizesAvailable);
		Assert.Equal(Game.Offers.PachinkoCost.ToString(), Field<Text>(Game.UI.Pachinko, "m_pachinkoCost").text);	// the play button again
		Assert.Empty(Engine.Errors);
	}

	// A new player's second retry (two runs: two nodes up, then a sling aside) leads to the Lucky Sling, the kong hanging
	// on its start node: slung to the launch node, the wheel spins; slung into the wheel, the kong grabs a prize node and
	// wins its coins, then drops back onto the title's start node with no run counted. The second run's results showed a
	// gameplay tip; the next run's show the next Lucky Sling's time.
	[Fact]
	public void Job9_LuckySlingAfterTheSecondRunWinsTheCoinsOfTheWheelNodeGrabbed()
	{
		Host.Boot(NewDataDir());
		Assert.True(RunUntil(JobsRunTests.OnStartNode));
		// Two runs, each retried: the second retry is the one that leads to the Lucky Sling.
		for (int run = 0; run < 2; run++)
		{
			JobsRunTests.Climb(2);
			JobsRunTests.Fall();
			Engine.Run(300);
			if (run == 1) Assert.True(RunUntil(() => Game.Offers.HasCurrentOffer()) && Game.Offers.GetCurrentOffer().Id == "gameplayTip");
			JobsRunTests.Results.OnClickedRetry();
			Assert.True(RunUntil(JobsRunTests.OnStartNode));
		}
		Assert.True(Game.State.PrizeWheelMode);
		int coins = Game.Inventory.TotalCoins;

		Sling();
		Assert.True(RunUntil(() => Game.Player.IsAttached, 120));	// on the launch node: the wheel spins up
		Engine.Run(60);
		Sling();
		Assert.True(RunUntil(() => Game.Player.IsAttached, 120));
		int won = Game.Level.PrizeSpinner.GetPrizeCoinsAmount();
		// Sling throwing here shows the kong cannot be pulled off the won node.
		Assert.ThrowsAny<Exception>(() => Sling());	// the won node holds the kong: no pulling it off before the prize

		Assert.True(won >= 75);
		Assert.Equal(coins + won, Game.Inventory.TotalCoins);
		Assert.Equal(1f, Game.Stats.GetStatPersistent("luckySessions"));
		Assert.True(RunUntil(() => Game.State.NormalMode && JobsRunTests.OnStartNode(), 60 * 15));
		Engine.Run(120);
		Assert.True(JobsRunTests.OnStartNode());
		Assert.False(JobsRunTests.Results.IsShowing());
		// The Lucky Sling counts as a lucky session, not a run, so sessions stays at 2.
		Assert.Equal(2f, Game.Stats.GetStatPersistent("sessions"));

		JobsRunTests.Climb(2);
		JobsRunTests.Fall();
		Assert.True(RunUntil(() => Game.Offers.HasCurrentOffer()));
		Assert.Equal("luckySlingTime", Game.Offers.GetCurrentOffer().Id);
		Assert.Equal("Next lucky sling", Field<Text>(Field<UIOffer>(JobsRunTests.Results, "m_offerButton"), "m_textOfferText").text);
		Assert.Empty(Engine.Errors);
	}
}
