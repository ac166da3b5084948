/*
 * These tests cover ServerCurrency. ModifyBalance changes the local balance and adds to an
 * unsynced amount, OnBalanceSyncRequest hands that amount over to send, and OnBalanceSyncResponse
 * merges the server's balance or, on null, keeps the amount to send again. Save and Load keep both
 * values under the currency code.
 */
using System;
using Xunit;

// ServerCurrency: a balance changed on the device and kept in step with the server's.
public class ServerCurrencyTests
{
	/// <summary>
	/// A Guid makes each currency code unique, so saved balances from other tests never load.
	/// </summary>
	static string NewCode() { return "t" + Guid.NewGuid().ToString("N"); }

	[Fact]
	public void BalanceAndUnsentChangesSurviveSaveAndLoadThenTheServerConfirms()
	{
		string code = NewCode();
		ServerCurrency coins = ServerCurrency.Load(code, 150);
		// With a threshold of 10, a change of 6 is unsynced but not yet due, and 6 + 4 reaches the
		// threshold.
		coins.SetSyncThreshold(10);

		coins.ModifyBalance(6, "session");
		Assert.Equal(156, coins.Balance);
		Assert.True(coins.HasUnsynced());
		Assert.False(coins.NeedsToSync());
		coins.ModifyBalance(4, "session");
		Assert.True(coins.NeedsToSync());

		// The request returns the whole unsynced 10 and clears it.
		Assert.Equal(10, coins.OnBalanceSyncRequest());
		Assert.False(coins.HasUnsynced());
		coins.ModifyBalance(-3, "session");
		coins.Save();

		ServerCurrency loaded = ServerCurrency.Load(code, 0);
		// 150 + 6 + 4 − 3 = 157.
		Assert.Equal(157, loaded.Balance);
		Assert.True(loaded.HasUnsynced());		// what was on its way is sent again after a restart
		// The 10 in flight plus the later −3 gives 7 to send after the restart.
		Assert.Equal(7, loaded.OnBalanceSyncRequest());

		coins.OnBalanceSyncResponse(new BackendManager.TransactionResult { VirtualCurrency = code, BalanceChange = 10, Balance = 165 });
		// 165 from the server plus the −3 made since the request gives 162.
		Assert.Equal(162, coins.Balance);		// the server's balance and the change made since
		Assert.Equal(162, ServerCurrency.Load(code, 0).Balance);
	}

	[Fact]
	public void FailedSyncKeepsTheAmountToSendAgain()
	{
		ServerCurrency revives = ServerCurrency.Load(NewCode(), 0);
		revives.ModifyBalance(2, "pachinko");
		revives.OnBalanceSyncRequest();

		// A null response counts as a failed sync.
		revives.OnBalanceSyncResponse(null);
		Assert.Equal(2, revives.Balance);
		Assert.True(revives.NeedsToSync());
		Assert.Equal(2, revives.OnBalanceSyncRequest());
	}

	[Fact]
	public void LoginTakesTheServerBalanceAndDropsLocalChangesOnlyWhenAsked()
	{
		ServerCurrency kept = ServerCurrency.Load(NewCode(), 0);
		kept.ModifyBalance(5, "session");
		// When false is passed, the local +5 is kept on top of the server's 100, giving 105.
		kept.OnInitialSync(100, false);
		Assert.Equal(105, kept.Balance);

		ServerCurrency cleared = ServerCurrency.Load(NewCode(), 0);
		cleared.ModifyBalance(5, "session");
		cleared.OnInitialSync(100, true);
		Assert.Equal(100, cleared.Balance);
		Assert.False(cleared.HasUnsynced());
	}
}
