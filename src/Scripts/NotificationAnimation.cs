/*
 * Each time the object is enabled, it moves its local Y from 53.7 to 75 over one second, eased by
 * the curve and looping. On disable, its tweens are cancelled.
 */
using UnityEngine;

public class NotificationAnimation : MonoBehaviour
{
    [SerializeField]
    UnityEngine.AnimationCurve m_curve;

    void OnEnable()
    {
        LeanTween.moveLocalY(gameObject, 75, 1)
            .setFrom(53.7f)
            .setLoopClamp()
            .setEase(m_curve);
    }

    void OnDisable()
    {
        LeanTween.cancel(gameObject);
    }
}
