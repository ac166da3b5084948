/*
 * Defines CharacterSetKey, a Keyword that converts to and from a plain string, and CharacterSet, a
 * group of characters. The group pairs inspector data (id, display name, background sprite and UI
 * colours) with a runtime list of CharacterTemplates built through AddCharacter and
 * ClearCharacters. The set's occurrence type comes from its first character. Its display name
 * comes either from the custom character manager or from the string table. Every lock query asks
 * Game.Inventory about each member's Id.
 */
using System;
using System.Collections.Generic;
using HeavyDutyInspector;
using UnityEngine;

[Serializable]
public class CharacterSetKey : Keyword
{
	public CharacterSetKey()
	{

	}

	/// <summary>
	/// Only reachable through the implicit conversion from string below.
	/// </summary>
	private CharacterSetKey(string key) : base(key)
	{
	}
    /// <summary>
    /// Gives back the stored base key, so a key can be passed wherever a string is expected.
    /// </summary>
    public static implicit operator string(CharacterSetKey word)
    {
        return word._key;
    }

    /// <summary>
    /// Each conversion builds a new key instance.
    /// </summary>
    public static implicit operator CharacterSetKey(string key)
    {
        return new CharacterSetKey(key);
    }
}

[Serializable]
public class CharacterSet
{
	#region INSPECTOR

    [SerializeField]
    private string                  m_id;
	[SerializeField]
	private string					m_displayName;
    [SerializeField]
    private Sprite                  m_bgTex;
    [SerializeField]
    private Color                   m_color = Color.gray;

    [SerializeField]
    private Color                   m_textColor = Color.gray;
    [SerializeField]
    private Color                   m_textOutlineColor = Color.gray;
    [SerializeField]
    private Color                   m_vignetteColor = Color.gray;

    [SerializeField]
    private Color                   m_scoreColorTop = Color.gray;
    [SerializeField]
    private Color                   m_scoreColorBottom = Color.gray;
    [SerializeField]
    private Color                   m_scoreColorOutline = Color.gray;

    [SerializeField]
    private Color                   m_pachinkoColor = Color.gray;
    #endregion

	#region PRIVATE
    /// <summary>
    /// Not serialized, so membership exists only for what has been added at runtime.
    /// </summary>
    [NonSerialized]
    private List<CharacterTemplate> m_characters = new List<CharacterTemplate>();
	#endregion

	#region PUBLIC
    public string Id
    {
        get { return m_id; }
    }

	public bool IsNormal
	{
		get { return Occurence == CharacterTemplate.OccurenceType.NORMAL; }
	}

	public bool IsRare
	{
		get { return Occurence == CharacterTemplate.OccurenceType.RARE; }
	}

    public bool IsCustom
    {
        get { return Occurence == CharacterTemplate.OccurenceType.CUSTOM; }
    }

    public bool IsPremium
    {
        get { return Occurence == CharacterTemplate.OccurenceType.PREMIUM; }
    }

    /// <summary>
    /// Only the first character is consulted, so the set takes whatever type that member has. An
    /// empty set reports NORMAL, which makes IsNormal true and the other three flags false.
    /// </summary>
    public CharacterTemplate.OccurenceType Occurence
	{
		get
		{
			if (m_characters.Count > 0)
			{
				return m_characters[0].Occurence;
			}
			return CharacterTemplate.OccurenceType.NORMAL;
		}
	}

    public Sprite BgDetail
    {
        get
        {
            // Looked up by set id on each access, separately from the serialized m_bgTex.
            return UIResourceTextures.GetPatternSprite(m_id);
        }
    }

    public Sprite BgTex
    {
        get { return m_bgTex; }
    }

	public string GetDisplayName()
	{
		// Custom sets take their name from the custom character manager instead of localising
		// m_displayName.
		if(IsCustom)
		{
			return Game.CustomCharacters.GetCustomSetName();
		}

		return StringTable.Localise(m_displayName);
	}
	public Color DetailColor
	{
		get { return m_color; }
	}

	public Color TextColor
	{
		get { return m_textColor; }
	}

	public Color TextOutlineColor
	{
		get { return m_textOutlineColor; }
	}

	public Color VignetteColor
	{
		get { return m_vignetteColor; }
	}

	public Color ScoreColorTop
	{
		get { return m_scoreColorTop; }
	}

	public Color ScoreColorBottom
	{
		get { return m_scoreColorBottom; }
	}

	public Color ScoreColorOutline
	{
		get { return m_scoreColorOutline; }
	}

    public Color PachinkoColor
    {
        get { return m_pachinkoColor; }
    }

    public void AddCharacter(CharacterTemplate cha)
    {
        m_characters.Add(cha);
    }

    public CharacterTemplate GetCharacterTemplate(int index)
    {
        // Returns null for an out-of-range index rather than throwing.
        if (m_characters.InRange(index))
        {
            return m_characters[index];
        }
        return null;
    }

    public void ClearCharacters()
    {
        m_characters.Clear();
    }

	internal bool IsCharacterInSet(string selected)
	{
		for(int i = 0; i < m_characters.Count; ++i)
		{
			// Exact string match against each member's Id.
			if(m_characters[i].Id == selected)
			{
				return true;
			}
		}
		return false;
	}

	internal int GetNumCharacters()
	{
		return m_characters.Count;
	}

	internal bool HasUnlockedCharacters()
	{
		// Stops at the first unlocked member. An empty set returns false.
		for (int i = 0; i < m_characters.Count; i++)
		{
			if (Game.Inventory.IsCharacterUnlocked(m_characters[i].Id))
			{
				return true;
			}
		}
		return false;
	}

	internal int NumUnlockedCharacters()
	{
		// Counts members Game.Inventory reports as unlocked, from 0 up to GetNumCharacters().
		int unlocked = 0;
		for (int i = 0; i < m_characters.Count; i++)
		{
			if (Game.Inventory.IsCharacterUnlocked(m_characters[i].Id))
			{
				unlocked++;
			}
		}
		return unlocked;
	}
	internal bool HasACharacterUnlocked()
	{
		// Same check as HasUnlockedCharacters: true at the first unlocked member, false for an
		// empty set.
		for (int i = 0; i < m_characters.Count; i++)
		{
			if (Game.Inventory.IsCharacterUnlocked(m_characters[i].Id))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts locked members and appends them to the list if one is given. Pass null to only count.
	/// The list is not cleared, so repeated calls accumulate. For example, a five-member set with
	/// two locked returns 2 and adds those two.
	/// </summary>
	public int GetLockedCharactersInSet(List<CharacterTemplate> lockedCharacters)
	{
		int locked = 0;
		for (int i = 0; i < m_characters.Count; i++)
		{
			if (!Game.Inventory.IsCharacterUnlocked(m_characters[i].Id, false))
			{
				if(lockedCharacters.NotNull())
				{
					lockedCharacters.Add(m_characters[i]);
				}
				locked++;
			}
		}
		return locked;
	}

	internal bool HasLockedCharacters()
	{
		for (int i = 0; i < m_characters.Count; i++)
		{
			// Stops at the first member not reported unlocked. An empty set returns false.
			if (!Game.Inventory.IsCharacterUnlocked(m_characters[i].Id))
			{
				return true;
			}
		}
		return false;
	}
	#endregion

	#region STATIC
	#endregion
}
