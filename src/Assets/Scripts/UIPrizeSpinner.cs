using System;
using UnityEngine;

/// <summary>
/// The results screen's prize wheel: spins a few turns and stops on the slot of the prize the level's spinner won,
/// then hands on the coins of that prize.
/// </summary>
public class UIPrizeSpinner : MonoBehaviour
{
	private const int NUM_SLOTS = (int)LevelPrizeSpinner.SpinnerPrizeTypes.COINS_MAX + 1;
	private const float SLOT_ANGLE = 360.0f / NUM_SLOTS;

	[SerializeField] private RectTransform m_wheel;
	[SerializeField] private int m_turns = 3;
	[SerializeField] private float m_spinTime = 2.0f;

	private Action<int> m_onComplete;

	public void Spin(Action<int> onComplete)
	{
		m_onComplete = onComplete;
		float stopAngle = 360.0f * m_turns + SLOT_ANGLE * (int)Game.Level.PrizeSpinner.GetWonPrize();
		LeanTween.value(m_wheel.gameObject, SetWheelAngle, 0.0f, stopAngle, m_spinTime).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnSpinComplete);
	}

	private void SetWheelAngle(float angle)
	{
		m_wheel.SetLocalRotZ(angle);
	}

	private void OnSpinComplete()
	{
		if (m_onComplete != null)
		{
			m_onComplete(Game.Level.PrizeSpinner.GetPrizeCoinsAmount());
		}
	}
}
