/*
 * Drives a player character built from a custom definition, covering its body material, colour,
 * scale, face mode and per-slot accessories. Each slot gets an AccessoryObjects holder that spawns
 * the accessory's limbs and sprites, tracks them, and despawns them when the slot is replaced.
 * OnAllocate must run first, because it creates those holders and caches the custom face.
 * InitTemplateChild then clears every slot, sets the face mode, rebuilds limbs, the
 * coloured-sprite list and accessories, and reapplies the sorting layer. A template with no custom
 * definition counts as a dummy: it falls back to the base body material and loads no accessories
 * from a definition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//---------------------------------------------------
//	Character
//
//	Player Character Custom
//
//---------------------------------------------------

public class CharacterCustom : CharacterBase
{
	public const string TEMPLATE_DUMMY = "customDummy";
	const int ACCESSORY_SPRITES_MAX = 3;
	const int ACCESSORY_LIMBS_MAX = 3;

	//---------------------------------------------------
	//	AccessoryObjects
	//---------------------------------------------------
	public class AccessoryObjects
	{
		/// <summary>
		/// Every limb and sprite spawned for this slot's current accessory. ClearAccessory despawns
		/// and empties it, so each holder owns only what it spawned itself.
		/// </summary>
		List<EntityBase> m_addedObjects = new List<EntityBase>();

		internal AccessoryObjects(CustomCharacterManager.CustomCharacterSlot slot, Transform parent)
		{
		}

		/// <summary>
		/// Replaces whatever this slot held, because the old objects are despawned first, so
		/// passing null simply empties the slot. Limbs are spawned before sprites, both under the
		/// attach point the parent picks from m_attachToFace.
		/// </summary>
		internal void SetAccessory(CustomAccessory accessory, List<SpriteRenderer> colouredSprites, CharacterCustom parent)
		{
			ClearAccessory();
			if(accessory.NotNull())
			{
				// Init runs before the accessory's limbs and sprites are read below.
				accessory.Init();
				ApplyLimbs(accessory, parent.GetAttachRigidBody(accessory.m_attachToFace), parent.GetAttachTransform(accessory.m_attachToFace));

				if(accessory.GetNumSprites() > 0)
				{
					ApplySprites(accessory, parent.GetAttachTransform(accessory.m_attachToFace));
				}
			}
		}

		private void ApplySprites(CustomAccessory accessory, Transform transform)
		{
			for(int i = 0; i < accessory.Sprites.Length; ++i)
			{
				// Only non-null spawns are tracked, so a failed spawn is never despawned later.
				CharacterSprite spr = Game.CustomCharacters.SpawnSprite(transform, accessory.Sprites[i]);
				if(spr.NotNull())
				{
					m_addedObjects.Add(spr);
				}
			}
		}

		private void ApplyLimbs(CustomAccessory accessory, Rigidbody2D body, Transform attachTransform)
		{
			for(int i = 0; i < accessory.Limbs.Length; ++i)
			{
				Limb limb = null;
				if(accessory.Limbs[i].m_replaceLimb.NotNull())
				{
				}
				else
				{
					limb = Game.CustomCharacters.SpawnLimb(body, attachTransform, accessory.Limbs[i]);
				}

				if (limb.NotNull())
				{
					m_addedObjects.Add(limb);
				}
			}
		}

		internal void ClearAccessory()
		{
			for(int i = 0; i < m_addedObjects.Count; ++i)
			{
				m_addedObjects[i].Despawn();
			}
			m_addedObjects.Clear();
		}

		/// <summary>
		/// Body-coloured sprites take the given material and all others are reset to the game's
		/// default sprite material, so calling this again fully overrides an earlier call.
		/// </summary>
		internal void SetCustomMaterial(Material material)
		{
			for(int i = 0; i < m_addedObjects.Count; ++i)
			{
				CharacterSprite sprite = m_addedObjects[i].GetComponent<CharacterSprite>();
				if(sprite.NotNull())
				{
					sprite.SpriteRenderer.material = sprite.IsBodyColoured ? material : Game.Instance.SpriteMaterial;
				}
			}
		}

		/// <summary>
		/// Entries that are not a Limb are skipped, so accessory sprites keep their own scale.
		/// </summary>
		internal void SetScaleMultiplier(float scale)
		{
			for (int i = 0; i < m_addedObjects.Count; ++i)
			{
				Limb limb = m_addedObjects[i] as Limb;
				if(limb.NotNull())
				{
					limb.SetScaleMultiplier(scale);
				}
			}
		}
	}

	//---------------------------------------------------
	//	Instance Data
	//---------------------------------------------------
	[NonSerialized]
	AccessoryObjects[] m_accessoryObjects;
	/// <summary>
	/// Set in OnAllocate by casting m_face; the face, camera and sound methods below all go through
	/// it.
	/// </summary>
	CharacterFaceCustom m_faceCustom;
	/// <summary>
	/// Renderers collected by InitCustomColouredSprites; the non-silhouette branch of
	/// SetMaterialOnSprites gives each of them the material.
	/// </summary>
	List<SpriteRenderer> m_customColouredSprites = new List<SpriteRenderer>();
	List<SpriteRenderer> m_customColouredAccessories = new List<SpriteRenderer>();

	//---------------------------------------------------
	//	Instance Methods
	//---------------------------------------------------
	public override void OnAllocate()
	{
		base.OnAllocate();
		// One holder per CustomCharacterSlot up to TOTAL_SLOTS, indexed by the slot's int value;
		// InternalSetAccessory indexes with a CustomAccessorySlot cast to int.
		m_accessoryObjects = new AccessoryObjects[(int)CustomCharacterManager.CustomCharacterSlot.TOTAL_SLOTS];
		for (int i = 0; i < m_accessoryObjects.Length; ++i)
		{
			m_accessoryObjects[i] = new AccessoryObjects((CustomCharacterManager.CustomCharacterSlot)i, m_bodySprite.transform.parent);
		}

		m_faceCustom = m_face as CharacterFaceCustom;
	}

	/// <summary>
	/// A custom character takes its body material from its definition, while a dummy, which has no
	/// definition, uses the base material.
	/// </summary>
	protected override Material GetBodyMaterial()
	{
		if(!IsDummyCharacter())
		{
			return GetCustomDefinition().MaterialBody;
		}
		else
		{
			return base.GetBodyMaterial();
		}
	}

	public CustomCharacterManager.CharacterDefinition GetCustomDefinition()
	{
		return Template.GetCustomDefinition();
	}

	internal void SetCustomColors(Vector3 hsv)
	{
		GetCustomDefinition().SetCustomColour(hsv);
	}

	/// <summary>
	/// The scale goes to the player scaler, the shadow and every slot's spawned limbs, so
	/// accessories stay in proportion with the body.
	/// </summary>
	internal void SetScale(float scale)
	{
		m_playerScaler.SetScaleMultiplier(scale);
		SetShadowScaleMultiplier(scale);
		for(int i = 0; i < m_accessoryObjects.Length; ++i)
		{
			m_accessoryObjects[i].SetScaleMultiplier(scale);
		}
	}

	public override void InitTemplateChild()
	{
		// Accessories are cleared before InitLimbs, and coloured sprites are collected after
		// InitLimbs but before InitAccessories. The list therefore holds the character's own
		// renderers and not the accessory parts added next.
		for (int i = 0; i < m_accessoryObjects.Length; ++i)
		{
			m_accessoryObjects[i].ClearAccessory();
		}
		if(IsDummyCharacter())
		{
			m_faceCustom.SetMode(CharacterFaceCustom.FaceMode.DUMMY);
		}
		else
		{
			m_faceCustom.SetMode(CharacterFaceCustom.FaceMode.NORMAL);
		}
		InitLimbs();
		InitCustomColouredSprites();
		InitAccessories();

		if(IsAttached)
			ShowArms();
		else
			HideArms();

		// Reapplied last so everything spawned above shares the character's current sorting layer.
		m_transform.SetSortingLayerOnAllRenderers(m_currentSortingLayer);
	}

	private void InitCustomColouredSprites()
	{
		m_customColouredSprites.Clear();
		// With includeInactive false, only renderers active at this moment are collected.
		m_transform.GetComponentsInChildren<SpriteRenderer>(false, m_customColouredSprites);
	}


	protected override void DespawnAccessories()
	{
		//Not used
	}

	

	private bool IsDummyCharacter()
	{
		return GetCustomDefinition() == null;
	}

	private void InitAccessories()
	{
		if(!IsDummyCharacter())
		{
			// Covers the first three CustomAccessorySlot values, cast from the loop index.
			// Whatever GetAccessory returns is applied, and a null result leaves the slot empty.
			for (int i = 0; i < ACCESSORY_SPRITES_MAX; ++i)
			{
				CustomCharacterManager.CustomAccessorySlot slot = (CustomCharacterManager.CustomAccessorySlot)i;
				CustomAccessory accessory = Game.CustomCharacters.GetAccessory(GetCustomDefinition().GetAccessoryBySlot(slot));
				InternalSetAccessory((CustomCharacterManager.CustomAccessorySlot)i, accessory);
			}
		}
	}

	/// <summary>
	/// Unlike InternalSetAccessory, this also repaints body-coloured parts with the body's shared
	/// material and reapplies the sorting layer, so newly spawned parts match the rest of the body.
	/// </summary>
	internal void SetAccessory(CustomCharacterManager.CustomAccessorySlot slot, CustomAccessory accessory)
	{
		InternalSetAccessory(slot, accessory);
		RecursiveSetBodyMaterialOnParts(m_bodySprite.transform.parent, m_bodySprite.sharedMaterial);
		m_transform.SetSortingLayerOnAllRenderers(m_currentSortingLayer);
	}

	private void InternalSetAccessory(CustomCharacterManager.CustomAccessorySlot slot, CustomAccessory accessory)
	{
		AccessoryObjects accessories = m_accessoryObjects[(int)slot];
		m_customColouredAccessories.Clear();
		accessories.SetAccessory(accessory, m_customColouredAccessories, this);
	}

	internal void UISetLiveCameraTex(Texture tex)
	{
		m_faceCustom.SetCameraFeed(tex);
	}

	internal void SetFaceMode(CharacterFaceCustom.FaceMode mode)
	{
		m_faceCustom.SetMode(mode);
	}

	internal void UISetFaceExpression(CustomCharacterManager.FaceType expression)
	{
		m_faceCustom.SetFaceExpression(expression);
	}

	internal void PlayCustomSound(CustomCharacterManager.SoundType expression)
	{
		m_faceCustom.PlayCustomExpressionSound(expression);
	}

	public override void DoDeathParticle(Vector2 particlePos)
	{
		// A non-empty live-event override replaces the death effect entirely. Otherwise the
		// template's death particle is spawned and recoloured.
		string fxOverride = Game.LiveEvents.GetDeathParticleEffectOverride();
		if (fxOverride.IsNullOrEmpty())
		{
			EntityParticle fx = Game.Entities.SpawnParticle(Template.m_particleDeath, particlePos, null, "Death/");

			//Fixing up the fx so it matches the player trail
			Color color = Game.Player.Template.GetCustomDefinition().GetLightColor();
			CustomParticleRecolour recolour = null;
			// If the spawn returned nothing, or the effect has no CustomParticleRecolour, the
			// recolour is skipped.
			if (fx)
			{
				if (recolour = fx.GetComponent<CustomParticleRecolour>())
				{
					for (int i = 0; i < recolour.ParticlesToRecolor.Length; ++i)
					{
						ParticleSystem.MainModule particleMain = recolour.ParticlesToRecolor[i].main;
						particleMain.startColor = color;
					}

				}
			}
		}
		else
		{
			Game.Entities.SpawnParticle(fxOverride, particlePos, null, "Death/");
		}
	}

	public override void DoDeathSound()
	{
		// The override sound plays in addition to the custom DIE sound, not instead of it.
		string audioOverride = Game.LiveEvents.GetDeathSoundOverride();
		if(audioOverride.NotNullOrEmpty())
		{
			Sound.Play(audioOverride);
		}
		PlayCustomSound(CustomCharacterManager.SoundType.DIE);
	}

	protected override void SetMaterialOnSprites(Material material, bool isSilluoette)
	{
		// Silhouette mode paints every sprite renderer. Otherwise only the cached renderers and
		// the body-coloured parts under the body's parent change.
		if (isSilluoette)
		{
			m_transform.SetMaterialOnAllSpriteRenderers(material);
		}
		else
		{
			for (int i = 0; i < m_customColouredSprites.Count; ++i)
			{
				m_customColouredSprites[i].material = material;
			}
			RecursiveSetBodyMaterialOnParts(m_bodySprite.transform.parent, material);
		}
	}

	/// <summary>
	/// Depth-first, children before the transform itself. Only CharacterSprite parts marked
	/// IsBodyColoured are changed.
	/// </summary>
	void RecursiveSetBodyMaterialOnParts(Transform trans, Material material)
	{
		for (int i = 0; i < trans.childCount; ++i)
		{
			RecursiveSetBodyMaterialOnParts(trans.GetChild(i), material);
		}

		CharacterSprite sprite = trans.GetComponent<CharacterSprite>();
		if(sprite.NotNull() && sprite.IsBodyColoured)
		{
			sprite.SpriteRenderer.material = material;
		}
	}

	/// <summary>
	/// Looks up the accessory by name and loads it into the slot recorded on its definition; an
	/// unknown name does nothing. This path needs no custom definition, so it also works for
	/// dummies.
	/// </summary>
	internal void DummySetAccessory(string accessory)
	{
		CustomCharacterManager.CustomAccessoryItem accessoryDefinition = Game.CustomCharacters.GetAccessoryItem(accessory);
		if(accessoryDefinition.NotNull())
		{
			CustomAccessory accessoryObj = accessoryDefinition.Load();
			InternalSetAccessory(accessoryDefinition.Slot, accessoryObj);
			RecursiveSetBodyMaterialOnParts(m_bodySprite.transform.parent, m_bodySprite.sharedMaterial);
			m_transform.SetSortingLayerOnAllRenderers(m_currentSortingLayer);
		}
		
	}

	internal void PreviewSoundVocalise(float length)
	{
		m_faceCustom.PreviewSound(length);
	}
}
