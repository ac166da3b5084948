/*
 * Runs an endless pop-up loop over an array of objects. Each cycle picks an index and, after a
 * delay, scales that object up with an elastic tween and spawns a particle at it. After a hold it
 * scales the object back to zero, and that tween's completion picks the next index. The two
 * completion callbacks drive the loop, and m_currentMonkey carries the chosen index from the
 * in-tween to the out-tween. Disabling sets every object to zero scale and cancels its tweens,
 * which ends the loop until the next enable.
 */
using System;
using UnityEngine;

public class OffersIAPMonkeyAnimator : MonoBehaviour
{
	public GameObject[] m_barrelOfMonkeys;
	public float m_scaleAppearTime;
	public float m_scaleDissapearTime;
	public float m_startingDelay;
	public float m_holdTime;
	private Vector3 m_scaleOrigin = new Vector3(0f, 0f, 0f);
	private Vector3 m_scaleTarget = new Vector3(1.1f, 1.1f, 1.1f);
	private int m_currentMonkey;
	/// <summary>
	/// Starts at -1 so the first pick can never match it.
	/// </summary>
	private int m_previousRandomNumber = -1;

	private void OnEnable()
	{
		if (ExtensionsArray.NotNullOrEmpty(this.m_barrelOfMonkeys))
		{
			this.AnimateRandomMonkey();
		}
	}

	private void OnDisable()
	{
		foreach (GameObject gameObject in this.m_barrelOfMonkeys)
		{
			gameObject.transform.localScale = this.m_scaleOrigin;
			LeanTween.cancel(gameObject);
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void AnimateRandomMonkey()
	{
		// Random.Range with int arguments excludes the maximum, so the pick is a valid index from
		// 0 to Length-1.
		int monkey = UnityEngine.Random.Range(0, this.m_barrelOfMonkeys.Length);
		// If the pick repeats the last one, an offset of 1 to Length-2 is added and the sum is
		// wrapped. For example, with Length 4 and 2 picked twice, an offset of 1 or 2 gives 3 or
		// 0. With Length 3 the offset is always 1.
		if (monkey == this.m_previousRandomNumber)
		{
			monkey += UnityEngine.Random.Range(1, this.m_barrelOfMonkeys.Length - 1);
			monkey %= this.m_barrelOfMonkeys.Length;
		}
		this.AnimateMonkeyIn(monkey);
		this.m_previousRandomNumber = monkey;
	}

	private void AnimateMonkeyIn(int monkeyNumber)
	{
		this.m_currentMonkey = monkeyNumber;
		LeanTween.scale(this.m_barrelOfMonkeys[monkeyNumber], this.m_scaleTarget, this.m_scaleAppearTime).setEaseOutElastic().setOnComplete(new Action(this.AnimateMonkeyOut)).setDelay(this.m_startingDelay);
		ParticleSystem particle = Game.Entities.SpawnParticle("coinMonkey", this.m_barrelOfMonkeys[monkeyNumber].transform.position, new Quaternion?(this.m_barrelOfMonkeys[monkeyNumber].transform.rotation), null).Particle;
		particle.transform.GetChild(0).transform.SetAbsoluteRotZ(0f);
		// Reparents the particle to the animated object's parent so it sits beside the object in
		// the hierarchy.
		particle.transform.parent = this.m_barrelOfMonkeys[monkeyNumber].transform.parent;
	}

	private void AnimateMonkeyOut()
	{
		LeanTween.scale(this.m_barrelOfMonkeys[this.m_currentMonkey], this.m_scaleOrigin, this.m_scaleDissapearTime).setEaseOutSine().setOnComplete(new Action(this.AnimateRandomMonkey)).setDelay(this.m_holdTime);
	}
}
