using System.Collections.Generic;
using GooglePlayBilling;
using UnityEngine;

/// <summary>
/// The store on Google Play: sells the products StoreSettings lists for the "google" SKU through Google Play billing.
/// Loading connects, asks for the products (their store titles and prices) and hands any paid coin purchase that was
/// never used up to the game. A bought coin pack is used up (consumed) before it is granted, so it is granted once;
/// other products stay owned and come back through RestorePurchases. Any answer but a paid purchase ends in the
/// game's failure path (IAPState.Failed) and grants nothing.
/// </summary>
public class StoreManagerGooglePlay : StoreManager
{
	private readonly Dictionary<string, BillingProduct> m_products = new Dictionary<string, BillingProduct>();

	private StoreSettings.Product[] SettingsProducts
	{
		// With no settings asset no product ids are asked for, so nothing can be bought.
		get { return m_storeSettings != null ? m_storeSettings.GetProducts(SKUDefines.ANDROID_GOOGLE) : new StoreSettings.Product[0]; }
	}

	protected override void Load()
	{
		m_state = StoreState.LOADING;
		BillingClient.Connect(OnConnected);
	}

	private void OnConnected(bool connected)
	{
		if (!connected)
		{
			OnLoadFailed();
			return;
		}
		List<string> ids = new List<string>();
		foreach (StoreSettings.Product p in SettingsProducts)
		{
			ids.Add(p.m_productId);
		}
		BillingClient.QueryProducts(ids, OnProductsLoaded);
	}

	private void OnProductsLoaded(BillingResponse response, List<BillingProduct> products)
	{
		if (response != BillingResponse.Ok)
		{
			OnLoadFailed();
			return;
		}
		m_products.Clear();
		foreach (BillingProduct p in products)
		{
			m_products[p.productId] = p;
		}
		// Ready is set and announced before the unconsumed purchases are asked for, so their
		// grants come to a loaded store.
		m_state = StoreState.READY;
		OnStoreLoaded(true);
		BillingClient.QueryPurchases(OnUnconsumedPurchases);
	}

	private void OnLoadFailed()
	{
		m_state = StoreState.NOT_SUPPORTED;
		OnStoreLoaded(false);
	}

	/// A coin pack paid for but never used up (the game stopped before granting it) is granted now.
	private void OnUnconsumedPurchases(BillingResponse response, List<BillingPurchase> purchases)
	{
		if (response != BillingResponse.Ok)
		{
			return;
		}
		foreach (BillingPurchase purchase in purchases)
		{
			if (IsConsumable(purchase.productId))
			{
				string productId = purchase.productId;
				// Granted only once the consume succeeds; a failed consume leaves the purchase to
				// be found and granted on a later load.
				BillingClient.Consume(purchase.purchaseToken, r =>
				{
					if (r == BillingResponse.Ok)
					{
						ReconcileStoreItem(productId);
					}
				});
			}
		}
	}

	public override bool PlatformBuyItem(string productId)
	{
		if (!m_products.ContainsKey(productId))
		{
			// Only products the store returned can be bought; false means no purchase was started.
			return false;
		}
		BillingClient.Purchase(productId, (response, purchase) => OnPurchaseAnswered(productId, response, purchase));
		return true;
	}

	private void OnPurchaseAnswered(string productId, BillingResponse response, BillingPurchase purchase)
	{
		if (response != BillingResponse.Ok || purchase == null)
		{
			Debug.Log("StoreManagerGooglePlay: purchase of " + productId + " not paid: " + response);
			ProductBuyComplete(IAPState.Failed, productId);
		}
		else if (IsConsumable(productId))
		{
			// A consume that fails reports Failed although paid; the purchase stays unconsumed and
			// is granted on the next load.
			BillingClient.Consume(purchase.purchaseToken, r => ProductBuyComplete(r == BillingResponse.Ok ? IAPState.Purchased : IAPState.Failed, productId));
		}
		else
		{
			ProductBuyComplete(IAPState.Purchased, productId);
		}
	}

	internal override void RestorePurchases()
	{
		if (m_state != StoreState.READY)
		{
			NativeUtils.ShowMessage(StringTable.GetString("GAME/BUY_FAIL_TITLE"), StringTable.GetString("GAME/BUY_FAIL_MSG"));
			return;
		}
		m_waitingForStore = true;
		BillingClient.QueryPurchases(OnRestoreAnswered);
	}

	private void OnRestoreAnswered(BillingResponse response, List<BillingPurchase> purchases)
	{
		if (response == BillingResponse.Ok)
		{
			foreach (BillingPurchase purchase in purchases)
			{
				if (!IsConsumable(purchase.productId))
				{
					ProductBuyComplete(IAPState.Restored, purchase.productId);
				}
			}
			// Coin packs among them are not restored but consumed and granted.
			OnUnconsumedPurchases(response, purchases);
		}
		// Cleared whatever the response, so an error does not leave the game waiting.
		m_waitingForStore = false;
	}

	private bool IsConsumable(string productId)
	{
		StoreSettings.Product p = m_storeSettings != null ? m_storeSettings.GetProduct(SKUDefines.ANDROID_GOOGLE, productId) : null;
		return p != null && p.m_consumable;
	}

	public override string GetProductPriceById(string productId)
	{
		BillingProduct p;
		if (productId != null && m_products.TryGetValue(productId, out p))
		{
			return p.price;
		}
		// Empty once loaded for a product the store did not return; UNKNOWN_PRICE while not loaded
		// or failed.
		return m_state == StoreState.READY ? string.Empty : UNKNOWN_PRICE;
	}

	public override float GetProductValueById(string productId)
	{
		BillingProduct p;
		return productId != null && m_products.TryGetValue(productId, out p) ? p.priceValue : 0f;
	}

	public override string GetProductTitleById(string product)
	{
		BillingProduct p;
		return product != null && m_products.TryGetValue(product, out p) ? p.title : null;
	}
}
