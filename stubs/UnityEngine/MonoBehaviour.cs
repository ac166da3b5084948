// Stand-in for UnityEngine.MonoBehaviour (Unity engine): the game's behaviours. Messages (Awake, OnEnable, Start, Update, ...)
// are found by name and sent by Lifecycle and Engine; coroutines run in the frame loop.
using System;
using System.Collections;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken;
		[NonSerialized] internal bool m_onEnabled;   // OnEnable sent and no OnDisable since: active, enabled and in the scene
		[NonSerialized] internal bool m_started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (m_gameObject == null || !m_gameObject.activeInHierarchy || m_destroyed)
			{
				Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			Engine.s_coroutines.Add(co);
			co.Advance();
			return co;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in Engine.s_coroutines) if (co.m_owner == this && co.m_root == routine) co.m_done = true;
		}

		public void StopAllCoroutines() { Engine.StopCoroutines(this); }
	}
}
