/*
 * Shows either the prize-wheel rollover countdown or the live event's end time, depending on the
 * base class's current timer type. It switches itself back to the prize wheel once no non-frenzy
 * event is live.
 */
using HeavyDutyInspector;
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Text))]
public class UITimeTillPrizeWheel : UITimerText
{
    void Update()
    {
        switch (m_currentTimerType)
        {
            case TIMER_TYPE.PRIZE_WHEEL:
                // While the prize-wheel-time modifier is active, the text is left untouched.
                if (!Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.PRIZE_WHEEL_TIME))
                {
                    Set(Game.Offers.GetTimeTillRolloverPrizeWheel());
                }
                break;
            case TIMER_TYPE.EVENTS:
                if (Game.LiveEvents.IsEventLive() && !Game.LiveEvents.IsFrenzyEvent())
                {
                    Set(Game.LiveEvents.GetTimeTillEventEnds());
                }
                else
                {
                    SetCurrentTimerType(TIMER_TYPE.PRIZE_WHEEL, ExtensionsStringBuilder.TimerComponent.SECONDS, ExtensionsStringBuilder.TimerComponent.HOURS);
                }
                break;
        }
    }
}
