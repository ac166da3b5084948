using System;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using HeavyDutyInspector;

public class UITallyText : MonoBehaviour
{
    /// <summary>
    /// Easing curve exponent for the tally: starts fast, then slows down.
    /// </summary>
    private const float m_powerCurve = 0.5F;

    [SerializeField]
    private Transform m_icon;

    [SerializeField]
    [Tooltip("Icon is automatically scaled when text is incremented, this turns that off")]
    private bool m_dontScaleIcon = false;

    [SerializeField]
    [Tooltip("Text is automatically scaled when incremented, this turns that off.")]
    private bool m_dontScaleText = false;

    [SerializeField]
    private Text m_text;

    [SerializeField]
    private bool m_autoTally;

    [Comment("If the difference is less than this, dont do tally sound")]
    [SerializeField]
    private int m_autoTallyMinimumForEffects;
    [SerializeField]
    private CoinTallyProps m_defaultProps;

    private StringBuilder m_textbuilder = new StringBuilder(8);
    private int m_currentValue = -1;
    
    private int m_startValue;
    private int m_targetValue;

    private float m_tallyTimer = 1f;
    private float m_tallyPeriod = 1f;

    private Action OnComplete;

    private State m_state = State.NONE;

    private Vector3 m_iconScaleBase = Vector3.one;
    private Vector3 m_scaleBase = Vector3.one;

    private const float MIN_UPDATE_PERIOD = 1F/30F;

    private float m_updatePeriodTimer = 0F;

    public enum State
    {
        NONE,
        TALLYING,
        END_DELAY,
    }

    private CoinTallyProps m_tallyProps;

    void Awake()
    {
        if (m_icon)
        {
            m_iconScaleBase = m_icon.transform.localScale;
        }
        UpdateText(m_currentValue);
    }

    public bool NeedsToTally()
    {
        return m_targetValue != m_startValue;
    }

    public void SetTargetValue(int targetValue, int? startValue = null)
    {
        if (targetValue != m_targetValue || (startValue != null && startValue != m_startValue))
        {
            m_state = State.NONE;
            if (startValue != null)
            {
                m_startValue = startValue.Value;
            }
            else
            {
                m_startValue = m_currentValue;
            }
            m_targetValue = targetValue;
            UpdateText(m_startValue);
            if (m_autoTally && NeedsToTally())
            {
                if (Mathf.Abs(m_targetValue - m_startValue) < m_autoTallyMinimumForEffects)
                {
                    m_tallyProps = m_defaultProps;
                    FinalUpdate(false);
                }
                else
                {
                    StartTally(m_defaultProps, null);
                }
            }
        }
    }

    public void SkipToCompletion()
    {
        if (m_tallyTimer < m_tallyPeriod)
        {
            Complete();
        }
    }

    private void Complete()
    {
        if (OnComplete != null)
        {
            OnComplete();
        }
        m_state = State.NONE;
    }

    private void FinalUpdate(bool withSound = true)
    {
        UpdateText(m_targetValue);
        if (withSound)
        {
            Sound.Play(m_tallyProps.m_soundComplete, 1F);
        }
        if (m_icon != null && !m_dontScaleIcon)
        {
            m_icon.transform.localScale = m_iconScaleBase * 1.2F;
            LeanTween.scale(m_icon.gameObject, m_iconScaleBase, 0.2F);
        }
        if (!m_dontScaleText)
        {
            transform.localScale = m_scaleBase * 1.2F;
            LeanTween.scale(this.gameObject, m_scaleBase, 0.2f);
        }

        m_startValue = m_targetValue;
        m_tallyTimer = 0;
        m_state = State.END_DELAY;
    }

    public void StartTally(CoinTallyProps props, Action onComplete = null)
    {
        m_tallyProps = props;
        m_currentValue = m_startValue;
        m_tallyTimer = 0F;
        m_tallyPeriod = props.m_coinTallyTiming.GetOutput(Mathf.Abs(m_targetValue - m_startValue));
        m_state = State.TALLYING;
        OnComplete = onComplete;

        m_updatePeriodTimer = 0F;
    }

    void Update()
    {
        if (m_state == State.TALLYING && m_tallyTimer < m_tallyPeriod)
        {
            m_tallyTimer += Time.deltaTime;
            m_updatePeriodTimer -= Time.deltaTime;

            if (Input.GetMouseButtonDown(0))
            {
                if (m_tallyTimer > 0.1f)
                {
                    m_tallyTimer = m_tallyPeriod;
                }
            }
            
            if (m_tallyTimer < m_tallyPeriod)
            {
                float percent = m_tallyTimer / m_tallyPeriod;
                percent = Mathf.Pow(percent, m_powerCurve);
                int value = (int)(m_startValue + (m_targetValue - m_startValue) * percent);
                if (m_updatePeriodTimer <= 0F)
                {
                    if (UpdateText(value))
                    {
                        m_updatePeriodTimer += MIN_UPDATE_PERIOD;
                        Sound.Play(m_tallyProps.m_soundTick, 1F);
                    }
                }
            }
            else
            {
                FinalUpdate();
            }
        }
        else if (m_state == State.END_DELAY)
        {
            m_tallyTimer += Time.deltaTime;
            if (m_tallyTimer >= m_tallyProps.m_endingDelay)
            {
                Complete();
            }
        }
    }
    
    private bool UpdateText(int newValue)
    {
        if (newValue < 0)
        {
            newValue = 0;
        }
        if (m_currentValue != newValue)
        {
            m_textbuilder.Clear();
            m_textbuilder.AppendPositiveInt(newValue);
            m_text.text = m_textbuilder.ToString();
            m_currentValue = newValue;
            return true;
        }

        return false;
    }
}
