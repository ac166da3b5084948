using System.Collections.Generic;

/// <summary>
/// The tutorial and first-time events the player has been through ("mainTutorial", "firstPrizeWheel", the HintDefines
/// hints, ...). Loaded from and saved to GameSave's FIRST_TIME_EVENTS string as a JSON array of the event names.
/// </summary>
public class FirstTimeEventControl
{
	static readonly string[] INITIAL_TUTORIALS =
	{
		"mainTutorial",
		"firstPrizeWheel",
		"seenPachinko",
		"seenThemes"
	};

	static readonly string[] CUSTOM_CHARACTER_TUTORIALS =
	{
		HintDefines.CUSTOMIZE_GENERAL_TUTORIAL,
		HintDefines.CUSTOMIZE_NAME_TUTORIAL,
		HintDefines.CUSTOMIZE_FACE_TUTORIAL,
		HintDefines.CUSTOMIZE_PHOTO_TUTORIAL,
		HintDefines.CUSTOMIZE_SOUND_TUTORIAL,
		HintDefines.CUSTOMIZE_FINAL_TUTORIAL,
		HintDefines.DONE_CUSTOMIZE,
		HintDefines.DONE_CUSTOMIZE_UNLOCK
	};

	List<string> m_events = new List<string>();

	public void Init(string saved)
	{
		m_events.Clear();
		JSONObjectProtostar json = JSONObjectProtostar.Create(saved);
		for (int i = 0; i < json.list.Count; i++)
		{
			if (json.list[i].str.NotNullOrEmpty() && !m_events.Contains(json.list[i].str))
			{
				m_events.Add(json.list[i].str);
			}
		}
	}

	public bool IsTutorialEventRegistered(string tutorialEvent)
	{
		return m_events.Contains(tutorialEvent);
	}

	// the first time only: the event is kept and reported to analytics
	public void RegisterTutorialEvent(string tutorialEvent)
	{
		if (AddEvent(tutorialEvent))
		{
			TeltaVanAnalytics.RegisterTutorialEvent(tutorialEvent);
		}
	}

	public void UnregisterTutorialEvent(string tutorialEvent)
	{
		m_events.Remove(tutorialEvent);
	}

	// a player who already has more than the starting characters sees no beginner tutorials
	public void SkipInitialTutorials()
	{
		AddEvents(INITIAL_TUTORIALS);
	}

	// a player who already has custom character accessories sees no customisation hints
	public void SkipCustomCharacterTutorials()
	{
		AddEvents(CUSTOM_CHARACTER_TUTORIALS);
	}

	public void SaveTutorialEvents(GameSave save)
	{
		save.SetStringArray(GameSave.KeyString.FIRST_TIME_EVENTS, m_events.ToArray());
	}

	void AddEvents(string[] tutorialEvents)
	{
		for (int i = 0; i < tutorialEvents.Length; i++)
		{
			AddEvent(tutorialEvents[i]);
		}
	}

	bool AddEvent(string tutorialEvent)
	{
		if (tutorialEvent.IsNullOrEmpty() || m_events.Contains(tutorialEvent))
		{
			return false;
		}
		m_events.Add(tutorialEvent);
		return true;
	}
}
