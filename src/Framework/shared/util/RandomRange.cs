/*
 * Serializable min/max pair that returns either a random value between the two or a linear blend
 * at a progress clamped to 0..1.
 */
using UnityEngine;

[System.Serializable]
public class RandomRange
{
    [SerializeField]
    float min;
    [SerializeField]
    float max;

    public float Min => min;
    public float Max => max;

    public float GetValue()
    {
        return UnityEngine.Random.Range(min, max);
    }

    public float GetValue(float prog)
    {
        return min + ((max - min) * prog.Clamp(0, 1));
    }
}
