// Stand-in for Google Play billing (the store the game's own StoreManagerGooglePlay talks to). No network, no money:
// the product catalogue is what the host lists from the game's StoreSettings (AddProduct stands for the Play Console);
// a purchase always answers UserCancelled (unpaid) unless a test's own call (TestMarkNextPurchasePaid) has marked
// that product's next purchase as paid; restoring (QueryPurchases) answers with nothing owned but what a test paid
// for and the game has not consumed. Every answer comes through its callback on a later frame.
using System;
using System.Collections.Generic;
using Stubs;

namespace GooglePlayBilling
{
	public enum BillingResponse
	{
		Ok,
		UserCancelled,
		ItemUnavailable,
		ItemNotOwned,
		ServiceDisconnected
	}

	public class BillingProduct
	{
		public string productId;
		public string title;
		/// The price as the store shows it, e.g. "$0.99".
		public string price;
		/// The price as a number, e.g. 0.99.
		public float priceValue;
	}

	public class BillingPurchase
	{
		public string productId;
		public string purchaseToken;
	}

	public static class BillingClient
	{
		private static readonly Dictionary<string, BillingProduct> s_catalogue = new Dictionary<string, BillingProduct>();
		private static readonly List<BillingPurchase> s_owned = new List<BillingPurchase>();
		private static readonly HashSet<string> s_paidByTest = new HashSet<string>();
		private static bool s_connected;

		/// A test's own call: the next purchase of this product is paid (once).
		public static void TestMarkNextPurchasePaid(string productId)
		{
			s_paidByTest.Add(productId);
		}

		/// Forgets the catalogue, the connection, owned purchases and test marks (a new run or test).
		public static void Reset()
		{
			s_catalogue.Clear();
			s_owned.Clear();
			s_paidByTest.Clear();
			s_connected = false;
		}

		/// Puts a product on sale (what the Play Console holds for the game).
		public static void AddProduct(string productId, string title, string price, float priceValue)
		{
			s_catalogue[productId] = new BillingProduct { productId = productId, title = title, price = price, priceValue = priceValue };
		}

		public static void Connect(Action<bool> onConnected)
		{
			Later.Call(() =>
			{
				s_connected = true;
				onConnected(true);
			});
		}

		/// Answers with the products on sale among those asked for.
		public static void QueryProducts(IEnumerable<string> productIds, Action<BillingResponse, List<BillingProduct>> onResult)
		{
			List<string> ids = new List<string>(productIds);
			Later.Call(() =>
			{
				List<BillingProduct> found = new List<BillingProduct>();
				if (!s_connected)
				{
					onResult(BillingResponse.ServiceDisconnected, found);
					return;
				}
				foreach (string id in ids)
				{
					BillingProduct product;
					if (s_catalogue.TryGetValue(id, out product))
					{
						found.Add(product);
					}
				}
				onResult(BillingResponse.Ok, found);
			});
		}

		/// Buys a product: the purchase comes with Ok only when a test marked it paid; else UserCancelled.
		public static void Purchase(string productId, Action<BillingResponse, BillingPurchase> onResult)
		{
			Later.Call(() =>
			{
				if (!s_connected)
				{
					onResult(BillingResponse.ServiceDisconnected, null);
				}
				else if (!s_catalogue.ContainsKey(productId))
				{
					onResult(BillingResponse.ItemUnavailable, null);
				}
				else if (!s_paidByTest.Remove(productId))
				{
					onResult(BillingResponse.UserCancelled, null);
				}
				else
				{
					BillingPurchase purchase = new BillingPurchase { productId = productId, purchaseToken = Guid.NewGuid().ToString("N") };
					s_owned.Add(purchase);
					onResult(BillingResponse.Ok, purchase);
				}
			});
		}

		/// Restore: the purchases owned and not consumed.
		public static void QueryPurchases(Action<BillingResponse, List<BillingPurchase>> onResult)
		{
			Later.Call(() =>
			{
				if (!s_connected)
				{
					onResult(BillingResponse.ServiceDisconnected, new List<BillingPurchase>());
				}
				else
				{
					onResult(BillingResponse.Ok, new List<BillingPurchase>(s_owned));
				}
			});
		}

		/// Uses up a purchase (coins and other consumables), so it can be bought again.
		public static void Consume(string purchaseToken, Action<BillingResponse> onResult)
		{
			Later.Call(() =>
			{
				int removed = s_owned.RemoveAll(p => p.purchaseToken == purchaseToken);
				onResult(removed > 0 ? BillingResponse.Ok : BillingResponse.ItemNotOwned);
			});
		}
	}
}
