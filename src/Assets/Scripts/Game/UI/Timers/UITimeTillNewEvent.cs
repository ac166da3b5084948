/*
 * Each frame passes the time until the next live event to the base timer's Set, which refreshes
 * the countdown.
 */
using HeavyDutyInspector;
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Text))]
public class UITimeTillNewEvent : UITimerText
{
    [SerializeField]
    private UnityEngine.UI.Text m_daysAmount;
    
    [SerializeField]
    private UnityEngine.UI.Text m_hoursAmount;
    
    [SerializeField]
    private UnityEngine.UI.Text m_minutesAmount;
    
    [SerializeField]
    private UnityEngine.UI.Text m_secondsAmount;

    void Update()
    {
        Set(Game.LiveEvents.GetTimeTillNextEvent());
    }
}
