// Stand-in for Unity's coroutine types (Unity engine): Coroutine, YieldInstruction, WaitForSeconds,
// WaitForEndOfFrame, CustomYieldInstruction (for the web requests). Stepped by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class YieldInstruction { }

	public sealed partial class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed partial class WaitForEndOfFrame : YieldInstruction { }

	public abstract partial class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed partial class Coroutine : YieldInstruction
	{
		internal enum Phase { Update, Fixed, EndOfFrame }

		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_root;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		object m_wait;
		int m_yieldFrame;
		float m_resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_root = routine; m_stack.Push(routine); }

		// True when what it waits on lets it go on in this phase of the frame.
		internal bool Ready(Phase phase)
		{
			if (m_done) return false;
			object w = m_wait;
			if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			// Waits other than end of frame resume only in Update; there is no WaitForFixedUpdate,
			// which Unity resumes after the physics step.
			if (phase != Phase.Update || Time.frameCount <= m_yieldFrame) return false;
			if (w is WaitForSeconds) return Time.time >= m_resumeAt;
			if (w is Coroutine c) return c.m_done;
			if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
			return true;
		}

		internal void Advance()
		{
			while (!m_done)
			{
				IEnumerator top = m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Engine.Report(e); m_done = true; return; }
				if (!more)
				{
					m_stack.Pop();
					if (m_stack.Count == 0) { m_done = true; return; }
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator e2 && !(cur is CustomYieldInstruction)) { m_stack.Push(e2); continue; }
				m_wait = cur;
				m_yieldFrame = Time.frameCount;
				if (cur is WaitForSeconds ws) m_resumeAt = Time.time + ws.m_seconds;
				return;
			}
		}
	}
}
