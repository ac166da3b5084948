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

	// The player drags the kong back from its node and lets go, so that it flies through target; then frames run.
	static void Sling(CharacterBase kong, Vector2 target)
	{
		const float SPEED = 28f, GRAVITY = 7f * 9.81f;	// the host's jump mapping: pull 0.5..3 gives speed 10..30
		Vector2 node = kong.Node.Transform.position, from = node;
		Vector2 pull = Vector2.zero;
		for (int i = 0; i < 3; i++)	// the kong leaves from where it is pulled to: aim from there
		{
			float dx = target.x - from.x, dy = target.y - from.y;
			float angle = Mathf.Atan((SPEED * SPEED - Mathf.Sqrt(SPEED * SPEED * SPEED * SPEED - GRAVITY * (GRAVITY * dx * dx + 2f * dy * SPEED * SPEED))) / (GRAVITY * Mathf.Abs(dx)));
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
		GooglePlayBilling.BillingClient.TestMarkNextPurchasePaid("com.torlavan.sling.earth");
		Game.UI.CharacterSelect.OnClickThemeUnlock();
		Engine.Run(30);
		Game.UI.CharacterSelect.GoBackToTitle();
		Engine.Run(120);

		Assert.True(Game.Inventory.IsThemeUnlocked(THEME_EARTH));
		Assert.Equal(THEME_EARTH, Game.Inventory.CurrentTheme.Id);
		Assert.Equal(GameStateNormalGame.ID, Game.State.CurrentStateID);
		Assert.Empty(Engine.Errors);
	}

	// Job 13: on the premium page the magic orb bundle is bought: unpaid, nothing; paid, the kong is unlocked.
	[Fact]
	public void PaidMagicOrbBundleUnlocksTheKongUnpaidGivesNothing()
	{
		Boot();
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("bundlePrompt");	// the title's bundle prompt has been seen: the premium page shows
		Game.UI.Title.OnClickedCharacterSelect();
		Engine.Run(60);
		Game.UI.CharacterSelect.m_buttonRight.onClick.Invoke();
		Engine.Run(60);
		Assert.NotNull(Find(MAGIC_ORB));

		Game.UI.CharacterSelect.OnBuyPremium();
		Engine.Run(30);
		Assert.False(Game.Inventory.IsCharacterUnlocked(MAGIC_ORB));
		Assert.Equal(GameStateCharSelect.ID, Game.State.CurrentStateID);

		GooglePlayBilling.BillingClient.TestMarkNextPurchasePaid("com.torlavan.sling.random");
		Game.UI.CharacterSelect.OnBuyPremium();
		Engine.Run(200);

		Assert.True(Game.Inventory.IsCharacterUnlocked(MAGIC_ORB));
		Assert.Empty(Engine.Errors);
	}
}
