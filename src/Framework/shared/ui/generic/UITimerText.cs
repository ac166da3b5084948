using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UITimerText : MonoBehaviour
{
    public enum TIMER_TYPE
    {
        PRIZE_WHEEL,
        EVENTS,
        FRENZY,
        NEXT_EVENT
    }

    StringBuilder m_builder = new StringBuilder(8);
    protected Text m_text;
    public TIMER_TYPE m_currentTimerType;

    [SerializeField]
    ExtensionsStringBuilder.TimerComponent m_componentMax = ExtensionsStringBuilder.TimerComponent.DAYS, m_componentMin = ExtensionsStringBuilder.TimerComponent.MINS;

    private void Awake()
    {
        m_text = transform.GetComponent<Text>();
        Set(new TimeSpan(0));
    }

    public void SetTimerMinComponent(ExtensionsStringBuilder.TimerComponent componentMin)
    {
        m_componentMin = componentMin;
    }

    public void SetTimerMaxComponent(ExtensionsStringBuilder.TimerComponent componentMax)
    {
        m_componentMax = componentMax;
    }

    public void Set(TimeSpan span)
    {
        switch (m_currentTimerType)
        {
            case TIMER_TYPE.PRIZE_WHEEL:
                ExtensionsStringBuilder.FormatTimer(m_builder, span, m_componentMin, m_componentMax);
                break;
            case TIMER_TYPE.EVENTS:
                ExtensionsStringBuilder.FormatTimerEvents(m_builder, span, m_componentMin, m_componentMax);
                break;
            case TIMER_TYPE.FRENZY:
                ExtensionsStringBuilder.FormatTimer(m_builder, span, m_componentMin, m_componentMax);
                break;
            default:
                ExtensionsStringBuilder.FormatTimer(m_builder, span, m_componentMin, m_componentMax);
                break;
        }
        m_text.text = m_builder.ToString();
    }

    /// <summary>
    /// Only stores the type and bounds, and the displayed text keeps its old format until the next
    /// Set call.
    /// </summary>
    public void SetCurrentTimerType(TIMER_TYPE timerType, ExtensionsStringBuilder.TimerComponent min, ExtensionsStringBuilder.TimerComponent max)
    {
        m_currentTimerType = timerType;
        SetTimerMinComponent(min);
        SetTimerMaxComponent(max);
    }
}
