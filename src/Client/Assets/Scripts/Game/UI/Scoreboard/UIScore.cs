/*
 * Writes an integer score into a sibling Text either as prefix, number and postfix, or as a timer.
 * The text is rebuilt only when the value changes. Init must run first; it fetches the Text
 * component and forces a display of zero.
 */
using System;
using System.Text;

using UnityEngine;
using UnityEngine.UI;
using static GameServices;

public class UIScore : MonoBehaviour
{
    private Text m_text;
    private enum Format { NUMERIC, TIME };
    [SerializeField] Format m_format;
    /// <summary>
    /// Starts at 0, so SetScore(0) without force would do nothing; Init passes force for that
    /// reason.
    /// </summary>
    private int m_lastScore;
    [SerializeField] string m_prefix = string.Empty;
    [SerializeField] string m_postfix = string.Empty;
    System.Text.StringBuilder m_textBuild = new System.Text.StringBuilder(16);

    public string GetString()
    {
        return m_textBuild.ToString();
    }

    public void Init()
    {
        m_text = GetComponent<Text>();
        SetScore(0, true);
    }

    public void SetScore(int score, bool force = false)
    {
        if (score != m_lastScore || force)
        {
            m_lastScore = score;
            UpdateText();
        }
    }

    private void UpdateText()
    {
        if (m_format == Format.NUMERIC)
        {
            m_textBuild.Clear();
            m_textBuild.Append(m_prefix);
            m_textBuild.AppendPositiveInt(m_lastScore);
            m_textBuild.Append(m_postfix);
        }
        else
        {
            // The score is read as milliseconds, so 65000 becomes a 65-second TimeSpan. Prefix and
            // postfix are not used in this format.
            TimeSpan time = new TimeSpan(m_lastScore * TimeSpan.TicksPerMillisecond);
            m_textBuild.FormatTimer(time, ExtensionsStringBuilder.TimerComponent.SPLITS, ExtensionsStringBuilder.TimerComponent.SECONDS);
        }

        // GetString still returns the result when no Text is attached, because the builder holds
        // it.
        if (m_text.NotNull()) m_text.text = m_textBuild.ToString();

    }

}
