// The start (host): the content the Unity editor held in the scene, the prefabs and the Resources folder, in its
// plainest working form and in one place: the Game prefab and its references (entities with the character
// templates, the default "monkey" first; the level with its spawners and chunks of grab nodes; the six game states;
// the inventory with a character set and a theme; the store's products), the prefabs Resources.Load asks for
// ("splashScreen", "ui", "MasterAudio") and the theme's art. Everything not named here is filled by Prefabs.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static Prefabs;

static class Content
{
	public const string DEFAULT_CHARACTER = "monkey";
	const string SET = "jungle";
	const string SET_CUSTOM = "custom";
	const string PRIZE_COINS = "prizeCoins";
	const string PRODUCT_COINS = "com.torlavan.sling.coins500";
	const string COIN_OFFER = "coinPurchase0";
	const string PRODUCT_EARTH = "com.torlavan.sling.themeearth";
	const string THEME_EARTH = "themeEarth";
	const string THEME = "themeDefault";
	const string THEME_PATH = "Themes/Default/";
	const string EVENT_COLLECTIBLES = "LiveEvents/Collectible/";
	// Character select's premium page: the random "magic orb" kong bundle.
	const string SET_PREMIUM = "premium";
	const string PREMIUM_CHARACTER = "magicOrb";
	const string PRODUCT_RANDOM = "com.torlavan.sling.random";
	// Character select's Share-the-Meal page (when the title data turns the Earth kong on): the Earth combo, the Earth
	// kong and no more ads (a purchase tier), sold by the product the page shows the price of.
	const string SET_EARTH = "earth";
	const string EARTH_CHARACTER = "earth";
	const string PRODUCT_EARTH_BUNDLE = "com.torlavan.sling.earth";
	// The Kong Me bundle: a product for each count of custom slots still locked (1 to 4).
	const string PRODUCT_KONG_ME = "com.torlavan.sling.kongme";

	// Builds every prefab and registers the Resources; returns the scene's Main object (a prefab to instantiate).
	public static Component Build()
	{
		s_companions["UIArrows"] = new[] { typeof(CanvasGroup) };
		s_companions["UIScore"] = new[] { typeof(Text) };
		s_companions["UICollectable"] = new[] { typeof(Image) };
		s_companions["UITimerText"] = new[] { typeof(Text) };
		s_companions["GrabHandle"] = new[] { typeof(CircleCollider2D) };
		// the title's statistics: the boards that rank the lowest first keep their lowest score (the daily challenge's times)
		PlayFab.PlayFabServer.LowestIsBest = board => GameServicesDefines.GetLeaderboardComparison(
			GameServicesDefines.GetIdFromPlatformLeaderboard(board, GameServices.GameServicesProvider.PLAYFAB)) == ComparisonType.LESS;
		Engine.BuildingPrefabs = true;
		try
		{
			Resources.Register("splashScreen", MakeUI("UISplashScreen", "splashScreen", null));
			Resources.Register("ui", UIPrefab());
			Resources.Register("MasterAudio", MasterAudioPrefab());
			foreach (string art in new[] { "background", "backgroundBase", "logoTitle", "logoLuckySling", "photo0", "photo1", "rotator", "nodeSliderBacking" })
				Resources.Register(THEME_PATH + art, new Sprite { name = art });
			Resources.Register(THEME_PATH + "backgroundBlur", new Texture2D(1, 1) { name = "backgroundBlur" });
			// what a live event's "collectibles" name (LiveEventManager): the spawner placeholder each is given and the
			// templates, a quest's seasonal collectible and a frenzy's revive and head start
			Resources.Register(EVENT_COLLECTIBLES + "defaultSpawner", Make("LevelPlaceholderCollectible", "defaultSpawner", null));
			foreach (string[] c in new[] { new[] { "eventCollectible", "LIVE_EVENT_COLLECTIBLE" }, new[] { "frenzyRevive", "REVIVE" }, new[] { "frenzyHeadStart", "HEAD_START" } })
				Resources.Register(EVENT_COLLECTIBLES + c[0], Collectible(c[0], c[1]));
			return Make("Main", "main", null, "m_game", GamePrefab());
		}
		finally { Engine.BuildingPrefabs = false; }
	}

	// Master Audio's sound groups (a child per sound, with one variation carrying a blank clip): every sound the game
	// names (SoundDefines, the fields named for a sound) and the ones its code plays by a literal name.
	static readonly string[] SOUNDS = { "uiButtonDown", "uiButtonUp", "uiButtonClick", "uiButtonPop", "uiPachinkoNoPrize", "uiGank", "menuWhoosh", "menuWhooshOut",
		"menuBounce", "whooshShort", "whistle", "uiRevive", "revivePress", "luckySlingWin", "luckySlingSpawn", "headStartLaunch", "headStartOn", "deathFall",
		"characterRollover", "carnivalConfetti", "booster", "megaSling", "pachinkoRollUp", "pachinkoLaunch" };

	static Component MasterAudioPrefab()
	{
		GameObject audio = NewObject("MasterAudio", null, false);
		foreach (string sound in Names("sound", SOUNDS, T("SoundDefines")))
		{
			GameObject variation = NewObject(sound, NewObject(sound, audio.transform, false).transform, false);
			variation.AddComponent<AudioSource>().clip = new AudioClip { name = sound };
			variation.AddComponent(T("DarkTonic.MasterAudio.SoundGroupVariation"));
		}
		return Make("DarkTonic.MasterAudio.MasterAudio", audio);
	}

	// The names the game gives things of a kind: the literal ones, every constant of its defines classes, and the
	// constants and initial values of its classes' string fields named for the kind (e.g. m_soundGrab = "gameGrab").
	static System.Collections.Generic.List<string> Names(string kind, string[] literal, params System.Type[] defines)
	{
		System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>(literal);
		foreach (System.Type t in T("Game").Assembly.GetTypes())
		{
			object made = null;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.FieldType != typeof(string) || (f.IsStatic && !f.IsLiteral) || (System.Array.IndexOf(defines, t) < 0 && f.Name.IndexOf(kind, System.StringComparison.OrdinalIgnoreCase) < 0)) continue;
				if (!f.IsStatic && made == null && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null) != null)
					made = System.Activator.CreateInstance(t, true);
				if (!f.IsStatic && made == null) continue;
				string name = (string)(f.IsLiteral ? f.GetRawConstantValue() : f.GetValue(made));
				if (name != null && System.Text.RegularExpressions.Regex.IsMatch(name, "^[A-Za-z]\\w*$") && !names.Contains(name)) names.Add(name);
			}
		}
		return names;
	}

	static Component GamePrefab()
	{
		GameObject game = NewObject("Game", null, false);
		Transform t = game.transform;
		GameObject gameState = NewObject("gameState", t, false);
		Component defaultTheme = Make("ThemeTemplate", THEME, null, "m_displayName", "THEME/DEFAULT", "m_path", THEME_PATH);	// free: character select's theme pages start on it
		Component earth = Make("ThemeTemplate", THEME_EARTH, null, "m_displayName", "THEME/EARTH", "m_path", THEME_PATH);	// sold in the store
		// what a run's collectibles give (Collectible.Currency): a random hat the kong lacks, a revive, a head start, a boost
		Component[] collectibles = { Collectible("tplHat", "HAT"), Collectible("tplRevive", "REVIVE"), Collectible("tplHeadStart", "HEAD_START"), Collectible("tplBoost", "BOOSTER") };
		return Make("Game", game,
			"m_version", 1,
			"m_codeMatt", New("EasterEggCode", "m_sequence", new[] { MapDirection.Id.NORTH, MapDirection.Id.NORTH, MapDirection.Id.SOUTH, MapDirection.Id.SOUTH }),	// the secret kongs' codes
			"m_codeDean", New("EasterEggCode", "m_sequence", new[] { MapDirection.Id.WEST, MapDirection.Id.EAST, MapDirection.Id.WEST, MapDirection.Id.EAST }),
			"m_entitiesPrefab", Entities(collectibles),
			"m_levelPrefab", LevelPrefab(collectibles),
			"m_cameraPrefab", CameraPrefab(),
			"m_offers", Make("OfferManager", "offers", t,
				"m_nonCharacterPrizes", List("OfferManager+NonCharacterPrizeRecord", New("OfferManager+NonCharacterPrizeRecord", "m_prizeId", PRIZE_COINS)),
				"m_multiDayPrizes", List("OfferManager+MultiDayPrize", New("OfferManager+MultiDayPrize", "m_id", "multiDayCoins", "m_totalStarsMaximum", int.MaxValue, "m_rewardAmount", 100)),
				"m_worldAveragePrizes", List("OfferManager+WorldAveragePrize", New("OfferManager+WorldAveragePrize", "m_id", "worldAverageCoins", "m_rewardAmount", 50)),
				"m_purchaseScreenOffers", List("OfferManager+CoinScreenOffer", New("OfferManager+CoinScreenOffer", "m_id", COIN_OFFER, "m_costProductId", PRODUCT_COINS, "m_rewardAmount", 500)),
				"m_bundleCustomCharacters", New("OfferManager+OfferCustomKongs", "m_id", "kongMeBundle", "m_productIDPrefix", PRODUCT_KONG_ME,	// its products' prefix
					"m_productIds", new[] { PRODUCT_KONG_ME + "1", PRODUCT_KONG_ME + "2", PRODUCT_KONG_ME + "3", PRODUCT_KONG_ME + "4" }),	// by the custom slots still locked
				"m_themeOffers", List("OfferManager+ThemeOffer", New("OfferManager+ThemeOffer", "m_id", THEME, "m_theme", defaultTheme, "m_isFreePurchase", true),
					New("OfferManager+ThemeOffer", "m_id", THEME_EARTH, "m_costProductId", PRODUCT_EARTH, "m_theme", earth)),
				"m_bundleRandom", New("OfferManager+OfferBundle", "m_id", "randomBundle", "m_costProductId", PRODUCT_RANDOM, "m_character", PREMIUM_CHARACTER),
				"m_bundleEarth", New("OfferManager+OfferBundle", "m_id", "earthBundle", "m_costProductId", PRODUCT_EARTH_BUNDLE, "m_character", EARTH_CHARACTER, "m_purchasePriceTier", 1),
				"m_endSessionOffers", EndSessionOffers()),
			"m_storeSettings", StoreSettings(),
			"m_customCharacters", CustomCharacters(t),
			"m_gameState", Make("GameStateMachine", gameState, "m_states", States(gameState.transform)),
			"m_inventory", Make("Inventory", "inventory", t,
				"m_characterSets", List("CharacterSet", New("CharacterSet", "m_id", SET, "m_displayName", "CHAR/SET_JUNGLE"), New("CharacterSet", "m_id", SET_CUSTOM, "m_displayName", "CHAR/SET_CUSTOM"),
					New("CharacterSet", "m_id", SET_PREMIUM, "m_displayName", "CHAR/SET_PREMIUM"), New("CharacterSet", "m_id", SET_EARTH, "m_displayName", "CHAR/SET_EARTH")),
				"m_themes", List("ThemeTemplate", defaultTheme, earth),
				"m_naturallyOccurringHats", new[] { HatDefines.HatId.WEST, HatDefines.HatId.SUNNIES, HatDefines.HatId.PIRATE }));	// the regular hats, won in a run
	}

	// Kong Me: two accessories a slot (top, middle, bottom; the art a blank accessory in Resources), the first custom
	// kong unlocked by the first accessory, the next ones by more.
	static Component CustomCharacters(Transform game)
	{
		string[] slots = { "Top", "Mid", "Bottom" };
		object[] items = new object[slots.Length * 2];
		for (int i = 0; i < items.Length; i++)
		{
			string id = "accessory" + slots[i / 2] + i % 2;
			items[i] = new CustomCharacterManager.CustomAccessoryItem(id, CharacterTemplate.OccurenceType.NORMAL, (CustomCharacterManager.CustomAccessorySlot)(i / 2), default);
			Resources.Register("Accessories/" + slots[i / 2] + "/" + id, Make("CustomAccessory", id, null));
		}
		return Make("CustomCharacterManager", "customCharacters", game, "m_accessoryItems", List("CustomCharacterManager+CustomAccessoryItem", items),
			"m_accessoriesRequired", new[] { 1, 3, 5, 6 });
	}

	// The offers at the end of a run: a coin pack to buy (the only one valid online once the store is up), and coins
	// for watching an ad (offered only when an ad is ready, then the likeliest). Then the ones the game picks by id,
	// never at random: the next Lucky Sling's time (after the first one) and a gameplay tip (after a short run); and a
	// locked rare kong for coins (only while one is locked) and coins for inviting friends (the game's own rules).
	static object EndSessionOffers()
	{
		object never = New("RegrowthSelectionParams", "m_maxChance", 0f);
		return List("OfferManager+Offer",
			// a second chance for 100 coins (UIResults knows it as "reviveForCoins"): valid only after a death with a revive
			// node and no revive yet in the run, then the likeliest
			New("OfferManager+Offer", "m_id", "reviveForCoins", "m_cost", Enum("OfferManager+OfferCostType", "COINS"), "m_reward", Enum("OfferManager+OfferRewardType", "SECOND_CHANCE"),
				"m_costAmount", 100, "m_chance", New("RegrowthSelectionParams", "m_maxChance", 100f)),
			New("OfferManager+Offer", "m_id", "coinPackOffer", "m_cost", Enum("OfferManager+OfferCostType", "PURCHASE"), "m_reward", Enum("OfferManager+OfferRewardType", "GET_COINS"),
				"m_costProductId", PRODUCT_COINS, "m_rewardAmount", 500),
			New("OfferManager+Offer", "m_id", "coinsForAd", "m_cost", Enum("OfferManager+OfferCostType", "WATCH_AD"), "m_reward", Enum("OfferManager+OfferRewardType", "GET_COINS"),
				"m_rewardAmount", 50, "m_chance", New("RegrowthSelectionParams", "m_maxChance", 100f)),
			New("OfferManager+Offer", "m_id", "luckySlingTime", "m_displayText", "GAME/NEXT_LUCKY_SLING", "m_chance", never),
			New("OfferManager+Offer", "m_id", "gameplayTip", "m_displayText", GAMEPLAY_TIP, "m_chance", never),
			New("OfferManager+Offer", "m_id", "purchaseRareOffer", "m_cost", Enum("OfferManager+OfferCostType", "RARE_UNLOCK"), "m_reward", Enum("OfferManager+OfferRewardType", "RARE_UNLOCK"),
				"m_costAmount", 1000, "m_conditions", List("OfferManager+OfferCondition", New("OfferManager+OfferCondition", "m_type", Enum("OfferManager+OfferConditionType", "HAS_LOCKED_RARES")))),
			New("OfferManager+Offer", "m_id", "googleAppInvite", "m_cost", Enum("OfferManager+OfferCostType", "GOOGLE_APP_INVITE"), "m_reward", Enum("OfferManager+OfferRewardType", "GET_COINS"),
				"m_rewardAmount", 50, "m_displayText", "GAME/OFFER_APP_INVITE"));
	}

	// The gameplay tip's terms: this and the tip's number (one tip a results' offer icon).
	const string GAMEPLAY_TIP = "GAME/GAMEPLAY_TIP_";

	static object Enum(string type, string value) { return System.Enum.Parse(T(type), value); }

	// The store's products for the game's sku ("google"): a coin pack, the random character bundle, the Earth combo, a
	// theme; listed with the billing stand-in as the Play Console lists them.
	static Object StoreSettings()
	{
		Object settings = (Object)System.Activator.CreateInstance(T("StoreSettings"));
		Set(settings, "m_skus", List("StoreSettings+SkuProducts", New("StoreSettings+SkuProducts", "m_products", List("StoreSettings+Product",
			New("StoreSettings+Product", "m_productId", PRODUCT_COINS, "m_title", "500 Coins", "m_price", "$0.99", "m_priceValue", 0.99f, "m_consumable", true),
			New("StoreSettings+Product", "m_productId", PRODUCT_RANDOM, "m_title", "Random Kong", "m_price", "$1.99", "m_priceValue", 1.99f),
			New("StoreSettings+Product", "m_productId", PRODUCT_EARTH, "m_title", "Earth Theme", "m_price", "$1.99", "m_priceValue", 1.99f),
			New("StoreSettings+Product", "m_productId", PRODUCT_EARTH_BUNDLE, "m_title", "Earth Combo", "m_price", "$2.99", "m_priceValue", 2.99f),
			New("StoreSettings+Product", "m_productId", PRODUCT_KONG_ME + "1", "m_title", "Kong Me", "m_price", "$0.99", "m_priceValue", 0.99f),
			New("StoreSettings+Product", "m_productId", PRODUCT_KONG_ME + "2", "m_title", "Kong Me", "m_price", "$1.99", "m_priceValue", 1.99f),
			New("StoreSettings+Product", "m_productId", PRODUCT_KONG_ME + "3", "m_title", "Kong Me", "m_price", "$2.99", "m_priceValue", 2.99f),
			New("StoreSettings+Product", "m_productId", PRODUCT_KONG_ME + "4", "m_title", "Kong Me", "m_price", "$3.99", "m_priceValue", 3.99f)))));
		// The Play Console's listing: the billing stand-in sells what the settings describe.
		foreach (StoreSettings.Product p in ((StoreSettings)settings).GetProducts(SKUDefines.ANDROID_GOOGLE))
			GooglePlayBilling.BillingClient.AddProduct(p.m_productId, p.m_title, p.m_price, p.m_priceValue);
		return settings;
	}

	// The six game states, children of their machine.
	static object States(Transform machine)
	{
		string[] states = { "GameStateNormalGame", "GameStatePachinko", "GameStateCharSelect", "GameStateDailyChallenge", "GameStateLuckySling", "GameStateCustomize" };
		object[] made = new object[states.Length];
		for (int i = 0; i < states.Length; i++) made[i] = Make(states[i], states[i], machine);
		return Array("GameStateBase", made);
	}

	#region Entities
	// The entity classes; templates are prefabs of their own (a template's id is its name).
	static Component Entities(Component[] collectibles)
	{
		return Make("EntityManager", "entities", null, "m_particlePools", RunParticles(), "m_entityClasses", List("EntityManager+EntityClass",
			EntityClass(CharacterPrefab("character", "Character", "CharacterFace"), 
				Hat(Make("CharacterTemplate", DEFAULT_CHARACTER, null, "m_name", "CHAR/MONKEY", "m_characterSet", SET), "westBase", "sunBase", "pirateBase"),
				// four more jungle kongs: the daily challenge opens to a player who owns five
				Hat(Make("CharacterTemplate", "gorilla", null, "m_name", "CHAR/GORILLA", "m_characterSet", SET), "westBase"),
				Make("CharacterTemplate", "baboon", null, "m_name", "CHAR/BABOON", "m_characterSet", SET),
				Make("CharacterTemplate", "gibbon", null, "m_name", "CHAR/GIBBON", "m_characterSet", SET),
				Make("CharacterTemplate", "lemur", null, "m_name", "CHAR/LEMUR", "m_characterSet", SET),
				// the two secret kongs (in no set) that Game.TestCode turns the player into on their codes
				Make("CharacterTemplate", "matt", null, "m_name", "CHAR/MATT"),
				Make("CharacterTemplate", "dean", null, "m_name", "CHAR/DEAN"),
				Make("CharacterTemplate", PREMIUM_CHARACTER, null, "m_name", "CHAR/MAGIC_ORB", "m_characterSet", SET_PREMIUM, "m_occurrence", Enum("CharacterTemplate+OccurenceType", "PREMIUM")),
				Make("CharacterTemplate", EARTH_CHARACTER, null, "m_name", "CHAR/EARTH", "m_characterSet", SET_EARTH, "m_occurrence", Enum("CharacterTemplate+OccurenceType", "PREMIUM")),
				Make("CharacterTemplate", PRIZE_COINS, null, "m_name", "PRIZE/COINS", "m_prizeBonus", Enum("NonCharacterPrizes", "COINS"), "m_prizeBonusCount", 50),
				// what a Kong Me accessory won in the prize machine shows as (CharacterTemplate.TEMPLATE_CUSTOM_ACCESSORY_PRIZES)
				Make("CharacterTemplate", "prizeAccessory0", null, "m_name", "PRIZE/ACCESSORY"),
				Make("CharacterTemplate", "prizeAccessory1", null, "m_name", "PRIZE/ACCESSORY"),
				Make("CharacterTemplate", "prizeAccessory2", null, "m_name", "PRIZE/ACCESSORY")),
			EntityClass(CharacterPrefab("characterCustom", "CharacterCustom", "CharacterFaceCustom"), CustomTemplates()),
			EntityClass(CoinPrefab(), Make("CollectibleTemplate", "tplCoin", null), Make("CollectibleTemplate", "tplFrenzyCoin", null), collectibles[0], collectibles[1], collectibles[2], collectibles[3]),
			EntityClass(GibPrefab(), Make("GibTemplate", "gibs", null)),	// a dead kong's pieces (each kong's m_gibs is a blank "gibs" template)
			EntityClass(PrizeSpinnerPrefab(), Make("LevelPrizeSpinnerTemplate", "tplPrizeSpinner", null)),
			EntityClass(PegPrefab()),
			EntityClass(GrabNodePrefab(),
				Make("GrabNodeTemplate", "tplStart", null, "m_retracts", false, "m_autoExtends", false, "m_hangTime", 0f),
				Make("GrabNodeTemplate", "tplRegular", null),
				Make("GrabNodeTemplate", "tplFast", null, "m_hangTime", 1.5f),
				Make("GrabNodeTemplate", "tplFlying", null),
				Make("GrabNodeTemplate", "tplFlyingFast", null, "m_hangTime", 1.5f),
				Make("GrabNodeTemplate", "tplHeadStart", null),
				Make("GrabNodeTemplate", "tplPrize", null, "m_isPrizeNode", true, "m_retracts", false, "m_hangTime", 0f),	// a prize hangs until won
				Make("GrabNodeTemplate", "tplCharSelect", null, "m_isCharSelectNode", true, "m_retracts", false, "m_hangTime", 0f),
				// character select's nodes of locked kongs and of locked custom slots, and the customize screen's node
				Make("GrabNodeTemplate", "tplCharSelectLocked", null, "m_isCharSelectNode", true, "m_retracts", false, "m_hangTime", 0f),
				Make("GrabNodeTemplate", "tplProgress", null, "m_isCharSelectNode", true, "m_retracts", false, "m_hangTime", 0f),
				Make("GrabNodeTemplate", "tplCustomize", null, "m_retracts", false, "m_hangTime", 0f),
				Make("GrabNodeTemplate", "tplChallengeFirst", null),
				Make("GrabNodeTemplate", "tplFinish", null, "m_hangTime", 0f),
				Make("GrabNodeTemplate", "tplCredits", null, "m_retracts", false, "m_autoExtends", false),	// a friend's kong hangs on it (challenge cards, credits)
				Make("GrabNodeTemplate", "tplPrizeWon", null, "m_isPrizeNode", true, "m_retracts", false, "m_hangTime", 0f),
				Make("GrabNodeTemplate", "tplLuckySlingLaunch", null, "m_retracts", false, "m_hangTime", 0f),	// the Lucky Sling's nodes hold the kong until the game lets go
				Make("GrabNodeTemplate", "tplGamePrize", null, "m_retracts", false, "m_hangTime", 0f, "m_notGrabbable", true))));	// the player can't pull the kong off the wheel
	}

	// A grab node: its collider is a trigger tagged "Grab", what a flying character grabs.
	static Component GrabNodePrefab()
	{
		Component node = Make("GrabNode", "grabNode", null);
		((Component)Get(node, "m_collider")).gameObject.tag = "Grab";
		RunPhysics(node);
		return node;
	}

	// The hats the template's kong can wear: a base object (named for the hat) each on the template.
	static Component Hat(Component template, params string[] hatBases)
	{
		foreach (string hatBase in hatBases) NewObject(hatBase, template.transform, false).AddComponent<SpriteRenderer>();
		return template;
	}

	// The player-made characters' templates, one for each custom slot.
	static object[] CustomTemplates()
	{
		object[] made = new object[4];
		for (int i = 0; i < made.Length; i++)
			made[i] = Make("CharacterTemplate", "custom" + i, null, "m_name", "CHAR/CUSTOM", "m_characterSet", SET_CUSTOM,
				"m_occurrence", Enum("CharacterTemplate+OccurenceType", "CUSTOM"),
				"m_customSlot", System.Enum.ToObject(T("CustomCharacterManager+CustomCharacterSlot"), i));
		return made;
	}

	// An entity class: its pooled prefab (an entity named by the class's id) and its templates.
	static object EntityClass(Component prefab, params object[] templates)
	{
		object ec = System.Activator.CreateInstance(T("EntityManager+EntityClass"), new object[] { prefab });
		Set(ec, "m_templates", List("EntityTemplateBase", templates));
		Set(Get(ec, "m_pool"), "PreAlloc", 2, "AllocBlock", 2);
		return ec;
	}

	// A character entity: a body with physics, its face, and the squash-and-stretch scaler over its sprites.
	static Component CharacterPrefab(string id, string type, string face)
	{
		GameObject go = NewObject(id, null, false);
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<CircleCollider2D>();
		Component scaler = Make("SquashAndStretch", "scaler", go.transform);
		NewObject("sprites", scaler.transform, false);
		Component character = Make(type, go, "m_face", Make(face, "face", go.transform), "m_playerScaler", scaler,
			"m_jumpMapping", New("RangeNormaliser", "m_inputLower", 0.5f, "m_inputUpper", 3f, "m_outputLower", 10f, "m_outputUpper", 30f),	// pull distance to sling speed
			"m_jumpMappingPachinko", New("RangeNormaliser", "m_inputLower", 0.5f, "m_inputUpper", 3f, "m_outputLower", 5f, "m_outputUpper", 20f));	// the prize machine's launch: up past its node, to fall among the pegs
		Set(Get(character, "m_grabber"), "m_player", character);	// the grab handle drags its own character
		((Component)Get(character, "m_grabber")).transform.localPosition = new Vector3(0f, 0f, -1f);	// in front of the grab node, it takes the pointer
		return character;
	}
	#endregion

	#region Level
	// The level; its spawners are children that it uses as they are.
	static Component LevelPrefab(Component[] collectibles)
	{
		GameObject level = NewObject("level", null, false);
		Transform t = level.transform;
		Transform machineView = NewObject("pachinkoView", t, false).transform;	// the camera's bound over the prize machine: it sees the start node and the slots
		machineView.localPosition = new Vector3(0f, PRIZE_RACK_Y / 2f, 0f);
		return Make("Level", level,
			"m_spawnerPrefab", Make("LevelSpawnerNormal", "spawner", t,
				"m_chunkStarting", StartingChunk(),
				"m_chunkKongMe", Chunk("chunkKongMe", "tplCustomize"),	// the customize screen's node
				"m_chunkPrizeWheel", PrizeWheelChunk(),
				"m_chunkAfterHeadStart", HeadStartChunk(),
				"m_chunks", List("LevelChunk", WithCoin(Chunk("chunkNodes", "", ""))),
				"m_chunksPachinko", List("LevelChunk", PachinkoChunk()),
				"m_defaultCollectibles", List("LevelPlaceholderCollectible", Placeholder(collectibles[0], false), Placeholder(collectibles[1], true),
					Placeholder(collectibles[2], true), Placeholder(collectibles[3], false))),
			"m_spawnerChallengePrefab", ChallengeSpawner(t),
			"m_spawnerSubscriptionPrefab", Make("LevelSpawnerNormal", "spawnerSubscription", t),
			"m_backgroundNormal", Background("backgroundNormal", t),
			"m_backgroundPachinko", Background("backgroundPachinko", t),
			"m_challengeColors", Make("ChallengeColors", "challengeColors", t, "m_colorSchemes", List("ChallengeColorDefines", New("ChallengeColorDefines"), New("ChallengeColorDefines"))),
			"m_prizeRack", PrizeRack(t), "m_carousel", Carousel(t), "m_camTargetPachinkoStart", machineView, "m_camTargetPachinkoWin", machineView,
			"m_camTargetPachinkoLose", machineView, "m_camTargetPachinkoWait", machineView);
	}

	// The start node and the first node a sling reaches, out of reach of a kong dropping into the start node's reach
	// (the Lucky Sling's prize drops it there).
	static Component StartingChunk()
	{
		Component chunk = Chunk("chunkStart", "tplStart", "tplRegular");
		chunk.transform.Find("node1").localPosition = new Vector3(0f, 4.5f, 0f);
		return chunk;
	}

	// Character select's pages of slots, under the title's start node and the customize node (which the game puts at
	// 0.2): a kong let go from either drops into its slot.
	static Component Carousel(Transform level)
	{
		Component carousel = Make("CharacterPages", "carousel", level);
		carousel.transform.localPosition = new Vector3(0f, -3f, 0f);
		foreach (string text in new[] { "m_screenieTextName", "m_screenieTextInfo" })	// the photo's set name and count, outlined
			((Component)Get(carousel, text)).gameObject.AddComponent<Outline>();
		return carousel;
	}

	#region Prize machine and Lucky Sling
	// The prize machine: the start node at the top, two staggered rows of pegs below it out of reach of the pull (3 and
	// 6 apart, none straight under the start node), and the rack's five prize slots (spawned by the rack) under them,
	// between two walls and with a divider between slots; the kong bounces off the pegs into the slot that the player's
	// sling leads it to. Not mirrored.
	const float PRIZE_RACK_Y = -12.5f;

	static Component PachinkoChunk()
	{
		Component chunk = Chunk("chunkPachinko", "tplStart");
		for (int row = 0; row < 2; row++)
			for (float x = -1.5f * (row + 1); x < 3.5f; x += 3f * (row + 1))
				Make("LevelPlaceholderGeneric", "peg", chunk.transform, "m_entityType", "pachinkoPeg").transform.localPosition = new Vector3(x, -6f - 3f * row, 0f);
		Set(chunk, "m_allowMirroring", false);
		return chunk;
	}

	static Component PrizeRack(Transform level)
	{
		Component rack = Make("CharacterPrizeRack", "prizeRack", level);
		rack.transform.localPosition = new Vector3(0f, PRIZE_RACK_Y, 0f);
		foreach (float side in new[] { -1f, 1f })
		{
			GameObject wall = NewObject("wall", rack.transform, false);
			wall.transform.localPosition = new Vector3(side * 6f, 6f, 0f);	// from the rack up past the start node
			wall.AddComponent<BoxCollider2D>().size = new Vector2(1f, 12f);
		}
		for (float x = -3f; x <= 3f; x += 2f)	// the dividers between the slots: a kong that reaches the rack drops into a slot
		{
			GameObject divider = NewObject("divider", rack.transform, false);
			divider.transform.localPosition = new Vector3(x, 0.5f, 0f);
			divider.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 3f);
		}
		return rack;
	}

	// A peg: its bouncy collider (enabled once the kong is above it) and its lit front.
	static Component PegPrefab()
	{
		GameObject peg = NewObject("pachinkoPeg", null, false);
		peg.AddComponent<CircleCollider2D>().sharedMaterial = new PhysicsMaterial2D { bounciness = 0.4f };	// a kong bounces off it
		return Make("ObstaclePachinkoPeg", peg);
	}

	// The Lucky Sling: the start node, the launch node above it and the prize wheel above that (its eight prize nodes
	// turn on a radius of 3 around the wheel, the lowest 3 above the launch node).
	static Component PrizeWheelChunk()
	{
		Component chunk = Chunk("chunkPrizeWheel", "tplStart", "tplLuckySlingLaunch");
		Make("LevelPlaceholderGeneric", "prizeSpinner", chunk.transform, "m_entityType", "prizeSpinner", "m_entityTemplate", "tplPrizeSpinner").transform.localPosition = new Vector3(0f, 9.5f, 0f);
		return chunk;
	}

	static Component PrizeSpinnerPrefab()
	{
		return Make("LevelPrizeSpinner", "prizeSpinner", null, "m_nodeType", "tplGamePrize");
	}
	#endregion

	#region Daily challenge
	// The daily challenge's spawner: its start (the base node, then the retracted first node of the run), one
	// category of plain chunks (the name a challenge's "cats" give) and the finish.
	const string CHALLENGE_CATEGORY = "basic";

	static Component ChallengeSpawner(Transform t)
	{
		return Make("LevelSpawnerChallenge", "spawnerChallenge", t,
			"m_chunkStarting", Chunk("chunkChallengeStart", "tplStart", "tplChallengeFirst"),
			"m_categories", List("LevelSpawnerChallenge+ChunkCategory", New("LevelSpawnerChallenge+ChunkCategory", "m_categoryName", CHALLENGE_CATEGORY, "m_chunks", List("LevelChunk", Chunk("chunkChallenge", "", "")))),
			"m_finishChunk", Chunk("chunkFinish", "tplFinish"));
	}
	#endregion

	// A level background: panels of the theme's background sprites, stacked up the level.
	static Component Background(string name, Transform parent)
	{
		GameObject background = NewObject(name, parent, false);
		object[] panels = new object[2];
		for (int i = 0; i < panels.Length; i++)
		{
			GameObject panel = NewObject("panel" + i, background.transform, false);
			panels[i] = Make("LevelBackgroundPanel", panel, "m_transform", panel.transform);
		}
		return Make("LevelBackground", background, "m_panels", List("LevelBackgroundPanel", panels));
	}

	// Where a head start or a boost slows (LevelSpawnerBase.CommenceLevelFillPostHeadStart): a row of head-start nodes
	// across the tower, so the slowing kong grabs the one it passes wherever the sling's slant took it; all within the
	// pull's bounds (CharacterBase.m_bounds, 3.75 either side), so the kong can be pulled from any of them.
	static Component HeadStartChunk()
	{
		Component chunk = Chunk("chunkAfterHeadStart", "tplHeadStart", "tplHeadStart", "tplHeadStart", "tplHeadStart");
		for (int i = 0; i < 4; i++) chunk.transform.GetChild(i).localPosition = new Vector3(2f * i - 3f, 2.5f, 0f);
		return chunk;
	}

	// A level chunk prefab: a grab node placeholder child for each node (a forced template, or "" for the spawner's choice).
	static Component Chunk(string name, params string[] nodes)
	{
		GameObject chunk = NewObject(name, null, false);
		for (int i = 0; i < nodes.Length; i++)
		{
			Component node = Make("LevelPlaceholderNode", "node" + i, chunk.transform, "m_forceType", nodes[i]);
			node.transform.localPosition = new Vector3(0f, 1f + i * 5f / nodes.Length, 0f);
		}
		return Make("LevelChunk", chunk, "m_height", 5f);
	}
	#endregion

	static Component CameraPrefab()
	{
		GameObject go = NewObject("gameCamera", null, false);
		GameObject lens = NewObject("camera", go.transform, false);	// the Camera a child: the game follows with the parent and shakes the child
		Camera camera = lens.AddComponent<Camera>();
		camera.orthographicSize = 10f;
		lens.tag = "MainCamera";
		return Make("GameCamera", go, "m_camera", camera, "m_collisionGame", Cull(go.transform));
	}

	#region The run: slinging, grabbing, dying
	// The run's bounds under the camera: a trigger tagged "Cull" below the view that ends a fall.
	static GameObject Cull(Transform camera)
	{
		GameObject bounds = NewObject("collisionGame", camera, false);
		GameObject cull = NewObject("cull", bounds.transform, false);
		cull.tag = "Cull";
		cull.transform.localPosition = new Vector3(0f, -16f, 0f);
		BoxCollider2D box = cull.AddComponent<BoxCollider2D>();
		box.size = new Vector2(1000f, 8f);
		box.isTrigger = true;
		return bounds;
	}

	// The layer collision matrix: the grab handle only takes the pointer; kongs pass each other; a grab node's collider
	// is a trigger.
	static void RunPhysics(Component grabNode)
	{
		int handle = LayerMask.NameToLayer("GrabHandle"), player = LayerMask.NameToLayer("Player");
		for (int layer = 0; layer < 32; layer++) Physics2D.IgnoreLayerCollision(handle, layer);
		Physics2D.IgnoreLayerCollision(player, player);
		((Collider2D)Get(grabNode, "m_collider")).isTrigger = true;
	}

	// A coin (the "collectible" entity) and a chunk's coin on the way between its nodes.
	static Component CoinPrefab()
	{
		GameObject coin = NewObject("collectible", null, false);
		coin.AddComponent<CircleCollider2D>().isTrigger = true;
		return Make("Collectible", coin);
	}

	// A collectible template of the kind (Collectible.Currency).
	static Component Collectible(string id, string currency) { return Make("CollectibleTemplate", id, null, "m_currency", Enum("Collectible+Currency", currency)); }

	// The spawner's placeholder of a collectible (an item only once the player owns three kongs): each one comes up at the
	// spawner's first free place (every three chunks past 20 m), in turn with the others (four places apart).
	static Component Placeholder(Component collectible, bool item)
	{
		return Make("LevelPlaceholderCollectible", collectible.name, null, "m_collectible", collectible, "m_isItem", item,
			"m_selectParams", New("RegrowthSelectionParams", "m_nonSelectTicks", 4));
	}

	static Component WithCoin(Component chunk)
	{
		Make("LevelPlaceholderCoin", "coin", chunk.transform).transform.localPosition = new Vector3(0f, 2.25f, 0f);
		return chunk;
	}

	// A gib: a sprite with a body that flies off and is gone after its lifetime.
	static Component GibPrefab()
	{
		GameObject gib = NewObject("gib", null, false);
		gib.AddComponent<SpriteRenderer>();
		gib.AddComponent<Rigidbody2D>();
		gib.AddComponent<CircleCollider2D>();
		return Make("Gib", gib);
	}

	// The particles the game spawns (blank): ParticleDefines, the fields named for a particle, and literal names
	// (a node's dust, revives, the pachinko's flash, the lucky sling's coins, the coin monkeys, a new best).
	static readonly string[] PARTICLES = { "nodeDust", "revive", "reviveStartUI", "pachinkoFlash", "luckySlingCoins", "coinMonkey", NEW_BEST_PARTICLE };
	const string NEW_BEST_PARTICLE = "newBest";

	static object RunParticles()
	{
		System.Collections.Generic.List<string> ids = Names("particle", PARTICLES, T("ParticleDefines"));
		object[] pools = new object[ids.Count];
		for (int i = 0; i < ids.Count; i++)
		{
			GameObject particle = NewObject(ids[i], null, false);
			particle.AddComponent<ParticleSystem>();
			pools[i] = System.Activator.CreateInstance(T("EntityManager+SimpleEntityClass"), new object[] { Make("EntityParticle", particle) });
			Set(Get(pools[i], "m_pool"), "PreAlloc", 1, "AllocBlock", 1);
		}
		return List("EntityManager+SimpleEntityClass", pools);
	}
	#endregion

	// The results screen after a run (a UIResultsEndless); its fader is an image.
	static Component Results(Transform ui)
	{
		GameObject results = NewObject("results", ui, true);
		GameObject fader = NewObject("fader", results.transform, true);
		fader.AddComponent<Image>();
		Component made = Make("UIResultsEndless", results, "m_fader", fader.transform, "m_newBestParticle", NEW_BEST_PARTICLE);
		Component offer = (Component)Get(made, "m_offerButton");	// two gameplay tips, so that one is never shown twice in a row
		Set(offer, "m_gameplayTipIcons", Array("UnityEngine.GameObject", NewObject("tip0", offer.transform, true), NewObject("tip1", offer.transform, true)));
		Component frenzy = (Component)Get(made, "m_resultsFrenzyPanel");	// the frenzy's panel and each kind's icons, hidden until a frenzy's results show them
		foreach (string hidden in new[] { "m_frenzyPanel", "m_reviveIcons", "m_boostIcons", "m_coinIcons" })
			((GameObject)Get(frenzy, hidden)).SetActive(false);
		return made;
	}

	#region Pachinko
	// The prize machine's screen: the heading, the coin counter and the results' parts each sit in a holder of their
	// own that the screen shows, hides and slides (a part's parent is never the screen itself).
	static Component PachinkoScreen(Transform ui)
	{
		GameObject pachinko = NewObject("pachinko", ui, true);
		Transform t = pachinko.transform;
		return Make("UIPachinko", pachinko,
			"m_resultText", Held<Text>("heading", t), "m_totalCoins", Held("UITallyText", "totalCoinsHolder", t),
			"m_bonusWinUI", Held<Text>("bonusWin", t), "m_totalAccessories", Held<Text>("accessories", t),
			"m_equipButton", Held("UIButton", "equip", t), "m_shareButton", Held("UIButton", "share", t));
	}

	// The prize's picture: its name text carries the gradient and outline the picture recolours.
	static void PrizeRender(Component ui)
	{
		((Component)Get(ui, "m_prizeRenderPrefab")).transform.position = new Vector3(100f, 0f, 0f);	// its studio (the won kong's node) away from the level
		GameObject name = ((Component)Get(Get(ui, "m_prizeRenderPrefab"), "m_characterName")).gameObject;
		name.AddComponent(T("Gradient"));
		name.AddComponent<Outline>();
	}

	static Component Held<C>(string holder, Transform parent) where C : Component
	{
		return NewObject(holder + "Part", NewObject(holder, parent, true).transform, true).AddComponent<C>();
	}

	static Component Held(string type, string holder, Transform parent) { return Make(type, holder + "Part", NewObject(holder, parent, true).transform); }
	#endregion

	// The UI prefab: its screens and the dialog are children, hidden until shown (UI.Init shows the title); the fader covers the screen.
	static Component UIPrefab()
	{
		GameObject ui = NewObject("ui", null, true);
		GameObject fader = NewObject("fader", ui.transform, true);
		fader.AddComponent<Image>();
		fader.AddComponent<CanvasGroup>();
		fader.SetActive(false);
		Component made = Make("UI", ui, "m_fader", fader.transform, "m_results", Results(ui.transform), "m_pachinko", PachinkoScreen(ui.transform));
		PrizeRender(made);
		Customize((Component)Get(made, "m_customize"));
		Button language = (Button)Get(Get(made, "m_languageSelect"), "m_languageButtonPrefab");
		NewObject("label", language.transform, true).AddComponent<Text>();	// the language's name on its button
		Set(Get(made, "m_scoreboard"), "m_beatSelfParticle", NEW_BEST_PARTICLE, "m_beatFriendParticle", NEW_BEST_PARTICLE);
		CharacterSelect((Component)Get(made, "m_characterSelect"));
		Component dialog = (Component)Get(made, "m_dialog");
		for (int i = 0; i < 3; i++)	// the dialog's buttons: each with its label, in a holder of its own (the dialog hides an unused button's holder)
		{
			Transform button = ((Component)Get(dialog, "m_button" + i)).transform;
			button.SetParent(NewObject("button" + i + "Holder", dialog.transform, true).transform, false);
			NewObject("label", button, true).AddComponent<Text>();
		}
		Set(Get(Get(Get(made, "m_challengeTitle"), "m_leaderboard"), "m_tutorialInfo"), "m_tutorialStrings",	// the daily challenge's tutorial pages
			new[] { "GAME/DAILY_TUTORIAL_0", "GAME/DAILY_TUTORIAL_1", "GAME/DAILY_TUTORIAL_2", "GAME/DAILY_TUTORIAL_3", null });
		Component challenge = (Component)Get(made, "m_challengeTitle");	// the daily challenge's three hearts, in their holder
		Image[] hearts = new Image[3];
		for (int i = 0; i < hearts.Length; i++) hearts[i] = NewObject("heart" + i, ((Component)Get(challenge, "m_lifeHolder")).transform, true).AddComponent<Image>();
		Set(challenge, "m_lives", hearts);
		Component friendProfile = (Component)Get(Get(Get(made, "m_challengeTitle"), "m_leaderboard"), "m_friendProfile");
		foreach (string button in new[] { "m_backButton", "m_sendChallengeButton", "m_continueButton" })	// the friend card shows or hides each button's holder
			((Component)Get(friendProfile, button)).transform.SetParent(NewObject(button.Substring(2) + "Holder", friendProfile.transform, true).transform, false);
		// the store: a coin tile (UICoinBuy finds its "price" text) and the promo-code screen's input
		Component coinTile = Make("UICoinBuy", "coinBuy0", ((Component)Get(made, "m_purchases")).transform, "m_offerId", COIN_OFFER);
		NewObject("price", coinTile.transform, true).AddComponent<Text>();
		NewObject("input", ((Component)Get(made, "m_redeemScreen")).transform, true).AddComponent<InputField>();
		foreach (FieldInfo f in made.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			if (f.GetValue(made) is Component screen && (T("UIScreen").IsInstanceOfType(screen) || T("UIScroller").IsInstanceOfType(screen) || T("UIDialog").IsInstanceOfType(screen))) screen.gameObject.SetActive(false);
		Component title = (Component)Get(made, "m_title");	// the title's game-services panel shows only when asked for; what the title shows or hides through its holder sits in one
		((Component)Get(title, "m_gameServicesScreen")).gameObject.SetActive(false);
		foreach (string held in new[] { "m_characters", "m_prizes", "m_gameServices", "m_collectableCount" })
			Holder((Component)Get(title, held));
		foreach (string button in new[] { "m_options", "m_prizes", "m_characters", "m_purchases", "m_hatCycle", "m_gameServices", "m_headStartToggle", "m_eventButton" })
			((Selectable)Get(title, button)).interactable = false;	// off until the tutorial is over (UITitle.EnableButtons)
		((CanvasGroup)Get(title, "m_challengeButton")).interactable = false;
		return made;
	}

	// Puts the component's object into a new holder object where it was; returns the component.
	static Component Holder(Component c)
	{
		GameObject holder = NewObject(c.name + "Holder", c.transform.parent, true);
		c.transform.SetParent(holder.transform, false);
		return c;
	}

	// Customize: the five expression faces shown while the face photos are taken (blank), the sound panel's button
	// and glow for each sound, and the AudioSource beside it that records and plays the voice.
	static void Customize(Component customize)
	{
		Set(customize, "m_emoFaces", System.Array.ConvertAll(new int[5], i => (Texture)new Texture2D(1, 1)));
		object[] buttons = new object[(int)CustomCharacterManager.SoundType.TOTAL];
		Image[] glows = new Image[buttons.Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i] = Make("UIButton", "sound" + i, customize.transform);
			glows[i] = NewObject("soundGlow" + i, customize.transform, true).AddComponent<Image>();
		}
		Set(customize, "m_soundButtons", List("UIButton", buttons), "m_soundButtonsGlows", glows);
		customize.gameObject.AddComponent<AudioSource>();
	}

	#region Character select
	// Character select's three page backings (the pages on and beside the screen) and its page dots.
	static void CharacterSelect(Component scroller)
	{
		object[] backings = new object[3];
		for (int i = 0; i < backings.Length; i++) backings[i] = Make("UICharacterSelectBacking", "backing" + i, scroller.transform);
		Set(scroller, "m_rects", List("UICharacterSelectBacking", backings));
		Component dots = (Component)Get(scroller, "m_dots");	// a dot a page
		Image[] images = new Image[8];
		for (int i = 0; i < images.Length; i++) images[i] = NewObject("dot" + i, dots.transform, true).AddComponent<Image>();
		Set(dots, "m_dots", images);
	}
	#endregion
}
