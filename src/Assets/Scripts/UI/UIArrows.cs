/*
 * Lights a row of arrow images one at a time in a repeating sweep, optionally with an extra
 * all-unlit step at the end of each cycle. StartFlashing sets the cycle and starts the sweep, and
 * Update advances it. Unless marked as frenzy arrows, flashing stops once the player is on the
 * start node. Show and FadeOut drive visibility through a CanvasGroup fetched in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIArrows : MonoBehaviour
{
    [SerializeField] private Sprite m_unlitArrow = null;
    [SerializeField] private Sprite m_litArrow = null;
    [SerializeField] private Image[] m_arrows;
    private CanvasGroup canvasGroup;

    private float m_timer = 0;
    private bool m_isFlashing;
    /// <summary>
    /// When set, the sweep continues even while the player is on the start node.
    /// </summary>
    [SerializeField] bool m_frenzyArrows;
    /// <summary>
    /// One extra step with no matching arrow index, so every arrow stays unlit for that slice of
    /// the cycle.
    /// </summary>
    private int m_extraSteps = 0;
    private float m_cycleTime = 2.0f;


    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void StartFlashing(float cycleTime, bool includeOffStep)
    {
        gameObject.SetActive(true);

        if (includeOffStep)
        {
            m_extraSteps = 1;
        }
        else
        {
            m_extraSteps = 0;
        }
        m_cycleTime = cycleTime;
        m_timer = 0;
        m_isFlashing = true;
    }

    public void StopFlashing()
    {
        m_isFlashing = false;
        for (int i = 0; i < m_arrows.Length; ++i)
        {
            m_arrows[i].sprite = m_unlitArrow;
        }
    }

    void Update()
    {
        if (m_isFlashing)
        {
            // Fraction of the current cycle times the step count. With 3 arrows, the off step, a 2
            // s cycle and a timer of 1.6 s: 0.8·4 = 3.2, giving step 3, which matches no arrow, so
            // all are unlit.
            int step = (int)((m_timer / m_cycleTime) % 1.0f * (m_arrows.Length+m_extraSteps));
            for (int i = 0; i < m_arrows.Length; ++i)
            {
                if (step == i)
                {
                    m_arrows[i].sprite = m_litArrow;
                }
                else
                {
                    m_arrows[i].sprite = m_unlitArrow;
                }
            }
            m_timer += Time.deltaTime;

            if (Game.Player != null && Game.Player.IsOnStartNode() && !m_frenzyArrows)
            {
                StopFlashing();
            }
        }
    }

    public void FadeOut()
    {
        // Fades the group to transparent over 0.2 s and then deactivates the object.
        LeanTween.alphaCanvas(canvasGroup, 0, 0.2f).setOnComplete(Hide);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // Resets every arrow to unlit and restores full opacity after an earlier FadeOut.
        StopFlashing();
        canvasGroup.alpha = 1;
    }
}
