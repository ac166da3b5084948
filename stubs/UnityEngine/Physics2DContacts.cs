// Stand-in for Unity's 2D physics (Unity engine), continued from Physics2D.cs: a collider switched off with its
// GameObject leaves the physics world, so its contacts end (their Exit is sent, as Unity's callbacksOnDisable does);
// switched on again before the next step (a pooled entity despawned and spawned again), it enters anew.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Physics2D
	{
		static readonly HashSet<Collider2D> s_switchedOff = new HashSet<Collider2D>();

		internal static void SwitchedOff(GameObject go)
		{
			foreach (Collider2D c in go.GetComponentsInChildren<Collider2D>(true)) s_switchedOff.Add(c);
		}

		// Before a step: the contacts of the colliders switched off since the last one end.
		internal static void EndSwitchedOffContacts()
		{
			if (s_switchedOff.Count == 0) return;
			HashSet<Collider2D> off = new HashSet<Collider2D>(s_switchedOff);
			s_switchedOff.Clear();
			foreach (KeyValuePair<(Collider2D, Collider2D), bool> kv in new List<KeyValuePair<(Collider2D, Collider2D), bool>>(s_touching))
			{
				if (!off.Contains(kv.Key.Item1) && !off.Contains(kv.Key.Item2)) continue;
				s_touching.Remove(kv.Key);
				Send(kv.Key.Item1, kv.Key.Item2, kv.Value, "Exit2D");
			}
		}
	}
}
