/*
 * Counts down the live event on a Text. During a started frenzy event it shows the time until the
 * frenzy ends. In each of the last five seconds it plays a reminder sound once and alternates the
 * text between red and white. Otherwise it shows the time until the event ends.
 */
using System;
using HeavyDutyInspector;
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Text))]
public class UITimeTillEventEnd : UITimerText
{
    /// <summary>
    /// One flag per remaining second keeps each reminder to a single play, even though Update runs
    /// every frame.
    /// </summary>
    private bool m_played5Reminder = false;
    private bool m_played4Reminder = false;
    private bool m_played3Reminder = false;
    private bool m_played2Reminder = false;
    private bool m_played1Reminder = false; 

    void onEnable()
    {
        m_text.color = Color.white;
    }

    void Update()
    {
        // A frenzy event that is live but not yet started updates nothing, so the text keeps its
        // last value.
        if (Game.LiveEvents.IsFrenzyEvent() && Game.LiveEvents.IsEventLive())
        {
            if (Game.LiveEvents.IsFrenzyEventStarted())
            {
                Set(Game.LiveEvents.GetTimeTillFrenzyEnds());

                TimeSpan timeSpan = Game.LiveEvents.GetTimeTillFrenzyEnds();
                // The cast truncates toward zero, so 4.7 s becomes 4. The 5 branch therefore
                // covers 5.0 to 5.99 s remaining.
                int seconds = (int)timeSpan.TotalSeconds;

                if (seconds <= 5 && seconds > 4)
                {
                    if (!m_played5Reminder)
                    {
                        PlayCountdownReminder(5);
                        m_played5Reminder = true;
                    }
                }
                else if (seconds <= 4 && seconds > 3)
                {
                    if (!m_played4Reminder)
                    {
                        PlayCountdownReminder(4);
                        m_played4Reminder = true;
                    }
                }
                else if (seconds <= 3 && seconds > 2)
                {
                    if (!m_played3Reminder)
                    {
                        PlayCountdownReminder(3);
                        m_played3Reminder = true;
                    }
                }
                else if (seconds <= 2 && seconds > 1)
                {
                    if (!m_played2Reminder)
                    {
                        PlayCountdownReminder(2);
                        m_played2Reminder = true;
                    }
                }
                else if (seconds <= 1 && seconds > 0)
                {
                    if (!m_played1Reminder)
                    {
                        PlayCountdownReminder(1);
                        m_played1Reminder = true;
                    }
                }
            }
        }
        else
        {
            Set(Game.LiveEvents.GetTimeTillEventEnds());
        }
    }

    private void PlayCountdownReminder(int amount)
    {
        Sound.Play("uiPachinkoNoPrize");

        // Red on odd counts and white on even ones makes the text flash across the five reminders.
        switch (amount)
        {
            case 5:
                m_text.color = Color.red;
                break;
            case 4:
                m_text.color = Color.white;
                break;
            case 3:
                m_text.color = Color.red;
                break;
            case 2:
                m_text.color = Color.white;
                break;
            case 1:
                // Schedules the final sound through LeanTween, 0.8 s after the last reminder.
                LeanTween.delayedCall(0.8f, PlayFinalSound);
                m_text.color = Color.red;
                break;
        }

    }

    private void PlayFinalSound()
    {
        Sound.Play(SoundDefines.TWINKLE_BUILDUP);
    }
}
