using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Jobs 11-18 (characters, looks and themes): each from the booted title, through the game's own handlers
// (the ones the prefabs' buttons called) and the player's drags.
[Collection("Engine")]
public class JobsCharacterTests
{
	const string GORILLA = "gorilla";	// the host's second kong of the set
	const string THEME_EARTH = "themeEarth";	// the host's theme to buy
	const string MAGIC_ORB = "magicOrb";	// the host's premium kong
	const string EARTH = "earth";	// the host's Share-the-Meal kong
	const string CUSTOM = "custom0";	// the host's first Kong Me kong
	static void Boot()
	{
		Host.Boot(Path.Combine(Path.GetTempPath(), "jobs-char-" + Guid.NewGuid().ToString("N")));
		UnityEngine.Random.InitState(1);	// the same throws each run
	}

	// The character of that template among the live ones (null if none).
	static CharacterBase Find(string templateId)
	{
		foreach (string entityClass in new[] { "character", "characterCustom" })
		{
			List<EntityBase>.Enumerator e;
			if (Game.Entities.GetActiveEntities(entityClass, out e))
				while (e.MoveNext())
					if (((CharacterBase)e.Current).Template.Id == templateId) return (CharacterBase)e.Current;
		}
		return null;
	}

	static Vector2 Screen(Vector2 world) { return Camera.main.WorldToScreenPoint(world); }

	// The player drags the kong back from its node with a full pull and lets go, so that it flies through target (or
	// as high towards it as it goes: a node catches it within its reach); then frames run.
	static void Sling(CharacterBase kong, Vector2 target)
	{
		const float SPEED = 30f, GRAVITY = 7f * 9.81f;	// the full pull: the host's jump mapping gives speed 10..30 for pull 0.5..3
		Vector2 node = kong.Node.Transform.position, from = node;
		Vector2 pull = Vector2.zero;
		for (int i = 0; i < 3; i++)	// the kong leaves from where it is pulled to: aim from there
		{
			float dx = target.x - from.x, dy = target.y - from.y;
			float angle = Mathf.Atan((SPEED * SPEED - Mathf.Sqrt(Mathf.Max(0f, SPEED * SPEED * SPEED * SPEED - GRAVITY * (GRAVITY * dx * dx + 2f * dy * SPEED * SPEED)))) / (GRAVITY * Mathf.Abs(dx)));
			Vector2 dir = new Vector2(Mathf.Sign(dx) * Mathf.Cos(angle), Mathf.Sin(angle));
			pull = node - dir * (0.5f + (SPEED - 10f) / 20f * 2.5f);
			from = pull;
		}
		Input.SetMouse(Screen(kong.Transform.position), true);
		Engine.Run(2);
		Input.SetMouse(Screen(pull), true);
		Engine.Run(10);
		Input.SetMouse(Screen(pull), false);
		Engine.Run(240);
	}

	[Fact]
	public void ChoosingACharacterSlingsItToTheStartNodeAndSavesIt()
	{
		Boot();
		Game.Inventory.UnlockCharacter(GORILLA);	// the player has won a second kong

		Game.UI.Title.OnClickedCharacterSelect();
		Engine.Run(60);
		Sling(Find(GORILLA), Game.Level.GetStartNode().Transform.position);

		Assert.Equal(GameStateNormalGame.ID, Game.State.CurrentStateID);
		Assert.Equal(GORILLA, Game.Save.GetStringValue(GameSave.KeyString.SELECTED_CHAR));
		Assert.Equal(GORILLA, Game.Player.Template.Id);
		Assert.True(Game.Player.IsOnStartNode());
		Assert.Empty(Engine.Errors);

		Game.Inventory.UnlockHat(Game.Player.Template, HatDefines.HatId.WEST);	// a hat won for it
		Game.UI.Title.OnClickedHatCycle();
		Assert.Equal(HatDefines.HatId.WEST, Game.Player.GetHat());
		Assert.Equal(HatDefines.HatId.WEST, Game.Inventory.GetHatEquipped(Game.Player.Template));
		Game.UI.Title.OnClickedHatCycle();
		Assert.Equal(HatDefines.HatId.NONE, Game.Player.GetHat());
		Assert.Equal("Gorilla", Game.UI.Title.CharacterName.text);
	}

	// Job 12: in character select the player pages to the next theme (the world previews it); unpaid, the theme
	// stays locked and going back restores the selected one; paid, it is unlocked, worn and kept on the title.
	[Fact]
	public void BuyingAThemeUnlocksAndWearsItOnlyWhenPaid()
	{
		Boot();
		Game.UI.Title.OnClickedCharacterSelect();
		Engine.Run(60);

		Game.UI.CharacterSelect.OnClickNextTheme();
		Assert.Equal(THEME_EARTH, Game.Inventory.CurrentTheme.Id);	// the preview
		Game.UI.CharacterSelect.OnClickThemeUnlock();	// the player cancels at the store
		Engine.Run(30);
		Assert.False(Game.Inventory.IsThemeUnlocked(THEME_EARTH));
		Game.UI.CharacterSelect.OnClickBackFromTheme();
		Assert.Equal("themeDefault", Game.Inventory.CurrentTheme.Id);

		Game.UI.CharacterSelect.OnClickNextTheme();
		GooglePlayBilling.BillingClient.TestMarkNextPurchasePaid("com.torlavan.sling.themeearth");
		Game.UI.CharacterSelect.OnClickThemeUnlock();
		Engine.Run(30);
		Game.UI.CharacterSelect.GoBackToTitle();
		Engine.Run(120);

		Assert.True(Game.Inventory.IsThemeUnlocked(THEME_EARTH));
		Assert.Equal(THEME_EARTH, Game.Inventory.CurrentTheme.Id);
		Assert.Equal(GameStateNormalGame.ID, Game.State.CurrentStateID);
		Assert.Empty(Engine.Errors);
	}

	// Job 13: on the premium page the magic orb bundle is bought.
	[Fact]
	public void PaidMagicOrbBundleUnlocksAndSelectsTheKongUnpaidGivesNothing()
	{
		Boot();
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("bundlePrompt");	// the title's bundle prompt has been seen: the premium page shows
		Game.UI.Title.OnClickedCharacterSelect();
		Engine.Run(60);
		Game.UI.CharacterSelect.m_buttonRight.onClick.Invoke();
		Engine.Run(60);
		Assert.NotNull(Find(MAGIC_ORB));
		BuyBundle(Game.UI.CharacterSelect.OnBuyPremium, "com.torlavan.sling.random", MAGIC_ORB);
	}

	// The page's bundle bought (buy, the page's button): unpaid, nothing; paid (product), its kong is unlocked, jumps
	// to the start node and is selected.
	static void BuyBundle(Action buy, string product, string kong)
	{
		buy();
		Engine.Run(30);
		Assert.False(Game.Inventory.IsCharacterUnlocked(kong));
		Assert.Equal(GameStateCharSelect.ID, Game.State.CurrentStateID);

		GooglePlayBilling.BillingClient.TestMarkNextPurchasePaid(product);
		buy();
		Engine.Run(200);

		Assert.True(Game.Inventory.IsCharacterUnlocked(kong));
		Assert.Equal(GameStateNormalGame.ID, Game.State.CurrentStateID);
		Assert.Equal(kong, Game.Save.GetStringValue(GameSave.KeyString.SELECTED_CHAR));
		Assert.True(Game.Player.IsOnStartNode());
		Assert.Empty(Engine.Errors);
	}

	// Job 13: with the Earth kong on in the title data's game parameters, character select has the Earth page with its
	// price, and "more info" opens the legal screen; the Earth bundle is bought like the magic orb's, and ends the ads.
	[Fact]
	public void PaidEarthBundleUnlocksAndSelectsTheEarthKongUnpaidGivesNothing()
	{
		Boot();
		PlayFab.PlayFabServer.TitleData["gameParams"] = "{\"kong.earth.available\":1,\"kong.earth.minversion\":1}";
		try
		{
			Game.Backend.DoFirstLoginWithoutFacebook();	// the first-login dialog's "no Facebook" button: the title data arrives
			Engine.Run(60);
			Game.UI.Title.OnClickedCharacterSelect();
			Engine.Run(60);
			Game.UI.CharacterSelect.m_buttonRight.onClick.Invoke();
			Engine.Run(60);
			Assert.NotNull(Find(EARTH));
			Assert.Equal("$2.99", Play.Field<UnityEngine.UI.Text>(Game.UI.CharacterSelect, "m_earthCost").text);
			Game.UI.CharacterSelect.EarthBundleMoreInfo();
			Engine.Run(60);
			Assert.True(Game.UI.EarthLegal.IsShowing());
			Game.UI.CharacterSelect.EarthBundleMoreInfoDismiss();
			Engine.Run(60);
			BuyBundle(Game.UI.CharacterSelect.OnBuyEarth, "com.torlavan.sling.earth", EARTH);
			Assert.False(AdsDefines.IsNotASpender());	// and no more ads
		}
		finally { BackendManager.ShouldShowEarthKong = false; }	// a static: the next boot starts like a new process
	}

	// With a Kong Me kong (its first accessory won), the player opens customize on the custom page and slings the kong
	// onto the customize node.
	static CharacterBase CustomizeKong()
	{
		Game.CustomCharacters.UnlockAccessory("accessoryTop0");
		Game.UI.Title.OnClickedCharacterSelect();
		Engine.Run(60);
		Game.UI.CharacterSelect.m_buttonRight.onClick.Invoke();
		Engine.Run(60);
		CharacterBase kong = Find(CUSTOM);
		Game.UI.CharacterSelect.OnCustomize();
		Engine.Run(60);
		Sling(kong, Game.Level.GetCustomizeNode().Transform.position);
		return kong;
	}

	// Job 14: the kong on the customize node gets an accessory; a second Kong Me kong slung onto the node sends the
	// first back to its slot; closing customize, the second drops back to its slot too, the first's look saved.
	[Fact]
	public void CustomizingAKongMeKongSavesItsAccessory()
	{
		Boot();
		Game.CustomCharacters.UnlockAccessory("accessoryTop1");	// three accessories won: a second Kong Me kong
		Game.CustomCharacters.UnlockAccessory("accessoryMid0");
		CharacterBase kong = CustomizeKong();
		Assert.Equal(GameStateCustomize.ID, Game.State.CurrentStateID);
		Assert.Equal("tplCustomize", kong.Node.Template.Id);

		Game.UI.Customize.OnChangeTopAccessory(true);
		CharacterBase second = Find("custom1");
		Sling(second, Game.Level.GetCustomizeNode().Transform.position);
		Assert.Equal("tplCustomize", second.Node.Template.Id);
		Assert.Equal("tplCharSelect", kong.Node.Template.Id);
		Game.UI.CharacterSelect.OnCustomize();
		Engine.Run(120);

		Assert.Equal(GameStateCharSelect.ID, Game.State.CurrentStateID);
		Assert.Equal("tplCharSelect", second.Node.Template.Id);
		Assert.Equal("accessoryTop0", CustomCharacterManager.CharacterDefinition.Load(CustomCharacterManager.CustomCharacterSlot.CUSTOM_0).accessory0);
		Assert.Empty(Engine.Errors);
	}

	// Job 15: the player takes face photos and records a voice, but denies the camera and microphone: each asks
	// for the permission, then explains why with a way to the settings; no photo or sound is kept.
	[Fact]
	public void FaceAndVoiceWithoutPermissionAskThenExplainAndKeepNothing()
	{
		Boot();
		CharacterBase kong = CustomizeKong();

		Game.UI.Customize.OnPhotoMode();
		Assert.Equal(0.5f, Play.Field<UnityEngine.UI.Image>(Game.UI.SingleKongRender, "m_vignette").color.a);	// the photo's backing detail, half seen
		Game.UI.Customize.OnTakeFacePic();
		Engine.Run(60);
		Assert.Contains("requestPermissions:android.permission.CAMERA", Prime31.EtceteraAndroid.Calls);
		Assert.NotNull(Prime31.EtceteraAndroid.AlertButtons);
		Prime31.EtceteraAndroid.TestPressAlertButton(Prime31.EtceteraAndroid.AlertButtons[1]);	// cancel

		Game.UI.Customize.OnSoundMode();
		Game.UI.Customize.OnRecordSound();
		Engine.Run(60);
		Assert.Contains("requestPermissions:android.permission.RECORD_AUDIO", Prime31.EtceteraAndroid.Calls);
		Assert.NotNull(Prime31.EtceteraAndroid.AlertButtons);

		CustomCharacterManager.CharacterDefinition definition = kong.Template.GetCustomDefinition();
		Assert.False(definition.HasExpressionPhoto(CustomCharacterManager.FaceType.IDLE0));
		Assert.Null(definition.GetExpressionSound(CustomCharacterManager.SoundType.VOCAL0));
		Assert.Empty(Engine.Errors);
	}

	// Job 15, allowed: the player grants the camera and takes the face photos (each expression in turn): the kong
	// wears the new face, saved; then grants the microphone and records a voice: saved as a WAV file and played back.
	[Fact]
	public void FaceAndVoiceWithPermissionAreSavedAndWorn()
	{
		Boot();
		CharacterBase kong = CustomizeKong();
		CustomCharacterManager.CharacterDefinition definition = kong.Template.GetCustomDefinition();

		Game.UI.Customize.OnFaceMode();
		Prime31.EtceteraAndroid.TestGrantPermission("android.permission.CAMERA");
		Game.UI.Customize.OnTakeFacePic();
		Engine.Run(60 * 20);	// four expressions, 3.5 s each
		Assert.Same(definition.MaterialFaceStatic, Play.Field<MeshRenderer>(Play.Get(kong, "m_face"), "m_faceRender").sharedMaterial);
		Assert.NotSame(Play.Get(Game.CustomCharacters, "m_defaultFace"), definition.GetExpressionPhoto(CustomCharacterManager.FaceType.IDLE0, out _));

		Game.UI.Customize.OnSoundMode();
		Prime31.EtceteraAndroid.TestGrantPermission("android.permission.RECORD_AUDIO");
		Game.UI.Customize.OnRecordSound();
		Engine.Run(60 * 3);
		AudioClip voice = definition.GetExpressionSound(CustomCharacterManager.SoundType.VOCAL0);
		Assert.NotNull(voice);
		Assert.Same(voice, Game.UI.Customize.GetComponent<AudioSource>().clip);	// played back

		CustomCharacterManager.CharacterDefinition saved = CustomCharacterManager.CharacterDefinition.Load(CustomCharacterManager.CustomCharacterSlot.CUSTOM_0);
		saved.LoadAssets();	// as the next start loads it: the photos' PNG files and the voice's WAV file
		Assert.True(saved.HasExpressionPhoto(CustomCharacterManager.FaceType.DIE));
		Assert.NotNull(saved.GetExpressionSound(CustomCharacterManager.SoundType.VOCAL0));
		Assert.Empty(Engine.Errors);
	}

	// Job 16: on the custom page the player opens the Kong Me bundle and buys it, but the store answers unpaid:
	// no slot or accessory is unlocked.
	[Fact]
	public void UnpaidKongMeBundleUnlocksNoSlots()
	{
		Boot();
		Game.CustomCharacters.UnlockAccessory("accessoryTop0");
		Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.DONE_CUSTOMIZE_UNLOCK);	// the unlock hint has been seen
		Game.UI.Title.OnClickedCharacterSelect();
		Engine.Run(60);
		Game.UI.CharacterSelect.m_buttonRight.onClick.Invoke();
		Engine.Run(60);

		Game.UI.CharacterSelect.OnUnlock();
		Engine.Run(30);
		Assert.True(Game.UI.CustomBundle.IsShowing());
		Assert.Equal("$2.99", ((UnityEngine.UI.Text)typeof(UICustomBundle).GetField("m_price", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Game.UI.CustomBundle)).text);	// three slots locked
		Game.UI.CustomBundle.OnPurchaseBundle();
		Engine.Run(60);

		Assert.Equal(3, Game.CustomCharacters.GetNumLockedCustoms());
		Assert.Equal(1, Game.CustomCharacters.GetNumUnlockedAccessories());
		Assert.False(Game.Inventory.IsCharacterUnlocked("custom1"));
		Assert.Empty(Engine.Errors);
	}

	// Job 17: in character select the player takes a photo of the kongs and shares it: the share sheet gets the
	// picture as a PNG and the game's message.
	[Fact]
	public void CharacterSelectPhotoIsSharedAsAPngWithItsMessage()
	{
		Boot();
		Game.UI.Title.OnClickedCharacterSelect();
		Engine.Run(60);

		Game.UI.CharacterSelect.TakeScreenie();
		Engine.Run(60);
		Assert.True(Game.UI.PhotoDialog.IsOpen());
		Game.UI.PhotoDialog.SharePhoto();

		StuckPixel.SPAndroidShare.Share share = Assert.Single(StuckPixel.SPAndroidShare.Shared);
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, share.image[..4]);
		Assert.Equal("I have 1 of 5 kongs in the Jungle set! http://share.example/game", share.text);
		Assert.Empty(Engine.Errors);
	}

	// The player presses the kong, pulls it by (pixels) and lets go.
	static void Pull(Vector2 by)
	{
		Vector2 at = Screen(Game.Player.Transform.position);
		Input.SetMouse(at, true);
		Engine.Run(2);
		Input.SetMouse(at + by, true);
		Engine.Run(10);
		Input.SetMouse(at + by, false);
		Engine.Run(5);
	}

	// Job 18: with replays turned on in the options, a run is recorded from the sling off the start node to the
	// fall; on the results the player shares the recording: the recorder's preview shows it.
	[Fact]
	public void ReplaysOnRecordARunAndShowItFromTheResults()
	{
		Boot();
		Game.UI.Title.OnOptions();
		Engine.Run(60);
		UnityEngine.UI.Slider toggle = (UnityEngine.UI.Slider)typeof(UIOptions).GetField("m_replaysToggle", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Game.UI.Options);
		toggle.value = 1;
		Game.UI.Options.OnChangeReplaysOption();
		Game.UI.Options.OnBack();
		Engine.Run(120);

		Pull(new Vector2(0f, -300f));	// up to the first node: the run starts, recorded
		Assert.True(ScreenRecorder.IsRecording);
		for (int i = 0; i < 120 && !Game.Player.IsAttached; i++) Engine.Frame();
		Pull(new Vector2(300f, -300f));	// sideways off it: the kong falls and the run ends
		UIResults results = (UIResults)typeof(UI).GetField("m_results", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Game.UI);
		for (int i = 0; i < 600 && (!results.IsShowing() || ScreenRecorder.IsRecording); i++) Engine.Frame();	// (recorded a moment past the fall)
		Assert.True(results.IsShowing());
		Assert.False(ScreenRecorder.IsRecording);

		results.ShareRecording();
		Assert.NotNull(ScreenRecorder.LastPreviewed);
		Assert.Empty(Engine.Errors);
	}
}
