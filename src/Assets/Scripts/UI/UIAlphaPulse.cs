/*
 * Pulses the alpha of one Image, Text or CanvasGroup on the same object along a sine wave between
 * a minimum and maximum. The component type is chosen in the Inspector and fetched once in Start,
 * and the phase restarts each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAlphaPulse : MonoBehaviour
{

    private enum ComponentType { IMAGE, TEXT, CANVAS_GROUP, };

    [SerializeField] private ComponentType m_type;
    private CanvasGroup m_canvasGroup;
    private Image m_image;
    private Text m_text;

    private float m_timer;
    [SerializeField] private float m_minAlpha;
    [SerializeField] private float m_speed = 2;
    [SerializeField] private float m_maxAlpha = 1;

    // Use this for initialization
    void Start()
    {
        switch (m_type)
        {
            // Only the component matching m_type is fetched; Update uses only that one.
            case ComponentType.IMAGE: m_image = GetComponent<Image>(); break;
            case ComponentType.TEXT: m_text = GetComponent<Text>(); break;
            case ComponentType.CANVAS_GROUP: m_canvasGroup = GetComponent<CanvasGroup>(); break;
        }
    }

    void OnEnable()
    {
        // Each enable restarts the pulse at the midpoint of its range, rising.
        m_timer = 0.0f;
    }

    // Update is called once per frame
    void Update()
    {
        // The sine is mapped from [-1,1] to [0,1] and then scaled into [min,max]. With min 0.2,
        // max 1 and timer 0, alpha = 0.5·0.8 + 0.2 = 0.6. The period is 2π/m_speed, about 3.14 s
        // at the default speed of 2.
        float alpha = (Mathf.Sin(m_timer * m_speed) * 0.5f + 0.5f) * (m_maxAlpha - m_minAlpha) + m_minAlpha;
        switch (m_type)
        {
            // An Image is forced to white plus the alpha, replacing any tint; Text keeps its RGB.
            case ComponentType.IMAGE: m_image.color = new Color(1, 1, 1, alpha); break;
            case ComponentType.TEXT: m_text.color = new Color(m_text.color.r, m_text.color.g, m_text.color.b, alpha); break;
            case ComponentType.CANVAS_GROUP: m_canvasGroup.alpha = alpha; break;
        }
        m_timer += Time.deltaTime;
    }
}
