/*
 * While a live event has the PRIZE_WHEEL_TIME modifier active, the title alternates every
 * m_swapTime seconds between an event message and a screen-specific title. Meanwhile the countdown
 * to the prize wheel rollover is shown multiplied. Activity is decided on enable and on each
 * live-event update.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILuckySlingEventText : MonoBehaviour
{
	public UITimerText m_luckySlingTimerText;
	public Text m_luckySlingTitleText;
	public float m_swapTime;

	private PRIZEMACHINE_TEXT m_pachinkoTextState;

	public enum UI_SCREEN{

		TITLE_SCREEN,
		RESULTS_SCREEN

	};

	public UI_SCREEN m_UIScreen;

	private float m_swapTimer;
	private bool m_swapText;
	private float m_timeIncrease= 1.0f;
	private enum PRIZEMACHINE_TEXT
	{
		NORMAL_TEXT,
		EVENT_TEXT
	}
	void OnEnable()
	{
		if(Game.LiveEvents.IsEventLive() && Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.PRIZE_WHEEL_TIME,out m_timeIncrease)){
			m_swapText=true;
			CalculateTimeMultiplier();
		}else
		{
			m_swapText= false;
		}
	}

	private void Awake()
	{
		Game.LiveEvents.OnLiveEventUpdated += OnEventUpdated;
		m_pachinkoTextState = PRIZEMACHINE_TEXT.EVENT_TEXT;
		// The timer starts full and the state starts at EVENT_TEXT, so the first swap shows the
		// event text after m_swapTime.
		m_swapTimer = m_swapTime;
	}

	private void  CalculateTimeMultiplier (){
		// Converts the modifier's time factor into a whole multiplier; for example, 0.5 becomes
		// 1/0.5 = 2.
		m_timeIncrease= 1.0f/m_timeIncrease;
		m_timeIncrease= m_timeIncrease.RoundToClosestInt();
	}

	private void OnEventUpdated(bool onStartUp){
		if(Game.LiveEvents.IsEventLive() &&Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.PRIZE_WHEEL_TIME,out m_timeIncrease)){
			m_swapText=true;
			CalculateTimeMultiplier();
		}else
		{
			m_swapText = false;
		}
	}

	void Update ()
	{
		if(m_swapText)
		{
			m_swapTimer-= Time.deltaTime;
			if(m_swapTimer <= 0.0f)
			{
				SwapPrizeMachineText();
			}

			m_luckySlingTimerText.Set(MultiplyTimeSpan(Game.Offers.GetTimeTillRolloverPrizeWheel() , (int)m_timeIncrease));
		}
	}

	private void SwapPrizeMachineText()
	{
		m_swapTimer = m_swapTime;
		if(m_pachinkoTextState == PRIZEMACHINE_TEXT.EVENT_TEXT)
		{	
			// The title shows the multiplier; for a multiplier of 2, it fills in 2.
			m_luckySlingTitleText.text= string.Format(StringTable.Localise("GAME/LUCKY_SLING_EVENT_MODIFIER"),m_timeIncrease); 
			m_pachinkoTextState = PRIZEMACHINE_TEXT.NORMAL_TEXT;
		}else
		{
			if(m_UIScreen == UI_SCREEN.TITLE_SCREEN)
			{
				m_luckySlingTitleText.text = StringTable.Localise("GAME/NOTE_LUCKY_SLING_TITLE").ToUpper();
			}
			else if( m_UIScreen == UI_SCREEN.RESULTS_SCREEN)
			{
				m_luckySlingTitleText.text = StringTable.Localise("GAME/NEXT_LUCKY_SLING");
			}
			m_pachinkoTextState = PRIZEMACHINE_TEXT.EVENT_TEXT;
		}
	}

	private System.TimeSpan MultiplyTimeSpan(System.TimeSpan startingTime, int multiplier)
	{
		// Ticks are multiplied directly; for example, 30 minutes with a multiplier of 2 becomes 60
		// minutes.
		return System.TimeSpan.FromTicks(startingTime.Ticks * multiplier);
	}
}
