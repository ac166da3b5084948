/*
 * Adds hats to a character. Equipping swaps the current hat sprite and hat limb for the new hat's
 * pieces. Gaining a hat records it in the inventory, equips it, triggers a cheer and, shortly
 * after, slow motion. InitHat is the only place that builds hat pieces, and DespawnAccessories,
 * which it calls first, undoes them.
 */
using System;
using UnityEngine;

public class Character : CharacterBase
{
    [NonSerialized]
    private HatDefines.HatId m_hatId;
    [SerializeField]
    private Material m_basicMaterial;

    [NonSerialized]
    private Limb m_hatLimb;
    [NonSerialized]
    private CharacterSprite m_hatSprite;

    public override void OnAllocate()
	{
		base.OnAllocate();
	}
	
	public override void InitTemplateChild()
	{
		InitLimbs();
	}

    private void InitHat(HatDefines.HatId hatId)
    {
        // The old hat's pieces are removed before the new id is stored, so they do not remain
        // alongside the new hat.
        if (m_hatId != HatDefines.HatId.NONE)
        {
            DespawnAccessories();
        }

        m_hatId = hatId;

        if (m_hatId != HatDefines.HatId.NONE)
        {
            SpriteTemplate hatSpriteTemplate = Template.GetHatTemplate(m_hatId);
            if (hatSpriteTemplate.IsValid)
            {
                bool attachToHead = false;
                // A template placed under a transform named face attaches to the head; any other
                // uses the other attach point.
                if (hatSpriteTemplate.Transform.parent.name == "face")
                {
                    attachToHead = true;
                }

                m_hatSprite = Game.CustomCharacters.SpawnSprite(GetAttachTransform(attachToHead), hatSpriteTemplate);
            }
        }


        CharacterTemplateLimb limbTemplate = Template.GetHatLimb(m_hatId);
        if (limbTemplate != null)
        {

            // A hat limb either re-templates the body limb whose template matches m_replaceLimb or
            // spawns a new limb; if no limb matches, m_hatLimb stays unset.
            if (limbTemplate.m_replaceLimb != null)
            {
                // find the limb.
                for (int i = 0; i < m_limbsAdded.Count; i++)
                {
                    if (m_limbsAdded[i].Template == limbTemplate.m_replaceLimb)
                    {
                        m_limbsAdded[i].InitTemplate(limbTemplate);
                        m_hatLimb = m_limbsAdded[i];
                        break;
                    }
                }
            }
            else
            {
                bool attachToHead = false;
                if (limbTemplate.transform.parent.name == "face")
                {
                    attachToHead = true;
                }
                Limb limbLowPriority = Game.CustomCharacters.SpawnLimb(GetAttachRigidBody(attachToHead), GetAttachTransform(attachToHead), limbTemplate);
                m_hatLimb = limbLowPriority;
            }
        }

        if (IsAttached)
        {
            ShowArms();
        }
        else
        {
            HideArms();
        }

        // The sorting layer is reapplied so newly spawned hat renderers draw on the character's
        // current layer.
        m_transform.SetSortingLayerOnAllRenderers(m_currentSortingLayer);

    }

    protected override void DespawnAccessories()
    {
        if (m_hatLimb.NotNull()
            && m_hatLimb.Template.NotNull())
        {
            // A replaced body limb is returned to its original template instead of being
            // despawned, because it is one of the character's own limbs.
            if (m_hatLimb.Template.m_replaceLimb != null)
            {
                m_hatLimb.InitTemplate(m_hatLimb.Template.m_replaceLimb);
            }
            else
            {
                m_hatLimb.Despawn();
            }
        }
        m_hatLimb = null;

        if (m_hatSprite.NotNull())
        {
            m_hatSprite.Despawn();
        }
        m_hatSprite = null;

    }

    //Request a new hat from inventory if it can equip one
    public override void EquipNextHat()
    {
        // The hat is applied only when the inventory reports that it moved to a next hat.
        if (Game.Inventory.SetEquippedHatNext(Game.Player.Template))
        {
            InitHat(Game.Inventory.GetHatEquipped(Template));
        }
    }

    public override void EquipHat(HatDefines.HatId hat)
    {
        if (Template.HasHatSupport(hat))
        {
            InitHat(hat);
        }
    }

    public override HatDefines.HatId GetHat()
    {
        return m_hatId;
    }

    internal override void GotHat(HatDefines.HatId hat)
    {

        // NONE means a random locked hat for this character's template is chosen.
        if (hat == HatDefines.HatId.NONE)
        {
            hat = Game.Inventory.GetRandomLockedHat(this.Template);
        }

        //Set in inventory
        Game.Inventory.UnlockHat(this.Template, hat);
        Game.Inventory.SetHatEquipped(this.Template, hat);

        InitHat(hat);
        TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_CHEER);

        //Short delay before slo mo
        LeanTween.delayedCall(0.06f, DelayedGetHat);
    }

    /// <summary>
    /// GotHat delays this by 0.06 s, so slow motion begins just after the cheer.
    /// </summary>
    private void DelayedGetHat()
    {
        Game.Instance.SlowMoEffect.DoSloMo(SlowMoDefines.GET_HAT);
    }

}
