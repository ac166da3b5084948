using System;
using System.Collections.Generic;
using HeavyDutyInspector;
using UnityEngine;

public class CharacterDisposition : MonoBehaviour {

	//---------------------------------------------------------
	//Enums
	//---------------------------------------------------------
	public enum ExpressionType
	{
		IDLE,
		BLINK,
		WORRIED,
		PANIC,
		HAPPY,
		VOCALISE,
		CHEER,
		DANCE_FACE
	}

	public enum StimulusType
	{
		LOOKAT_PLAYER,
		LOOKAT_BELOW, //If the character needs to look down at the player for things to make sense
		LOOKAT_NODES,
		LOOKAT_DANGERS,
		LOOKAT_REWARDS,
		LOOKAT_OTHER_CHARACTERS,
		EXTERNAL_FALLING,

		/// <summary>
		/// LOOKAT_TOTAL equals EXTERNAL_FALLING. Stimuli below it are look-at ones, and
		/// EXTERNAL_FALLING onward are external. Init splits triggers on this boundary.
		/// </summary>
		LOOKAT_TOTAL = EXTERNAL_FALLING,
		EXTERNAL_BUMPED,
		EXTERNAL_SLUNG,
		EXTERNAL_COMPLETED_LEVEL,
		EXTERNAL_CHEER,
		EXTERNAL_NOT_WON_IN_PACHINKO,
		EXTERNAL_RANDOM,
		EXTERNAL_PHOTO,
		EXTERNAL_PACHINKO_EVENT,

		TOTAL
	}

	//---------------------------------------------------------
	//Structs
	//---------------------------------------------------------

	//To link a reaction an expression and optional action
	[Serializable]
	public class ExpressionTrigger
	{
		//Term	
		[SerializeField] private StimulusType m_stimulus = StimulusType.EXTERNAL_CHEER;
		public StimulusType Stimulus { get { return m_stimulus; } }


		[SerializeField]
		public RegrowthSelectionParams m_chance;

		//Response
		[Serializable]
		public class ExpressionTriggerResponse
		{
			[SerializeField]
			public ExpressionType m_response;
			[SerializeField]
			public string m_param;
		}
		[SerializeField]
		ExpressionTriggerResponse[] m_responses;
		public ExpressionTriggerResponse[] Responses { get { return m_responses; } }

		internal ExpressionTriggerResponse GetResponse()
		{
			if(m_responses.NotNullOrEmpty())
			{
				// The int Range excludes its maximum, so every response is reachable. Null or
				// empty responses give null.
				return m_responses[UnityEngine.Random.Range(0, m_responses.Length)];
			}
			return null;			
		}
	}

	//---------------------------------------------------------
	//Properties
	//---------------------------------------------------------
	//The time variation of the blink mechanism of this character
	public float eyeFixInterval = 1.1f;
	public float eyeFixIntervalVar;
	public float eyeBlinkInterval = 2;
	public float eyeBlinkIntervalVar;
	public float eyeBlinkTime = 0.1f;

	[SerializeField]
	public RandomRange m_randomExpressionRange;

	int[] AwarenessToLayer;

	//What kind of twitches does this character get up to
	[ReorderableList(false)]
	[SerializeField]	
	List<CharacterTwitch> m_twitches;

	[Comment("what is our character most aware of. And how it responds", CommentType.None, 0)]
	[ReorderableList(false)]
	[SerializeField]
	List<ExpressionTrigger> m_triggers;

	//---------------------------------------------------------
	//Instance Data
	//---------------------------------------------------------
	[NonSerialized]
	Dictionary<StimulusType, ExpressionTrigger> m_externalTriggers = new Dictionary<StimulusType, ExpressionTrigger>();

	/// <summary>
	/// -1 means Init has not yet split the triggers or built the layer table. Init sets it to 0 so
	/// that work runs once.
	/// </summary>
	[NonSerialized]
	float m_totalTriggerProb = -1;
	//Selection and masking variables for selecting which events, and expressions to fire
	[NonSerialized]
	RegrowthSelector<ExpressionTrigger> m_lookAtSelector = new RegrowthSelector<ExpressionTrigger>();

	[NonSerialized]
	RegrowthSelector<CharacterTwitch> m_twitchSelector = new RegrowthSelector<CharacterTwitch>();

	//---------------------------------------------------------
	//Instance Methods
	//---------------------------------------------------------
	public void Init()
	{
		// Guarded so the triggers are not added twice. m_externalTriggers.Add throws if two
		// triggers share an external stimulus.
		if (m_totalTriggerProb == -1)
		{
			m_totalTriggerProb = 0;
			for (int i = 0; i < m_triggers.Count; ++i)
			{
				if (m_triggers[i].Stimulus < StimulusType.LOOKAT_TOTAL)
				{
					m_lookAtSelector.AddSelection(m_triggers[i], m_triggers[i].m_chance);
				}
				else
				{
					m_externalTriggers.Add(m_triggers[i].Stimulus, m_triggers[i]);
				}
			}

			// The table is indexed by look-at StimulusType value. The two -1 entries are never
			// read, because ChooseLookAtIdle skips stimuli up to LOOKAT_BELOW.
			AwarenessToLayer = new int[]
			{
				-1,//LOOKAT_PLAYER
				-1,//LOOKAT_BELOW
				LayerMask.NameToLayer( "GrabNode" ),
				LayerMask.NameToLayer( "Death" ),
				LayerMask.NameToLayer( "Collectible" ),
				LayerMask.NameToLayer( "Player" )
			};
 		}

		for (int i = 0; i < m_twitches.Count; ++i)
		{
			m_twitchSelector.AddSelection(m_twitches[i], m_twitches[i].m_chance);
		}
	}

	//---------------------------------------------------------
	//Decide things
	//---------------------------------------------------------
	//Motor
	public CharacterTwitch GetTwitch()
	{
		if (m_twitchSelector.GetNumSelections() > 0)
		{
			m_twitchSelector.Update();
			return m_twitchSelector.SelectObject();
		}
		return null;
	}

	public float GetFixTime()
	{
		if (eyeFixIntervalVar == 0)
		{
			return eyeFixInterval;
		}
		else
		{
			// The float Range is inclusive, so the result lies in [eyeFixInterval, eyeFixInterval
			// + eyeFixIntervalVar].
			return UnityEngine.Random.Range(eyeFixInterval, eyeFixInterval + eyeFixIntervalVar);
		}
	}

	internal float GetBlinkInterval()
	{
		if (eyeBlinkIntervalVar == 0)
		{
			return eyeBlinkInterval;
		}
		else
		{
			return UnityEngine.Random.Range(eyeBlinkInterval, eyeBlinkInterval + eyeBlinkIntervalVar);
		}
	}

	internal float GetBlinkTime()
	{
		return eyeBlinkTime;
	}

	//Attempts to select an expression based on external stimuli
	//returns true if the trigger caused the character to react
	internal bool ChooseExpressionExternal(CharacterBase parent, StimulusType stimulus, ref Vector2? ref_eyeTarget, ref ExpressionTrigger.ExpressionTriggerResponse ref_expression)
	{
		ref_expression = null;
		ExpressionTrigger trigger = null;
		// A stimulus with no trigger leaves ref_eyeTarget untouched and returns false.
		if (m_externalTriggers.TryGetValue(stimulus, out trigger))
		{
			//Set the eyeTarget based on the stimulus we are reacting to
			if(trigger.Stimulus == StimulusType.EXTERNAL_PACHINKO_EVENT || trigger.Stimulus == StimulusType.EXTERNAL_NOT_WON_IN_PACHINKO)
			{
				//Parent was over the pachinko machine, so the player might be visible
				if (Game.Player.NotNull())
				{
					ref_eyeTarget = Game.Player.Position;
				}
				//Else the parent is facing straight out, like they're looking at someone behind the camera
			}
			else if(trigger.Stimulus != StimulusType.EXTERNAL_RANDOM)
			{
				//No direction! Look forwards!
				ref_eyeTarget = null;
			}

			if (trigger != null)
				ref_expression = trigger.GetResponse();
		}
		return ref_expression != null;
	}

	//Attempts to select an expression based on what is in closest proximity.
	internal void ChooseLookAtIdle( int numPoints, Collider2D[] points, CharacterBase parent, ref Vector2? ref_eyeTarget, ref ExpressionTrigger.ExpressionTriggerResponse ref_expression, bool excludeVocalise)
	{
		m_lookAtSelector.ClearMasks();

		//Setup which selections should display or not
		for (int i = 0; i < m_lookAtSelector.GetNumSelections(); ++i)
		{
			var selection = m_lookAtSelector.GetSelection(i);
			// LOOKAT_PLAYER and LOOKAT_BELOW are always available. Other stimuli are masked unless
			// one of the points is on the matching layer.
			if ((int)selection.Item.Stimulus > (int)StimulusType.LOOKAT_BELOW)
			{
				//Is this awareness present?
				int layerMask = AwarenessToLayer[((int)selection.Item.Stimulus)];
				m_lookAtSelector.SetMaskedByIndex(i, true);

				for (int p = 0; p < numPoints; ++p)
				{
					if (points[p].gameObject.layer == layerMask)
					{
						m_lookAtSelector.SetMaskedByIndex(i, false);
						break;
					}
				}
			}
			
			//Mask off vocalise if this expression should exclude it
			if(excludeVocalise)
			{
				// Only the first response decides whether a trigger counts as vocalising.
				if( selection.Item.Responses.Length > 0)
				{
					if(selection.Item.Responses[0].m_response == ExpressionType.VOCALISE || selection.Item.Responses[0].m_response == ExpressionType.CHEER)
					{
						m_lookAtSelector.SetMaskedByIndex(i, true);
					}
				}
			}
		}

		//Pick an expression at random
		m_lookAtSelector.Update();
		ExpressionTrigger exp = m_lookAtSelector.SelectObject();
		// Both outputs are reset here, so when nothing is selected the caller gets a null target
		// and a null expression.
		ref_eyeTarget = null;
		ref_expression = null;

		if(exp != null)
		{
			//Direct behaviour based on Stimulus type
			if (exp.Stimulus == StimulusType.LOOKAT_BELOW)
			{
				Vector2 target = parent.Position;
				// For example, a parent at y 2 looks at y -3.
				target.y -= 5f;
				ref_eyeTarget = target;
			}
			else if (exp.Stimulus == StimulusType.LOOKAT_PLAYER)
			{
				ref_eyeTarget = null;
			}
			else
			{
				// Starting at a random offset spreads which matching point is looked at. With
				// numPoints 4 and offset 2, the order checked is 2, 3, 0, 1. If no point matches,
				// the target stays null.
				int offset = UnityEngine.Random.Range(0, numPoints);
				for (int ix = 0; ix < numPoints; ++ix)
				{
					int index = (ix + offset) % numPoints;//Start from a random point.
					if (points[index].gameObject.layer == AwarenessToLayer[(int)exp.Stimulus])
					{
						ref_eyeTarget = points[index].transform.position;
						break;
					}
				}
			}

			ref_expression = exp.GetResponse();
		}
	}


	//Attempts to find out if a character has a stimulus
	internal bool HasStimulus(StimulusType stimulus)
	{
		// Both look-at and external triggers are searched.
		for(int i = 0; i < m_triggers.Count; ++i)
		{
			if(m_triggers[i].Stimulus == stimulus)
			{
				return true;
			}
		}
		return false;
	}
}
