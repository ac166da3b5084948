// Stands in for UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction): listeners are added
// and invoked in the order they were added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public partial class UnityEvent
	{
		private readonly List<UnityAction> m_calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { m_calls.Add(call); }

		public void Invoke()
		{
			foreach (UnityAction call in m_calls.ToArray())
				call();
		}
	}

	public partial class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
	}
}
