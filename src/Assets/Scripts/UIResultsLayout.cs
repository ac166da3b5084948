/*
 * Holds inspector-set layout data for the results view: a character anchor, score and logo
 * transforms, and a camera zoom that defaults to 1, all exposed read-only.
 */
using UnityEngine;

public class UIResultsLayout : MonoBehaviour
{
    public float CameraZoom { get { return m_cameraZoom; } }
    public Transform CharPos { get { return m_charPos; } }
    public Transform ScoreTransform { get { return m_scoreTransform; } }
    public Transform LogoTransform { get { return m_logoTransform; } }

    [SerializeField]
    private Transform m_charPos;
    [SerializeField]
    private Transform m_scoreTransform;
    [SerializeField]
    private Transform m_logoTransform;
    [SerializeField]
    private float m_cameraZoom = 1f;
}
