using UnityEngine;

// A curve kept on a prefab so that several templates share one (the grab node bounce, the squasher's stroke).
public class AnimationCurvePrefab : MonoBehaviour
{
	[SerializeField] public AnimationCurve m_curve = new AnimationCurve();

	public float Evaluate(float time)
	{
		return m_curve.Evaluate(time);
	}
}
