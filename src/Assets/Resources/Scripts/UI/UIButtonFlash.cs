/*
 * Draws attention to a UI element by tweening its alpha, either freely or as a one-time hint
 * tracked in the save's tutorial events. CheckHint hides a hint that is already registered and
 * otherwise starts the glow. RegisterHint records the hint and hides it. StartGlow plays a brief
 * flicker and a sound, then hands off to LoopGlow's endless slow pulse.
 */
using System;
using UnityEngine;

public class UIButtonFlash : MonoBehaviour
{
	[SerializeField]
	private RectTransform m_rectTrans;

	[SerializeField]
	private bool isHintFlash;

	[SerializeField]
	private string hintName;

	[SerializeField]
	private string m_soundNewPrizes = "uiNewPrizes";

	[SerializeField]
	private float alpha = 1f;

	public void CheckHint()
	{
		if (this.isHintFlash && base.gameObject.activeInHierarchy)
		{
			if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered(this.hintName))
			{
				base.gameObject.SetActive(false);
			}
			else
			{
				this.StartGlow();
			}
		}
	}

	public void RegisterHint()
	{
		Game.Save.FirstTimeEvents.RegisterTutorialEvent(this.hintName);
		base.gameObject.SetActive(false);
	}

	public void StartGlow()
	{
		// Clears earlier tweens on the object so repeated calls don't stack.
		LeanTween.cancel(this.m_rectTrans.gameObject);
		// A 0.033 s fade ping-ponged 4 times, then LoopGlow takes over when it completes.
		LeanTween.alpha(this.m_rectTrans, 0f, 0.033f).setFrom(this.alpha).setLoopPingPong(4).setOnComplete(new Action(this.LoopGlow)).setRecursive(false);
		Sound.Play(this.m_soundNewPrizes, 1f, null, 0f, null, false, false);
	}

	public void LoopGlow()
	{
		LeanTween.cancel(this.m_rectTrans.gameObject);
		// Pulses every 0.75 s from the configured alpha to zero and back, with no end, until
		// cancelled.
		LeanTween.alpha(this.m_rectTrans, 0f, 0.75f).setLoopPingPong().setFrom(this.alpha).setRecursive(false).setEaseInOutSine();
	}

	public void OnDisable()
	{
		// Stops the pulse so it does not keep running while the object is inactive.
		LeanTween.cancel(this.m_rectTrans.gameObject);
	}
}
