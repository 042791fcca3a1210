/*
 * xUnit facts for the leaderboard and in-app purchase services. Each fact calls World.Fresh and
 * usually lets one frame start the service. It steers the Play Games, GameCircle and billing fakes
 * through static fields and AnswerNextPurchasePaid, and reads results from getters, events, the
 * log and GameEngineAds.
 */
using System.Collections.Generic;
using GooglePlayGames;
using Prime31;
using UnityEngine;
using Xunit;

public class EngineServicesTests
{
	/// <summary>
	/// One shared configuration object: facts that change its fields put them back in a finally
	/// block, or later facts would see the change.
	/// </summary>
	static readonly GameEngineBuildConfiguration config = GameEngine.buildConfiguration;

	// A service as the scene holds it: created, then started on the next frame.
	static T Started<T>(T service)
	{
		Host.Frame();
		return service;
	}

	// The shop with the build's signature checking turned off through the patch config: the build ships no key,
	// so only then can a paid answer register.
	static GameEngineInAppPurchase UncheckedShop()
	{
		GameEnginePatch.Instance.plist.setBool("PurchaseDialog/Signature", false);
		return Started(GameEngineInAppPurchase.Instance);
	}

	[Fact]
	public void B1_SubmittedScoreLoadsAsThePlayersEntryWithName()
	{
		World.Fresh();
		// The name set before the service starts ends up on the entry and in
		// GameEngine.localUserNickName.
		PlayGamesPlatform.playerName = "Kai";
		GameEngineGameCenter center = Started(GameEngineGameCenter.Instance);
		int changed = 0;
		GameEngineGameCenter.OnLeaderboardScoresChanged += () => changed++;
		// Score 120 goes to board 0 and loads back under its ID as the only entry, rank 1, raising
		// the change event once.
		center.SubmitScore(120, 0);
		center.LoadLeaderboardScores(config.iphone_gameCenterLeaderboardID, 10, 0, 0);
		var entry = Assert.Single(center.GetLeaderboardScores());
		Assert.Equal((1, "player1", "Kai", 120), (entry.rank, entry.userID, entry.userName, entry.score));
		Assert.Equal(1, changed);
		Assert.Equal("Kai", GameEngine.localUserNickName);
	}

	[Fact]
	public void LeaderboardKeepsThePlayersBest_AchievementsReported_NothingWhenNotSignedIn()
	{
		var log = World.Fresh();
		GameEngineGameCenter center = Started(GameEngineGameCenter.Instance);
		// Of 50, 80 and 30 the board keeps the best, 80.
		center.SubmitScore(50, 1);
		center.SubmitScore(80, 1);
		center.SubmitScore(30, 1);
		center.LoadLeaderboardScores(config.iphone_gameCenterLeaderboardIDs[0], 10, 0, 0);
		var entry = Assert.Single(center.GetLeaderboardScores());
		Assert.Equal((1, 80), (entry.rank, entry.score));
		// Unlocks report as 100 and SetGameProgress(3) as 3.
		center.UnlockAchievement(1);
		center.UnlockAchievement("achievement_first_win");
		center.SetGameProgress(3);
		center.ShowAchievements();
		Assert.Contains("achievements: achievement_champion 100; achievement_first_win 100; achievement_seasons_played 3;", log.ToString());

		log = World.Fresh();
		// A null playerId stands for not signed in: scores, achievements and the name all come
		// back empty.
		PlayGamesPlatform.playerId = null;
		center = Started(GameEngineGameCenter.Instance);
		center.SubmitScore(120, 0);
		center.UnlockAchievement(0);
		center.SetGameProgress(3);
		center.ShowAchievements();
		center.LoadLeaderboardScores(config.iphone_gameCenterLeaderboardID, 10, 0, 0);
		Assert.Empty(center.GetLeaderboardScores());
		Assert.Null(center.GetLocalPlayerName());
		Assert.Contains("achievements:" + System.Environment.NewLine, log.ToString());
	}

	[Fact]
	public void Leaderboard_TopScoresAreEveryones_FriendsScoresRankAmongFriends()
	{
		World.Fresh();
		GameEngineGameCenter center = Started(GameEngineGameCenter.Instance);
		// Changing playerId and authenticating again lets one fake hold two players' scores.
		PlayGamesPlatform.playerId = "rival";
		Social.localUser.Authenticate(success => { });
		center.SubmitScore(300, 0);
		PlayGamesPlatform.playerId = "player1";
		Social.localUser.Authenticate(success => { });
		center.SubmitScore(250, 0);
		center.LoadLeaderboardScores(config.iphone_gameCenterLeaderboardID, 10, 0, 0);
		Assert.Equal(new[] { "rival", "player1" }, center.GetLeaderboardScores().ConvertAll(entry => entry.userID));
		// With the count moved to the next argument the load returns friends only, and player1
		// ranks first among them.
		center.LoadLeaderboardScores(config.iphone_gameCenterLeaderboardID, 0, 10, 0);
		var friend = Assert.Single(center.GetLeaderboardScores());
		Assert.Equal((1, "player1", 250), (friend.rank, friend.userID, friend.score));
	}

	[Fact]
	public void Leaderboard_AmazonAnswerReplacesThePlayersEntry()
	{
		var log = World.Fresh();
		GameEngineGameCenter center = GameEngineGameCenter.Instance;
		// With a GameCircle manager assigned before the first frame, the player's entry and
		// nickname come back as "Amazon Player".
		center.amazonGameCircleManagerPrefab = new GameObject("GameCircle").AddComponent<GameCircleManager>();
		center.amazonGameCircleManagerPrefab.playerId = "player1";
		Host.Run(0.1f);
		center.SubmitScore(90, 0);
		center.LoadLeaderboardScores(config.iphone_gameCenterLeaderboardID, 10, 0, 0);
		var entry = Assert.Single(center.GetLeaderboardScores());
		Assert.Equal(("Amazon Player", 90), (entry.userName, entry.score));
		Assert.Equal("Amazon Player", GameEngine.localUserNickName);
		Assert.Contains("Amazon Game Circle Service is ready", log.ToString());
	}

	[Fact]
	public void B2_UnpaidOrUnverifiedPurchaseFails_PaidAdFreePurchaseTurnsAdsOffAndCounts()
	{
		var log = World.Fresh();
		GameEngineInAppPurchase shop = Started(GameEngineInAppPurchase.Instance);
		var failed = new List<string>();
		GameEngineInAppPurchase.productFailedEvent += failed.Add;
		// PurchaseProduct returning true only means the purchase went ahead: with signature
		// checking on, both the unpaid and the paid answer end in productFailedEvent.
		Assert.True(shop.PurchaseProduct(0));
		GoogleIAB.AnswerNextPurchasePaid();
		Assert.True(shop.PurchaseProduct(0));
		Assert.Equal(new[] { "noads", "noads" }, failed);
		Assert.Contains("purchaseFailedEvent: Signature verification failed for sku noads", log.ToString());
		Assert.False(GameEngineAds.Instance.adsDisabledPermanently);
		Assert.Equal(0, shop.GetProductPurchaseCount("noads", null));

		// With the check off, a paid noads purchase disables ads for good and counts once. It also
		// stops the bridge's full-screen ads and raises no further failure.
		GameEnginePatch.Instance.plist.setBool("PurchaseDialog/Signature", false);
		GoogleIAB.AnswerNextPurchasePaid();
		Assert.True(shop.PurchaseProduct("noads"));
		Assert.True(GameEngineAds.Instance.adsDisabledPermanently);
		Assert.Equal(1, shop.GetProductPurchaseCount("noads", null));
		Adunion4Unity.Instance.AndroidFullAd("5");
		Assert.DoesNotContain("full-screen ad 5", log.ToString());
		Assert.Equal(2, failed.Count);
	}

	[Fact]
	public void Purchase_AlreadyOwnedReQueriesInsteadOfFailing()
	{
		World.Fresh();
		GameEngineInAppPurchase shop = UncheckedShop();
		var failed = new List<string>();
		var bought = new List<string>();
		GameEngineInAppPurchase.productFailedEvent += failed.Add;
		GameEngineInAppPurchase.productPurchasedEvent += bought.Add;
		GoogleIAB.AnswerNextPurchasePaid();
		shop.PurchaseProduct(0);
		// Only the first request is answered paid; buying the owned product again re-queries and
		// reports it purchased rather than failing.
		shop.PurchaseProduct(0);
		Assert.Empty(failed);
		Assert.Equal(new[] { "noads", "noads" }, bought);
	}

	[Fact]
	public void Purchase_ConsumableCountsOnlyOnceConsumed_PauseReQueriesWhileNoProductList()
	{
		var log = World.Fresh();
		GameEngineInAppPurchase shop = UncheckedShop();
		// Consuming a product never bought leaves its count at 0.
		shop.ConsumeProduct("coins");
		Assert.Equal(0, shop.GetProductPurchaseCount("coins", null));
		GoogleIAB.AnswerNextPurchasePaid();
		// Index 1 is coins: one paid purchase counts 1, restoring does not add to it, and ads stay
		// on.
		Assert.True(shop.PurchaseProduct(1));
		Assert.Equal(1, shop.GetProductPurchaseCount("coins", null));
		shop.RestorePurchases();
		Assert.Equal(1, shop.GetProductPurchaseCount("coins", null));
		Assert.False(GameEngineAds.Instance.adsDisabledPermanently);
		int queries = log.ToString().Split("queryInventorySucceededEvent").Length;
		// A pause runs one more inventory query, seen as one more queryInventorySucceededEvent in
		// the log.
		World.Do("pause");
		Assert.Equal(queries + 1, log.ToString().Split("queryInventorySucceededEvent").Length);
	}

	[Fact]
	public void Purchase_OnlyKnownProducts_InAppsShownUnlessOffUnsupportedOrNone()
	{
		World.Fresh();
		GameEngineInAppPurchase shop = Started(GameEngineInAppPurchase.Instance);
		// Index 9 and the sku "gems" match no product and are refused with false.
		Assert.False(shop.PurchaseProduct(9));
		Assert.False(shop.PurchaseProduct("gems"));
		Assert.True(shop.ShouldShowInApps());
		var products = config.inAppProducts;
		try
		{
			// In-apps show only with products defined, support on and not disabled in the app
			// config.
			config.inAppProducts = new GameEngineInAppProductDefinition[0];
			Assert.False(shop.ShouldShowInApps());
			config.inAppProducts = products;
			config.inAppSupported = false;
			Assert.False(shop.ShouldShowInApps());
		}
		finally
		{
			config.inAppProducts = products;
			config.inAppSupported = true;
		}
		GameEngineAppConfig.Instance.appConfig.setBool("Pricing/InAppsDisabled", true);
		Assert.False(shop.ShouldShowInApps());
	}
}
