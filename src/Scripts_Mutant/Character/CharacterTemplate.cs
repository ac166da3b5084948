/*
 * Describes one character type. It holds inspector data (name, set id, occurrence, prize bonus,
 * particle and sound ids, physics, expressions and disposition) and builds SpriteTemplates for the
 * body, face, mouth, eye backing, silhouette, custom frame and hat anchors. Init finds parts by
 * child name and collects limb and eye markers. It then caches a bit mask of the hat ids the rig
 * can carry, which is why it must run before the hat, limb and eye accessors are used. Unlock
 * state is a second bit mask indexed by hat id. Any set bit means the character is unlocked, and
 * custom characters count as having every hat.
 */
using HeavyDutyInspector;
using System;
using System.Collections.Generic;
using UnityEngine;


public class CharacterTemplate : EntityTemplateBase
{
	#region ENUMS

	public enum OccurenceType
	{
		/// <summary>
		/// Values are explicit. CharacterSet reads this through its first member.
		/// </summary>
		NORMAL = 0,
		RARE = 1,
		PREMIUM = 2,
		THEME = 3,
        SEASONAL = 4,
        CUSTOM = 5,
	}

	public enum SpecialMaterialEnum
	{
		NORMAL,
		CHAMELEON
	}

	public enum SpecialEyesEnum
	{
		NORMAL,
		CHAMELEON
	}


	#endregion

	#region INSPECTOR

	[SerializeField]
	public string                   m_name = "CHAR/";
	[SerializeField]
	public SpecialMaterialEnum      m_specialMaterial;
	[SerializeField]
	public SpecialEyesEnum          m_specialEyes;
	[SerializeField]
	public string					m_characterSet;
	[SerializeField]
	private OccurenceType           m_occurrence;
    [SerializeField]
    private CustomCharacterManager.CustomCharacterSlot m_customSlot = CustomCharacterManager.CustomCharacterSlot.NOT_CUSTOM;

    [NonSerialized]
	private int                     m_unlockBits;
    [NonSerialized]
    private int                     m_supportedUnlockBits;

	[SerializeField]
	public int						m_prizeBonusCount = 1;
	[SerializeField]
	public string					m_prizeBonusId = string.Empty;
	[SerializeField]
	public NonCharacterPrizes		m_prizeBonus;
	[SerializeField]
	public string					m_prizeBonusDescription;
	[SerializeField]
	public float					m_collisionRadius = 0.8f;
	public Color                    m_shadowColour = Color.white;
	public float                    m_shadowScale = 1.0f; 

	public static string[] TEMPLATE_CUSTOM_ACCESSORY_PRIZES = new string[]{ "prizeAccessory0", "prizeAccessory1", "prizeAccessory2" };
	public static string[] TEMPLATE_CUSTOM_HAT_PRIZES = new string[]{ "prizeHat" };

	public string					m_particleDeath = "explosion";
	public string					m_particlePersistent = string.Empty;
    public string                   m_particlePersistentPachinko = string.Empty;
    public string					m_particleImpactBig = "levelBumpBig";
	public string					m_particleImpactSmall = "levelBumpSmall";
	public string					m_particleSling = string.Empty;
	public string					m_particleGrabNode = "grabNodeSnap";

	public Sprite                   m_spriteGrabbingArmLeft;
    public Sprite                   m_spriteGrabbingArmRight;
  
	[SerializeField]
	private CharacterPhysicsTemplate m_physics;
	public float                    m_shakeOnImpact;
	public bool                     m_despawnPersistentImmediately;

	public GibTemplate				m_gibs;

	[SerializeField]
	private CharacterExpressionSpriteFrames m_mouthExpressions;

    [SerializeField]
    private CharacterDisposition    m_disposition;

	[SerializeField]
	private RandomRange				faceTilt;

	[SerializeField]
	private UnityEngine.Mesh		faceCustomMesh;
	[SerializeField]
	private SpriteRenderer			faceCustomFrame;
	/// <summary>
	/// Wraps faceCustomFrame's transform in Init and stays uninitialised when no frame is assigned.
	/// </summary>
	private SpriteTemplate			m_customframe = new SpriteTemplate();

	[SerializeField]
	private float					m_faceMoveRange = 0.06f;

	public string					m_soundGrab = "gameGrab";
	public string                   m_soundGrabClick = "gameGrabClick";
	public string					m_soundSling = "gameSling";
	public string					m_soundImpact = "gameImpact";
	public string					m_soundDie = string.Empty;

	[SerializeField]
	public CharacterExpressionSounds m_expressionSounds;

	public float					m_chanceOfPhotoTrigger;
	public float					m_chanceOfDeathPhotoTrigger;
	#endregion

	#region PRIVATE

	public const string				OBJ_NAME_FACE = "face";
	private const string			OBJ_NAME_MOUTH = "mouth";
	private const string			OBJ_NAME_EYEBACKING = "eyeBacking";
    private const string            OBJ_NAME_HAT_BASE = "hatBase";
    private string                  OBJ_NAME_SILHOUETTE = "silhouette";

	[NonSerialized]
	private List<CharacterTemplateLimb> m_limbMarkers = new List<CharacterTemplateLimb>();

	[NonSerialized]
	private List<CharacterTemplateEye>	m_eyeTemplates = new List<CharacterTemplateEye>();

	private SpriteTemplate          m_body = new SpriteTemplate();

    private SpriteTemplate          m_hat = new SpriteTemplate();
    [NonSerialized]
    private Transform[]             m_hatBaseObjects = new Transform[8];

	private SpriteTemplate          m_face = new SpriteTemplate();
	private SpriteTemplate          m_mouth = new SpriteTemplate();
	private SpriteTemplate			m_eyeBacking = new SpriteTemplate();
	private SpriteTemplate			m_silhouette = new SpriteTemplate();
    [NonSerialized]
    private CustomCharacterManager.CharacterDefinition m_customDefinition;
	#endregion

	#region PUBLIC

	public void SetUnlockBits(int bits)
	{
		m_unlockBits = bits;
	}

	public bool IsUnlocked()
	{
		return m_unlockBits > 0;
	}

    public bool HasGotHat(HatDefines.HatId hat)
    {
        // Custom characters and NONE always pass. Otherwise hat id 3 tests mask 8: it passes with
        // m_unlockBits 9 but fails with 4.
        return IsCustom || hat == HatDefines.HatId.NONE || (m_unlockBits & (1<<(int)hat)) > 0;
    }


    public int GetSupportedUnlockBits()
    {
        return m_supportedUnlockBits;
    }

    public int GetUnlockBits()
	{
		return m_unlockBits;
	}

	public bool IsRare
	{
		get { return Occurence == OccurenceType.RARE; }
	}
    public bool IsCustom
    {
        get { return m_customSlot != CustomCharacterManager.CustomCharacterSlot.NOT_CUSTOM; }
    }

    public bool IsNormal
	{
		get { return Occurence == OccurenceType.NORMAL; }
	}

    public bool IsSeasonal
    {
        get { return Occurence == OccurenceType.SEASONAL; }
    }

	public OccurenceType Occurence
	{
		get { return m_occurrence; }
	}

	public string DisplayName
	{
		get { return m_name; }
	}

	public CharacterPhysicsTemplate Physics
	{
		get { return m_physics; }
	}

	public CharacterTemplateEye GetEyeTemplate(int i)
	{
		// No bounds check; i must be below GetNumEyeTemplates().
		return m_eyeTemplates[i];
	}

	public int GetNumEyeTemplates()
	{
		return m_eyeTemplates.Count;
	}

	public CharacterExpressionSpriteFrames MouthExpressions
	{
		get { return m_mouthExpressions; }
	}

	public UnityEngine.Mesh FaceCustomMesh
	{
		get { return faceCustomMesh; }
	}

	public SpriteTemplate FaceCustomFrame
	{
		get { return m_customframe; }
	}

	public float GetFaceTilt()
	{
		float valueChosen = faceTilt.GetValue();
		// Random magnitude from faceTilt, with a 50/50 random sign. A draw of 5 returns 5 or -5.
		valueChosen *= (UnityEngine.Random.Range(0f, 1f) < 0.5f ? 1 : -1);
		return valueChosen;
	}

	public float FaceMoveRange
	{
		get { return m_faceMoveRange; }
	}

    public SpriteTemplate Body
    {
        get { return m_body; }
    }

    public SpriteTemplate Face
    {
        get { return m_face; }
    }

    public SpriteTemplate Mouth
    {
        get { return m_mouth; }
    }

	public SpriteTemplate EyeBacking
	{
		get { return m_eyeBacking; }
	}

	public SpriteTemplate Silhouette
	{
		get { return m_silhouette; }
	}

    public CharacterDisposition Disposition
    {
        get { return m_disposition; }
    }

    public CustomCharacterManager.CharacterDefinition GetCustomDefinition()
    {
        return m_customDefinition;
    }
	#endregion

	#region ENTITY_BASE

	public override void Init()
	{
        if (m_limbMarkers.Count != 0)
        {
            // A non-empty limb list means Init already ran, so the markers would be gathered
            // again.
            Debug.LogError("CharacterTemplate Init, may be initing twice " + name);
        }
		transform.GetComponentsInChildrenPrefab<CharacterTemplateLimb>(m_limbMarkers);
		transform.GetComponentsInChildrenPrefab<CharacterTemplateEye>(m_eyeTemplates);

        // Limb markers must be collected before the hat loop below, because InternalHasHatSupport
        // matches against their names.
        for (int i = 0; i < m_limbMarkers.Count; i++)
        {
            m_limbMarkers[i].Init();
        }
        for (int i = 0; i < m_eyeTemplates.Count; i++)
        {
            m_eyeTemplates[i].Init();
        }

		// The body wraps the root transform itself, while the other parts are found by child name
		// anywhere below it.
		m_body.Init(transform);
		m_face.Init(transform.FindChildRecursive(OBJ_NAME_FACE));
		m_mouth.Init(transform.FindChildRecursive(OBJ_NAME_MOUTH));
		m_eyeBacking.Init(transform.FindChildRecursive(OBJ_NAME_EYEBACKING));

		m_silhouette.Init(transform.FindChildRecursive(OBJ_NAME_SILHOUETTE));
		// Passes null when no custom frame is assigned.
		m_customframe.Init(faceCustomFrame==null?null:faceCustomFrame.transform);

        for (int i = 0; i < m_hatBaseObjects.Length; i++)
        {
            // Hat anchors must be found before the support mask is built, because
            // InternalHasHatSupport reads them.
            m_hatBaseObjects[i] = transform.FindChildRecursive(HatDefines.GetBaseId((HatDefines.HatId)i));
        }

        if (m_disposition.NotNull())
        {
            m_disposition.Init();
        }

        // Cache the supported unlocks
        m_supportedUnlockBits = 0;
        // Bit i is set when hat id i has an anchor or limb. For example, only an anchor at index 2
        // gives a mask of 4, apart from whatever bit NONE produces.
        for (int i = 0; i < 8; ++i)
        {
            if (InternalHasHatSupport((HatDefines.HatId)i))
            {
                m_supportedUnlockBits |= (1 << i);
            }
        }

        // Clearing the definition makes a custom template report as a dummy until
        // SetCustomDefinition runs.
        m_customDefinition = null;

    }

    #endregion

    public bool IsPlayable
    {
        get
        {
            // Only characters assigned to a set are playable.
            return m_characterSet.NotNullOrEmpty();
        }
    }

    public int NumLimbs
    {
        get { return m_limbMarkers.Count; }
    }

    public CharacterTemplateLimb GetLimb(int i)
    {
        // No bounds check; i must be below NumLimbs.
        return m_limbMarkers[i];
    }
    // Property to check if limb is okay for a hat
    // Note: cached for performance only valid after Init is called
    public bool HasHatSupport(HatDefines.HatId hat)
    {
        return (m_supportedUnlockBits & (1 << (int)hat)) > 0;
    }

    // Check if limb is okay for a hat, uncached, for cache time only
    private bool InternalHasHatSupport(HatDefines.HatId hat)
    {
        // Check for baseId
        if (m_hatBaseObjects[(int)hat] != null || hat == HatDefines.HatId.NONE)
        {
            return true;
        }

        // Check for limb
        string limbId = HatDefines.GetLimbId(hat);
        for (int i = 0; i < m_limbMarkers.Count; i++)
        {
            if (limbId == m_limbMarkers[i].name)
            {
                return true;
            }
        }
        return false;
    }

    internal SpriteTemplate GetHatTemplate(HatDefines.HatId hat)
    {
        // Hands back one shared template after re-initialising it, so a reference from an earlier
        // call now points at the newly requested hat. The index goes through ClampRange before the
        // lookup.
        m_hat.Init(m_hatBaseObjects[m_hatBaseObjects.ClampRange((int)hat)]);
        return m_hat;
    }

	internal CharacterTemplateLimb GetHatLimb(HatDefines.HatId hatId)
	{
		// Returns the first limb whose object name matches the hat's limb id, or null.
		string limbName = HatDefines.GetLimbId(hatId);
		for(int l=0;l<m_limbMarkers.Count;++l)
		{
			if(limbName == m_limbMarkers[l].name)
			{
				return m_limbMarkers[l];
			}
		}
		return null;
	}

	internal void AddUnlockBit(HatDefines.HatId unlockBit)
	{
		HatDefines.AddHatBit(ref m_unlockBits, unlockBit);
	}

	internal void AddUnlockBits(int unlockBits)
	{
		// Adds bits without clearing existing ones. ClearUnlocks resets the mask to zero.
		m_unlockBits |= unlockBits;
		return;
	}
    internal void ClearUnlocks()
    {
        m_unlockBits = 0;
    }

    internal CustomCharacterManager.CustomCharacterSlot GetCustomSlot()
	{
		return m_customSlot;
	}

    internal void SetCustomDefinition(CustomCharacterManager.CharacterDefinition def)
    {
        // Ignored for non-custom templates, so they keep a null definition.
        if (IsCustom)
        {
            m_customDefinition = def;
        }
    }

    internal bool IsCustomDummy()
    {
        // A custom template with no definition assigned counts as a dummy.
        return IsCustom && m_customDefinition == null;
    }
}
