using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using GooglePlayBilling;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// Jobs 19-23 and 36 (store, restore, promo code, cloud gift, ads, notifications), each from the booted title the
// way a player reaches it. Purchases stay unpaid unless the test marks one paid.
[Collection("Engine")]
public class JobsStoreTests
{
	/// <summary>
	/// These are store product ids. The fake billing client marks a purchase of one of them paid
	/// only when told to.
	/// </summary>
	const string COINS = "com.torlavan.sling.coins500";
	const string EARTH = "com.torlavan.sling.themeearth";

	static void Boot() { Host.Boot(Path.Combine(Path.GetTempPath(), "jobsstore-" + Guid.NewGuid().ToString("N"))); }


	// The dialog's text (title and body) and a press of one of its buttons.
	static string DialogText() { return Field<Text>(Game.UI.Dialog, "m_title").text + "|" + Field<Text>(Game.UI.Dialog, "m_body").text; }
	/// <summary>
	/// The dialog's buttons are private fields named `m_button0`, `m_button1` and so on, so the
	/// index picks one of them.
	/// </summary>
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
		// The waiting flag is set as soon as Buy is called, and an unpaid purchase must clear it
		// within 10 frames without granting coins.
		Assert.True(Game.StoreManager.IsWaitingForStore);
		Engine.Run(10);
		Assert.False(Game.StoreManager.IsWaitingForStore);
		Assert.Equal(coins, Game.Inventory.TotalCoins);
		Assert.True(Game.UI.Purchases.IsShowing());

		// Only the next purchase of this product is marked paid, so each paid buy needs its own
		// call.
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
		// The purchase goes to the billing client directly, so the store account owns the theme
		// while the inventory does not, and only the restore can unlock it.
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

	#region 21 redeem a promo code
	// The code server, on this machine: answers each POST for the code with the item and its validation (the sum
	// the game checks, from the item, the request's time field and the code); tampered answers are one off.
	static HttpListener CodeServer(string item, Func<int, int> tamper)
	{
		// Binding port 0 lets the system pick a free port. The probe releases it so the
		// HttpListener can take it.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		HttpListener server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.Start();
		// Every web request of the game is sent to this local server until the caller resets the
		// redirect in its finally.
		UnityEngine.Networking.UnityWebRequest.Redirect = "http://127.0.0.1:" + port;
		Task.Run(async () =>
		{
			while (server.IsListening)
			{
				HttpListenerContext c;
				// The wait throws once the listener is closed, which ends the loop.
				try { c = await server.GetContextAsync(); } catch { return; }
				string body = new StreamReader(c.Request.InputStream).ReadToEnd();
				var form = System.Web.HttpUtility.ParseQueryString(body);
				string message = item + form["time"] + form["code"];
				int validation = 0;
				// For example, the message "A1" gives (65-48)+(49-48) = 18, minus (65-65) = 0 for
				// the even-indexed 'A', so the validation is 18.
				for (int i = 0; i < message.Length; i++) validation += message[i] - 48;
				for (int i = 0; i < message.Length; i += 2) validation -= message[i] - 65;
				// Only the validation is passed through `tamper`; the code and the item are sent
				// as they are.
				byte[] answer = System.Text.Encoding.UTF8.GetBytes("{\"code\":\"" + form["code"] + "\",\"item\":\"" + item + "\",\"validation\":" + tamper(validation) + "}");
				c.Response.OutputStream.Write(answer, 0, answer.Length);
				c.Response.Close();
			}
		});
		return server;
	}

	static string Redeem(InputField input, string code)
	{
		input.text = code;
		Game.UI.RedeemScreen.RedeemCode();
		// The answer comes from another thread, so real time has to pass (5 ms per try, at most
		// 600 tries) as well as frames.
		for (int i = 0; i < 600 && Game.UI.RedeemScreen.IsBusy(); i++) { Thread.Sleep(5); Engine.Frame(); }
		// The outcome is read back from the input field, which the redeem screen overwrites with
		// its result text.
		return input.text;
	}

	[Fact]
	public void RedeemCodeGrantsOnlyAValidatedAnswerAndRetriesWait()
	{
		Boot();
		int coins = Game.Inventory.TotalCoins;
		Game.UI.ShowPurchasesFromTitleScreen(true);
		Engine.Run(60);
		// The redeem screen opens after three presses on the store's secret spot.
		for (int i = 0; i < 3; i++) Game.UI.Purchases.DoSecretPress();	// the store's secret spot
		Engine.Run(60);
		Assert.True(Game.UI.RedeemScreen.IsShowing());
		InputField input = Game.UI.RedeemScreen.GetComponentInChildren<InputField>();
		bool tampered = true;
		using (HttpListener server = CodeServer(COINS, v => tampered ? v + 1 : v))
		{
			try
			{
				Assert.Equal("FAILED", Redeem(input, "ABC12"));	// codes have six characters: not sent
				// A six-character code is sent, but the tampered validation is refused.
				Assert.Equal("FAILED", Redeem(input, "ABC123"));
				Assert.Equal(coins, Game.Inventory.TotalCoins);
				// Right after a refused answer the same code is held back with "TRY LATER".
				Assert.Equal("TRY LATER", Redeem(input, "ABC123"));

				// This is 31 seconds of frames at 60 per second before the next try.
				Engine.Run(31 * 60);
				// The server reads the captured flag on each request, so from here on its answers
				// carry the correct sum.
				tampered = false;
				Assert.Equal("500 COINS", Redeem(input, "ABC123"));
				Assert.Equal(coins + 500, Game.Inventory.TotalCoins);
			}
			finally { UnityEngine.Networking.UnityWebRequest.Redirect = null; }
		}
		Assert.Empty(Engine.Errors);
	}
	#endregion

	#region 22 cloud gift
	[Fact]
	public void CloudGiftGrantedOnTheServerIsAnnouncedAddedAndAcknowledgedOnce()
	{
		string dir = Path.Combine(Path.GetTempPath(), "jobsstore-" + Guid.NewGuid().ToString("N"));
		Host.Boot(dir);
		Game.Backend.DoFirstLoginWithoutFacebook();	// the first-login dialog's "no Facebook" choice
		Engine.Run(10);
		Assert.True(Game.Backend.IsConnected());
		string customId = PlayFabServer.Current.CustomId;
		int coins = Game.Inventory.TotalCoins;
		Host.Quit();

		// while the app is closed the server grants a gift to the player's account (the server outlives the app)
		Action server = null;
		server = () =>
		{
			Engine.Resetting -= server;
			PlayFabServer.Account account = PlayFabServer.CreateAccount("custom:" + customId);
			account.CustomId = customId;
			// The server balance already includes the gift; the gifts entry only describes it for
			// the announcement.
			account.VirtualCurrency["cn"] = coins + 250;
			account.UserData["gifts"] = "{\"description\":\"A present\",\"balances\":{\"cn\":250}}";
		};
		Engine.Resetting += server;
		Host.Boot(dir);
		Engine.Run(120);

		Assert.Equal(coins + 250, Game.Inventory.TotalCoins);
		Assert.True(Game.UI.Dialog.IsShowingDialog());
		Assert.Contains("A present", DialogText());
		Assert.Contains("250", DialogText());
		PressDialog(0);
		Engine.Run(120);
		// Acknowledging clears the pending gift, and the total stays at coins + 250, so the gift
		// is not added a second time.
		Assert.Null(Game.Inventory.GetPendingGift());
		Assert.False(Game.UI.Dialog.IsShowingDialog());
		Assert.Equal(coins + 250, Game.Inventory.TotalCoins);
		Assert.Empty(Engine.Errors);
	}
	#endregion

	#region 23 ads
	// No ad is ever ready: a run long enough for an end-of-run offer ends without the offer of coins for an ad (another
	// is made instead), and the results lead back to the title with the run's coins only.
	[Fact]
	public void WithNoAdReadyARunEndsWithoutTheAdOfferAndGrantsOnlyItsCoins()
	{
		Boot();
		int coins = Game.Inventory.TotalCoins;
		Assert.True(RunUntil(JobsRunTests.OnStartNode));
		JobsRunTests.Climb(1);
		Game.Stats.AdjustStat("sessions", 2f, true);	// a player past the first runs and the first Lucky Sling
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("firstPrizeWheel");
		while (Game.State.Score.Distance <= 40) JobsRunTests.Climb(1);
		JobsRunTests.Fall();
		Engine.Run(60 * 12);
		Assert.NotEqual("coinsForAd", Game.Offers.GetCurrentOffer().Id);

		int sessionCoins = Game.Inventory.SessionCoins;
		JobsRunTests.Results.OnClickedRetry();
		Assert.True(RunUntil(() => !JobsRunTests.Results.IsShowing() && Game.UI.Title.IsShowing()));
		Assert.False(Game.AdManager.IsShowingRewardedVideo());
		Assert.Equal(coins + sessionCoins, Game.Inventory.TotalCoins);
		Assert.Empty(Engine.Errors);
	}
	#endregion

	#region 36 notifications
	[Fact]
	public void LeavingTheAppSchedulesTheDailyChallengeRolloverReminderOnlyOnceAccepted()
	{
		Boot();
		// These four unlocks plus the starting kong make five.
		foreach (string id in new[] { "custom0", "custom1", "custom2", "custom3" }) Game.Inventory.UnlockCharacter(id);	// five kongs: the daily challenge is open
		DateTime rollover = DateTime.Today.AddDays(3).AddHours(12);
		// The end time is in milliseconds since the Unix epoch, and the next challenge ends one
		// day (86400000 ms) after the current one.
		long endTime = (long)(rollover.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
		PlayFabServer.TitleData["dailyChallenge"] = "{\"seed\":7,\"scoreTarget\":\"daily7\",\"cats\":[\"basic\"],\"endTime\":" + endTime + "}";
		PlayFabServer.TitleData["dailyChallengeNext"] = "{\"seed\":8,\"scoreTarget\":\"daily8\",\"endTime\":" + (endTime + 86400000L) + "}";
		Game.Backend.DoFirstLoginWithoutFacebook();
		Engine.Run(10);

		// Losing focus is when the notifications are scheduled.
		Engine.Focus(false);	// left without the player's consent: nothing scheduled
		Engine.Focus(true);
		Assert.Empty(Prime31.EtceteraAndroid.Notifications);

		// The permission is granted first so that the option can reach ACCEPTED.
		Prime31.EtceteraAndroid.TestGrantPermission("android.permission.POST_NOTIFICATIONS");
		Game.UI.Title.OnOptions();
		Engine.Run(60);
		Field<Slider>(Game.UI.Options, "m_notificationsToggle").value = 1;
		Game.UI.Options.OnChangeNotifications();
		Assert.Equal(GameSave.NotificationState.ACCEPTED, Game.Save.GetNotificationState());
		Engine.Focus(false);

		Prime31.AndroidNotificationConfiguration rolloverNote = System.Linq.Enumerable.Single(Prime31.EtceteraAndroid.Notifications.Values, n => n.requestCode == NotificationDefines.NOTIFY_ID_DAILY_CHALLENGE_ROLLOVER);
		// The ±60 s band absorbs the time that passes between computing `rollover` here and the
		// scheduling.
		Assert.InRange(rolloverNote.secondsFromNow, (long)(rollover - DateTime.Now).TotalSeconds - 60, (long)(rollover - DateTime.Now).TotalSeconds + 60);
		Assert.Empty(Engine.Errors);
	}
	#endregion
}
