/*
 * These tests load a StoreManagerGooglePlay from two products listed in settings JSON and register
 * them with the BillingClient. Each purchase is driven by BuyItem followed by a few frames, and
 * every answer is recorded from OnProductPurchased. The tests check consumable against
 * non-consumable restores and purchases refused before the store is ready.
 */
using System.Collections.Generic;
using GooglePlayBilling;
using UnityEngine;
using Xunit;

// Buying through the game's StoreManager over the Google Play billing stand-in, which answers unpaid unless the
// test's own call marks a purchase paid.
[Collection("Engine")]
public class StoreTests
{
	const string COINS = "com.test.coins";
	const string THEME = "com.test.theme";

	static StoreManager Load(List<(bool paid, string id)> answers)
	{
		Engine.Reset();
		StoreSettings settings = new StoreSettings();
		// The coins product is consumable and the theme is not, which decides what a restore
		// reports.
		JsonUtility.FromJsonOverwrite("{\"m_skus\":[{\"m_sku\":\"" + SKUDefines.ANDROID_GOOGLE + "\",\"m_products\":["
			+ "{\"m_productId\":\"" + COINS + "\",\"m_price\":\"$0.99\",\"m_consumable\":true},{\"m_productId\":\"" + THEME + "\"}]}]}", settings);
		foreach (StoreSettings.Product p in settings.GetProducts(SKUDefines.ANDROID_GOOGLE))
			BillingClient.AddProduct(p.m_productId, p.m_title, p.m_price, p.m_priceValue);	// the Play Console's listing, as the host makes it
		StoreManager store = new StoreManagerGooglePlay();
		store.Init(settings);
		// Purchase answers are collected in the order they arrive.
		store.OnProductPurchased += (paid, id) => answers.Add((paid, id));
		// UpdateStore queries the products, and three frames let that query finish before IsReady.
		store.UpdateStore();
		Engine.Run(3);
		Assert.True(store.IsReady());
		return store;
	}

	static void Buy(StoreManager store, string id)
	{
		store.BuyItem(id);
		// IsWaitingForStore holds between the request and the store's answer.
		Assert.True(store.IsWaitingForStore);
		Engine.Run(3);
		Assert.False(store.IsWaitingForStore);
	}

	[Fact]
	public void PaidCoinPackIsGrantedOnceAndPaidThemeIsRestoredNotRegranted()
	{
		var answers = new List<(bool, string)>();
		var restored = new List<string>();
		StoreManager store = Load(answers);
		store.OnProductRestored += restored.Add;
		int reconciled = 0;
		store.OnReconcileStoreItem += id => reconciled++;

		BillingClient.TestMarkNextPurchasePaid(COINS);
		Buy(store, COINS);
		Buy(store, COINS);	// the mark paid for one purchase only
		Assert.Equal(new[] { (true, COINS), (false, COINS) }, answers);

		BillingClient.TestMarkNextPurchasePaid(THEME);
		Buy(store, THEME);
		// A restore reports only the theme, because it is not consumable.
		store.RestorePurchases();
		Engine.Run(3);
		Assert.Equal(new[] { (true, COINS), (false, COINS), (true, THEME) }, answers);
		Assert.Equal(new[] { THEME }, restored);	// the coins were used up: never granted again
		// No reconcile event fires during these purchases and the restore.
		Assert.Equal(0, reconciled);
	}

	[Fact]
	public void BuyingBeforeTheStoreLoadsOrAnUnlistedProductFails()
	{
		var answers = new List<(bool, string)>();
		StoreManager store = Load(answers);
		// An unlisted product has an empty price, and buying it never starts a wait.
		Assert.Equal(string.Empty, store.GetProductPriceById("com.test.unlisted"));
		store.BuyItem("com.test.unlisted");
		Assert.False(store.IsWaitingForStore);

		StoreManager notLoaded = new StoreManagerGooglePlay();
		notLoaded.Init(new StoreSettings());
		// Before any store query, a listed product's price reads "---".
		Assert.Equal("---", notLoaded.GetProductPriceById(COINS));
		notLoaded.BuyItem(COINS);
		Assert.False(notLoaded.IsWaitingForStore);
		Engine.Run(3);
		// Neither refused purchase produces an answer.
		Assert.Empty(answers);
	}
}
