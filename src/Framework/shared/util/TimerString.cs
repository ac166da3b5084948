/*
 * Formats a number of seconds as an h:mm:ss.cc clock string, built into a reused StringBuilder.
 * SetTime rebuilds the string only when the whole-second count changes, or on every call at
 * HUNDREDTHS accuracy. ToString returns the last text built, which is empty until the first
 * rebuild.
 */
using System.Text;
using UnityEngine;
public class TimerString
{
    public enum Accuracy
    {
        MINUTES,
        SECONDS,
        HUNDREDTHS
    }

    float m_seconds;

    StringBuilder m_timeBuilder = new StringBuilder(12);

    Accuracy m_acc = Accuracy.SECONDS;
    public TimerString()
    {
        m_seconds = 0;
    }

    public void SetAccuracy(Accuracy acc)
    {
        m_acc = acc;
        SetTime(m_seconds);
    }

    public void SetTime(float seconds)
    {
        if ((int)seconds != (int)m_seconds || m_acc == Accuracy.HUNDREDTHS)
        {
            m_seconds = seconds;
            UpdateString();
        }
    }

    private void UpdateString()
    {
        m_timeBuilder.Clear();
        // For example, 3725.5 seconds gives h 1, m 62, min 2, s 5 and c 50, so HUNDREDTHS shows
        // 1:02:05.50. Without hours, minutes are not padded, so 65 seconds at SECONDS shows 1:05.
        int h = (int)(m_seconds / 3600);
        int m = (int)(m_seconds / 60);
        int min = m - (h * 60);
        int s = (int)(m_seconds) - m * 60;
        int c = (int)(m_seconds * 100) % 100;
        if (h > 0)
        {
            m_timeBuilder.Append(h);
            m_timeBuilder.Append(':');
            if (min < 10)
            {
                m_timeBuilder.Append('0');
            }
        }
        m_timeBuilder.Append(min);
        if (m_acc > Accuracy.MINUTES)
        {
            m_timeBuilder.Append(':');
            if (s < 10)
            {
                m_timeBuilder.Append('0');
            }
            m_timeBuilder.Append(s);
            if (m_acc > Accuracy.SECONDS)
            {
                m_timeBuilder.Append('.');
                if (c < 10)
                {
                    m_timeBuilder.Append('0');
                }
                m_timeBuilder.Append(c);
            }
        }
    }

    public override string ToString()
    {
        return m_timeBuilder.ToString();
    }
}
