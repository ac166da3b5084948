/*
 * Gives an object a springy squash. Squash sets an angle and a starting amount, and each
 * FixedUpdate scales x and y inversely, then moves a damped spring toward zero. Awake needs a
 * parent and at least one child.
 */
using UnityEngine;
using UnityEngine.UI;

public class SquashAndStretch : MonoBehaviour
{
    private Transform m_parent;
    private Transform m_child;

    public Transform Child
    {
        get { return m_child; }
    }

    private float m_squashVel;
    private float m_squash;
    private float m_dampening;
    private float m_wobbleSpeed;

    private float m_scaleMultiplier = 1f;
    
    private Quaternion m_rotation;

    void Awake()
    {
        m_parent = this.transform.parent;
        m_child = this.transform.GetChild(0);
    }

    private Vector3 m_newScale;

    void FixedUpdate()
    {
        // Squash 0.25 gives a scale of (0.8, 1.25, 1) before the multiplier. After Squash(angle,
        // 0.5) with the defaults, the first step shows (0.667, 1.5) and leaves velocity -0.25 and
        // squash 0.225.
        m_newScale = new Vector3(1 / (m_squash + 1), m_squash + 1, 1);
        m_newScale *= m_scaleMultiplier;
        transform.localScale = m_newScale;

        m_squashVel += -m_squash * m_wobbleSpeed;
        m_squash += m_squashVel;
        m_squash *= m_dampening;
    }

    public void Squash(float angle, float amount, float wobbleSpeed = 0.5f, float dampening = 0.9f)
    {
        m_wobbleSpeed = wobbleSpeed;
        m_dampening = dampening;
        m_rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        transform.rotation = m_rotation;

        // Giving the child the parent's rotation keeps the child's art from turning with the
        // squash axis.
        m_child.rotation = m_parent.rotation;
        
        m_squash = amount;
        m_squashVel = 0;
    }

    public void ReduceSquash()
    {
        m_squash *= 0.5f;
        m_squashVel = 0;
        transform.localScale = new Vector3(1 / (m_squash + 1), m_squash + 1, 1);
    }

    public void Reset()
    {
        m_rotation = Quaternion.AngleAxis(0, Vector3.forward);
        transform.rotation = m_rotation;
        m_child.rotation = m_parent.rotation;
        m_squash = 0;
        m_squashVel = 0;
    }

    internal void SetScaleMultiplier(float value)
    {
        m_scaleMultiplier = value;
    }
}
