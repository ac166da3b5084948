using System;
using System.IO;
using System.Reflection;
using GooglePlayBilling;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 19-23 and 36 (store, restore, promo code, cloud gift, ads, notifications), each from the booted title the
// way a player reaches it. Purchases stay unpaid unless the test marks one paid.
[Collection("Engine")]
public class JobsStoreTests
{
	const string COINS = "com.torlavan.sling.coins500";
	const string EARTH = "com.torlavan.sling.earth";

	static void Boot() { Host.Boot(Path.Combine(Path.GetTempPath(), "jobsstore-" + Guid.NewGuid().ToString("N"))); }

	static T Field<T>(object o, string name) { return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o); }

	// The dialog's text (title and body) and a press of one of its buttons.
	static string DialogText() { return Field<Text>(Game.UI.Dialog, "m_title").text + "|" + Field<Text>(Game.UI.Dialog, "m_body").text; }
	static void PressDialog(int button) { Field<Button>(Game.UI.Dialog, "m_button" + button).onClick.Invoke(); }

	#region 19 buy coins
	[Fact]
	public void BuyCoinsUnpaidGrantsNothingAndAPaidPurchaseIsGrantedOnce()
	{
		Boot();
		int coins = Game.Inventory.TotalCoins;
		Game.UI.ShowPurchasesFromTitleScreen(true);	// the title's coin button
		Engine.Run(60);
		Assert.True(Game.UI.Purchases.IsShowing());
		UICoinBuy tile = Game.UI.Purchases.GetComponentInChildren<UICoinBuy>();
		Assert.Equal("$0.99", tile.transform.Find("price").GetComponent<Text>().text);

		tile.Buy();
		Assert.True(Game.StoreManager.IsWaitingForStore);
		Engine.Run(10);
		Assert.False(Game.StoreManager.IsWaitingForStore);
		Assert.Equal(coins, Game.Inventory.TotalCoins);
		Assert.True(Game.UI.Purchases.IsShowing());

		BillingClient.TestMarkNextPurchasePaid(COINS);
		tile.Buy();
		Engine.Run(120);
		Assert.Equal(coins + 500, Game.Inventory.TotalCoins);
		Assert.False(Game.UI.Purchases.IsShowing());	// a completed offer closes the store
		Assert.True(Game.UI.Title.IsShowing());
		Assert.Empty(Engine.Errors);
	}
	#endregion

	#region 20 restore purchases
	[Fact]
	public void RestoreReappliesAThemeOwnedOnTheStoreAccountAndSaysSo()
	{
		Boot();
		Assert.False(Game.Inventory.IsThemeUnlocked("themeEarth"));
		BillingClient.TestMarkNextPurchasePaid(EARTH);	// bought on another install: the store account owns it
		BillingClient.Purchase(EARTH, (r, p) => { });
		Engine.Run(2);

		Game.UI.Options.OnClickedRestorePurchases();
		Engine.Run(30);
		Assert.True(Game.Inventory.IsThemeUnlocked("themeEarth"));
		Assert.True(Game.UI.Dialog.IsShowingDialog());
		Assert.StartsWith("Restore complete|", DialogText());
		Assert.Empty(Engine.Errors);
	}
	#endregion
}
