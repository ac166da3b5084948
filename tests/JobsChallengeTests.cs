using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// The daily challenge (jobs 24, 25): the challenge arrives in PlayFab title data put there by the test, the player
// owns five kongs and signs in to the cloud without Facebook, then opens the challenge from the title.
// Its friends leaderboard, friend challenges and Facebook login (jobs 26-28): the player's Facebook friends and their
// times are accounts on the PlayFab stand-in put there by the test, and the test itself puts the player's Facebook
// account on the device.
[Collection("Engine")]
public class JobsChallengeTests
{
	/// <summary>
	/// Title data for one day: the score target is "daily" plus the seed, so seed 1 names BOARD;
	/// the end time is in Unix milliseconds.
	/// </summary>
	static string Challenge(int seed, DateTime end)
	{
		long ms = (long)(end - DateTime.UnixEpoch).TotalMilliseconds;
		return "{\"seed\":" + seed + ",\"distance\":30,\"scoreTarget\":\"daily" + seed + "\",\"endTime\":" + ms
			+ ",\"cats\":[\"basic\"],\"nameLocal\":[\"en\",\"Day " + seed + "\"]}";
	}

	// Boots (again, in dir), with today's and tomorrow's challenge on the server (tomorrow's ending in nextHours),
	// signs in and opens the challenge.
	static void OpenChallenge(string dir, int nextHours = 29, int day = 1)
	{
		Host.Boot(dir);
		// Today's challenge ends in 5 hours; a negative nextHours puts tomorrow's end in the past,
		// and the fetch then fails.
		PlayFabServer.TitleData["dailyChallenge"] = Challenge(day, DateTime.UtcNow.AddHours(5));
		PlayFabServer.TitleData["dailyChallengeNext"] = Challenge(day + 1, DateTime.UtcNow.AddHours(nextHours));
		// With the default monkey these make the five kongs the challenge needs.
		foreach (string kong in new[] { "gorilla", "baboon", "gibbon", "lemur" }) Game.Inventory.UnlockCharacter(kong);
		if (!Game.Backend.HasLoggedInBefore()) Game.Backend.DoFirstLoginWithoutFacebook();	// the first-login dialog's "no Facebook" button
		// Engine.Run counts frames at 60 a second, so 60 is one second and 60 * 60 a minute.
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

	// The server's data is broken (tomorrow's challenge already over): the fetch fails; once it is fixed, a minute on,
	// closing the error fetches the challenge again.
	[Fact]
	public void AFailedFetchLoadsTheChallengeOnceTheServerIsFixed()
	{
		OpenChallenge(NewDataDir(), -1);
		UILeaderboard board = Game.UI.ChallengeTitle.Leaderboard;
		// The error key in the board's private field is what shows the fetch failed.
		Assert.Equal("GAME/DAILY_FETCH_ERROR", Field<string>(board, "m_currentError"));
		Assert.False(Game.DailyChallengeManager.IsModeReady());

		PlayFabServer.TitleData["dailyChallengeNext"] = Challenge(2, DateTime.UtcNow.AddHours(29));
		Engine.Run(60 * 60);
		board.OnPressCloseError();
		Engine.Run(120);

		Assert.True(Game.DailyChallengeManager.IsModeReady());
		Assert.Equal("Day 1", Game.DailyChallengeManager.CurrentChallengeName);
		// After the retry succeeds, the board must have left its busy state.
		Assert.NotEqual("BUSY", Get(board, "m_state").ToString());
	}

	// A straight sling: the kong flies up to the next node and grabs it.
	static void Sling()
	{
		Play.Sling();
		// 240 frames, four seconds, for the kong to reach and grab the next node.
		Assert.True(RunUntil(() => Game.Player.IsAttached, 240));
	}

	static void ClimbToTheFinish()
	{
		for (int nodes = 0; Game.Player.Node.Template.Id != "tplFinish"; nodes++)
		{
			// Fails after 30 slings instead of hanging on a climb that never reaches the finish.
			Assert.True(nodes < 30, "no finish after 30 nodes");
			Sling();
		}
	}

	// Job 24: the player climbs from the base to the finish: a life while the run lasts, then the day's star and the
	// run's time as the best, which the server keeps over a slower one from earlier today (the board ranks the lowest first).
	[Fact]
	public void ChallengeRunToTheFinishUsesALifeAndWinsTheStarAndBestTime()
	{
		OpenChallenge(NewDataDir());
		Game.UI.ChallengeTitle.Leaderboard.OnPressShowGeneralInfo();	// the info panel the tutorial ends on, closed
		Game.UI.ChallengeTitle.Leaderboard.OnPressCloseGeneralInfo();
		// An earlier, slower 60 s time on the server; the run's best must replace it.
		PlayFabServer.Current.Statistics[BOARD] = (int)Score(60000, 0);
		Engine.Run(60);

		Sling();
		Assert.True(Game.State.IsPlaying);
		// The first sling starts the run and costs a life: three becomes two.
		Assert.Equal(2, Game.DailyChallengeManager.NumberOfLives);
		ClimbToTheFinish();
		Engine.Run(600);	// the star collected on the results, then awarded

		Assert.Equal(1, Game.DailyChallengeManager.GetTotalStars());
		long best = Game.DailyChallengeManager.GetBestScore();
		// The encoded best decodes to between 1 s and just under the earlier 60 s.
		Assert.InRange(CharacterDefines.DecodeScore(best), 1000, 59999);
		// The server holds the same encoded best, so the slower time was replaced.
		Assert.Equal(best, PlayFabServer.Current.Statistics[BOARD]);
		Assert.Empty(Engine.Errors);
	}

	// Jobs 24, 25: a lost try: the kong slings onto the run's first node, then misses the next; a heart pops and the
	// kong is back on the base. Three lost tries leave no lives; no ad is ready, so the coin refill.
	static void LoseATry()
	{
		Sling();
		// This second sling misses the next node; waiting until the displayed hearts match the
		// lives means the loss has registered.
		Play.Sling(30f);
		Assert.True(RunUntil(() => Game.UI.ChallengeTitle.NumLivesDisplayed == Game.DailyChallengeManager.NumberOfLives, 900));
		Engine.Run(120);	// the hearts move back and the kong respawns
		Assert.True(Game.Player.IsOnStartNode());
	}

	/// <summary>
	/// Each heart image's sprite, in order, to tell full hearts from empty ones.
	/// </summary>
	static Sprite[] Hearts() { return Field<Image[]>(Game.UI.ChallengeTitle, "m_lives").Select(h => h.sprite).ToArray(); }

	static void OpenChallengeWithNoLives(string dir, int coins)
	{
		OpenChallenge(dir);
		Game.UI.ChallengeTitle.Leaderboard.OnPressShowGeneralInfo();
		Game.UI.ChallengeTitle.Leaderboard.OnPressCloseGeneralInfo();
		Sprite full = Field<Sprite>(Game.UI.ChallengeTitle, "m_heartFull"), empty = Field<Sprite>(Game.UI.ChallengeTitle, "m_heartEmpty");
		Assert.Equal(new[] { full, full, full }, Hearts());
		LoseATry();
		// A lost try empties the last heart first.
		Assert.Equal(new[] { full, full, empty }, Hearts());
		LoseATry();
		LoseATry();
		Assert.Equal(new[] { empty, empty, empty }, Hearts());
		Assert.Empty(Engine.Errors);
		// Adds the difference so the total becomes exactly the given number of coins.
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
		Assert.Equal(Enumerable.Repeat(Field<Sprite>(Game.UI.ChallengeTitle, "m_heartFull"), 3), Hearts());
		// 100 coins less the refill leaves 75, so a refill costs 25.
		Assert.Equal(75, Game.Inventory.TotalCoins);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TooFewCoinsForARefillOpenTheStore()
	{
		// 10 coins is below the 25 a refill costs, so nothing is spent and the store opens.
		OpenChallengeWithNoLives(NewDataDir(), 10);

		Game.UI.ChallengeTitle.OnRetryCoins();
		Engine.Run(120);

		Assert.Equal(0, Game.DailyChallengeManager.NumberOfLives);
		Assert.Equal(10, Game.Inventory.TotalCoins);
		Assert.True(Game.UI.Purchases.IsShowing());
	}

	// A run from the base to the finish; the star collected on the results, awarded, and its panel closed.
	static void FinishAndCloseTheStar(UILeaderboard board)
	{
		Sling();
		ClimbToTheFinish();
		Engine.Run(600);
		board.OnPressCloseProfile();
		Engine.Run(60);
	}

	// Jobs 24, 27: yesterday's finish beat the world's time and crowned the kong; today's beats it again, so the world
	// panel pays the world-average coin prize, once.
	[Fact]
	public void BeatingTheWorldWithACrownedKongPaysTheWorldPrizeOnce()
	{
		string dir = NewDataDir();
		OpenChallenge(dir);
		UILeaderboard board = Game.UI.ChallengeTitle.Leaderboard;
		board.OnPressShowGeneralInfo();
		board.OnPressCloseGeneralInfo();
		Engine.Run(60);
		FinishAndCloseTheStar(board);
		// The first day's win shows the crown prize rather than coins.
		Assert.True(Field<GameObject>(Field<UIWorldInfo>(board, "m_worldInfo"), "m_crownPrize").activeInHierarchy);
		board.OnPressCloseWorldInfo();
		Engine.Run(60);
		Field<UILoginIncentive>(board, "m_loginIncentive").OnBack();
		Engine.Run(60);
		Host.Quit();

		OpenChallenge(dir, day: 2);	// signed in at the boot, before today's challenge was on the server: a minute on, the player retries
		board = Game.UI.ChallengeTitle.Leaderboard;
		Engine.Run(60 * 60);
		board.OnPressCloseError();
		Engine.Run(120);
		int coins = Game.Inventory.TotalCoins;
		FinishAndCloseTheStar(board);
		Assert.True(Field<GameObject>(Field<UIWorldInfo>(board, "m_worldInfo"), "m_coinPrize").activeInHierarchy);
		// The expected total takes the world-average prize once; the third finish must not add it
		// again.
		coins += Game.Offers.CurrentWorldAveragePrize.RewardAmount;
		Assert.Equal(coins, Game.Inventory.TotalCoins);
		board.OnPressCloseWorldInfo();
		Engine.Run(60);

		board.OnPressCloseGeneralInfo();	// today's challenge's info
		Engine.Run(60);
		Sling();	// the next finish beats the world again: nothing more
		ClimbToTheFinish();
		Engine.Run(600);
		Assert.False(Field<UIWorldInfo>(board, "m_worldInfo").gameObject.activeInHierarchy);
		Assert.Equal(coins, Game.Inventory.TotalCoins);
		Assert.Empty(Engine.Errors);
	}

	#region Facebook friends (jobs 26-28)
	const string BOARD = "daily1";	// the first challenge's own board (its score target)

	/// <summary>
	/// The board stores a time in milliseconds encoded with a kong and no hat.
	/// </summary>
	static long Score(int ms, int kong) { return CharacterDefines.EncodeScore(ms, kong, HatDefines.HatId.NONE); }

	// A friend who plays the game: a Facebook-linked account with today's time on the board.
	static string Friend(string facebookId, string name, int ms, int kong)
	{
		PlayFabServer.Account account = PlayFabServer.CreateAccount(facebookId);
		account.FacebookId = facebookId;
		account.FacebookName = name;
		account.Statistics[BOARD] = (int)Score(ms, kong);
		return account.PlayFabId;
	}

	// Opens the challenge and closes the info panel its tutorial ends on; the server holds the player's 15 s from an
	// earlier run today, and the Facebook friends Ann (20 s) and Bob (9 s); the player's Facebook account is on the
	// device and the player connects it from the leaderboard.
	static UILeaderboard OpenChallengeWithFriends(string dir)
	{
		OpenChallenge(dir);
		UILeaderboard board = Game.UI.ChallengeTitle.Leaderboard;
		board.OnPressShowGeneralInfo();
		board.OnPressCloseGeneralInfo();
		PlayFabServer.Current.Statistics[BOARD] = (int)Score(15000, 0);
		PlayFabServer.Current.Friends.Add(Friend("fb-ann", "Ann", 20000, 1));
		PlayFabServer.Current.Friends.Add(Friend("fb-bob", "Bob", 9000, 2));
		// The player's Facebook account is put on the device before connecting, so the connect
		// finds it.
		FB.TestSignIn("fb-me", "Me");
		board.OnPressFacebookConnect();
		Engine.Run(300);
		return board;
	}

	// Job 28: the first finish beats the world's time (none yet); past the star and the world panels the board offers
	// Facebook, and its login (the account on the device) links the cloud account and shows the friends' board.
	[Fact]
	public void TheLoginIncentiveAfterBeatingTheWorldShowsTheFriendsBoard()
	{
		OpenChallenge(NewDataDir());
		UILeaderboard board = Game.UI.ChallengeTitle.Leaderboard;
		board.OnPressShowGeneralInfo();
		board.OnPressCloseGeneralInfo();
		PlayFabServer.Current.Friends.Add(Friend("fb-ann", "Ann", 20000, 1));
		FB.TestSignIn("fb-me", "Me");
		Engine.Run(60);
		FinishAndCloseTheStar(board);
		board.OnPressCloseWorldInfo();
		Engine.Run(60);
		UILoginIncentive incentive = Field<UILoginIncentive>(board, "m_loginIncentive");
		Assert.True(incentive.gameObject.activeInHierarchy);

		incentive.OnLogin();
		Engine.Run(120);

		Assert.Equal("fb-me", PlayFabServer.Current.FacebookId);
		Assert.Equal(UILeaderboard.StateType.LEADERBOARD, Get(board, "m_state"));
		// Only the player and Ann are listed: this test adds no other friend.
		Assert.Equal(new[] { "Me", "Ann" }, Rows(board).Select(r => r.PlayerName.text));
		Assert.True(Game.Player.IsOnStartNode());
		Assert.Empty(Engine.Errors);
	}

	// The leaderboard's players (the world average row left out), top first.
	static UILeaderboardEntry[] Rows(UILeaderboard board) { return board.GetComponentsInChildren<UILeaderboardEntry>().Where(e => e.PlayerId != "").ToArray(); }

	static string RowText(UILeaderboardEntry row) { return string.Join(" ", row.GetComponentsInChildren<Text>().Select(t => t.text)); }


	[Fact]
	public void FriendsBoardRanksTheFastestTimeFirst()
	{
		UILeaderboard board = OpenChallengeWithFriends(NewDataDir());

		// Fastest time first, 9 s, 15 s then 20 s, shown with two decimals.
		Assert.Equal(new[] { "Bob 9.00", "Me 15.00", "Ann 20.00" }, Rows(board).Select(RowText));
		Assert.True(Game.DailyChallengeManager.IsCompleted());	// the player's time on today's board is their best
		Assert.Empty(Engine.Errors);
	}

	// Bob challenges the player: the request waits on Facebook until the board, refreshed a minute later, fetches it.
	static UIFriendProfile ChallengedByBob(UILeaderboard board)
	{
		// The graph URL carries the current token, so the answer is keyed after sign-in and must
		// match that URL exactly.
		FB.TestGraphAnswers["https://graph.facebook.com/me/apprequests?access_token=" + AccessToken.CurrentAccessToken.TokenString] =
			"{\"data\":[{\"id\":\"r1\",\"from\":{\"id\":\"fb-bob\",\"name\":\"Bob\"},\"message\":\"Beat my time!\"}]}";
		// 65 one-second steps, just past the minute after which the board refreshes and fetches
		// the request.
		for (int second = 0; second < 65; second++)
		{
			Input.SetMouse(Vector3.zero, second % 2 == 0);	// the player touches the screen now and then
			Engine.Run(60);
		}
		return board.GetComponentInChildren<UIFriendProfile>();
	}

	[Fact]
	public void AFriendsChallengeShowsTheirCardAndThePlayerChallengesASlowerFriend()
	{
		UILeaderboard board = OpenChallengeWithFriends(NewDataDir());

		UIFriendProfile card = ChallengedByBob(board);
		Assert.NotNull(card);
		Assert.Equal("Bob", Field<Text>(card, "m_profileName").text);
		Assert.Equal("9.00", Field<Text>(card, "m_profileScoreChallenge").text);
		Assert.Equal("baboon", Field<CharacterBase>(Game.Level.FriendKongRender, "m_char").Template.Id);	// Bob's kong

		board.OnPressCloseProfile();	// the card's continue button: the board again
		Engine.Run(10);
		UILeaderboardEntry ann = Rows(board).Single(r => r.PlayerName.text == "Ann");
		ann.OnPressProfileInfo();
		card = board.GetComponentInChildren<UIFriendProfile>();
		// Ann, at 20 s slower than the player, is challenged; the button text and her challenge
		// state both change.
		card.OnChallengeFriend();
		Engine.Run(10);

		Assert.Equal("Challenge sent", Field<Text>(card, "m_sendChallengeButtonText").text);
		Assert.Equal(BackendManager.FacebookChallengesNew.ChallengeState.CHALLENGING, Game.Backend.FacebookChallenges.GetStateByPlayfabId(ann.PlayerId));
		Assert.Empty(Engine.Errors);
	}

	// Once the player has seen Bob's challenge, Bob's row opens it again (not his plain card).
	[Fact]
	public void AChallengersRowOpensTheirChallenge()
	{
		UILeaderboard board = OpenChallengeWithFriends(NewDataDir());
		ChallengedByBob(board);
		board.OnPressCloseProfile();
		Engine.Run(10);

		Rows(board).Single(r => r.PlayerName.text == "Bob").OnPressProfileInfo();

		// An active m_challengeInfo marks the challenge view rather than the plain card.
		Assert.True(Field<GameObject>(board.GetComponentInChildren<UIFriendProfile>(), "m_challengeInfo").activeSelf);
	}

	#endregion
}
