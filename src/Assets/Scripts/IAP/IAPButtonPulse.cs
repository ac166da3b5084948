/*
 * While enabled, checks the offers every 1.1 s. When the player cannot afford the pachinko option
 * that applies (prizes available or not), it scales the button to m_scaleTarget after
 * m_startingDelay, snaps it back and checks again, so the pulse repeats for as long as the
 * condition holds.
 */
using System;
using UnityEngine;

public class IAPButtonPulse : MonoBehaviour
{
	public GameObject m_iapButton;

	public float m_scaleOrigin;

	public float m_scaleTarget;

	public float m_scaleTime;

	public float m_startingDelay;

	public AnimationCurve m_animationCurve;

	private bool m_isPulsing;

	private void OnDisable()
	{
		// Cancelling by the button object also stops a pending delayed check.
		LeanTween.cancel(this.m_iapButton);
		this.m_iapButton.transform.SetLocalScale(this.m_scaleOrigin);
		this.m_isPulsing = false;
	}

	private void OnEnable()
	{
		this.CheckStatus();
	}

	private void CheckStatus()
	{
		OfferManager offers = Game.Offers;
		if ((offers.IsPrizesAvailable && !offers.CanAffordPachinko()) || (!offers.IsPrizesAvailable && !offers.CanAffordPachinkoHurry()))
		{
			this.StartPulseButton();
		}
		else
		{
			LeanTween.delayedCall(this.m_iapButton, 1.1f, new Action(this.CheckStatus));
		}
	}

	private void StartPulseButton()
	{
		this.m_isPulsing = true;
		LeanTween.scale(this.m_iapButton, new Vector3(this.m_scaleTarget, this.m_scaleTarget, this.m_scaleTarget), this.m_scaleTime).setEase(this.m_animationCurve).setOnComplete(new Action(this.StopPulseButton)).setDelay(this.m_startingDelay);
	}

	private void StopPulseButton()
	{
		this.m_iapButton.transform.SetLocalScale(this.m_scaleOrigin);
		this.CheckStatus();
	}
}
