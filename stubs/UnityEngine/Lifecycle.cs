// Part of the Unity engine stand-in: sends MonoBehaviour messages found by name (like Unity) on activation,
// enabling, adding and destroying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

		// The most derived method of that name taking at most the given arguments, public or not, like Unity.
		internal static MethodInfo Find(Type type, string message, int args)
		{
			if (s_methods.TryGetValue((type, message), out MethodInfo mi)) return mi;
			for (Type t = type; mi == null && t != null && t != typeof(Behaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == message && m.GetParameters().Length <= args && !m.IsGenericMethodDefinition) { mi = m; break; }
			s_methods[(type, message)] = mi;
			return mi;
		}

		internal static object Send(MonoBehaviour mb, string message, params object[] args)
		{
			MethodInfo mi = Find(mb.GetType(), message, args.Length);
			if (mi == null) return null;
			try { return mi.Invoke(mb, mi.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Engine.Report(e.InnerException ?? e); }
			return null;
		}

		// Sends a message to every live, active and enabled behaviour of a GameObject.
		internal static void SendToObject(GameObject go, string message, params object[] args)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb && mb.m_onEnabled && !mb.m_destroyed) Send(mb, message, args);
		}

		internal static void Added(MonoBehaviour mb)
		{
			Engine.s_behaviours.Add(mb);
			if (mb.m_gameObject.IsLive && mb.m_gameObject.activeInHierarchy) Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_awoken) { mb.m_awoken = true; Send(mb, "Awake"); }
			if (mb.enabled && !mb.m_onEnabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
			{
				mb.m_onEnabled = true;
				Send(mb, "OnEnable");
			}
		}

		static void Sleep(MonoBehaviour mb, bool stopCoroutines)
		{
			if (stopCoroutines) Engine.StopCoroutines(mb);
			if (!mb.m_onEnabled) return;
			mb.m_onEnabled = false;
			Send(mb, "OnDisable");
		}

		// Runs the change (active flag or parent), then brings every behaviour below go in line with its new state.
		internal static void ChangeActivation(GameObject go, Action change)
		{
			change();
			if (go.m_destroyed) return;
			bool live = !go.IsAsset;
			List<GameObject> all = new List<GameObject>();
			Subtree(go, all);
			foreach (GameObject g in all)
			{
				bool active = live && g.activeInHierarchy;
				foreach (Component c in g.m_components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
					if (active) Wake(mb);
					else Sleep(mb, true);
				}
			}
		}

		internal static void ChangeEnabled(MonoBehaviour mb, Action change)
		{
			change();
			if (mb.m_gameObject == null || !mb.m_gameObject.IsLive || !mb.m_gameObject.activeInHierarchy) return;
			if (mb.enabled) Wake(mb);
			else Sleep(mb, false);
		}

		// Awake and OnEnable for a new hierarchy (a clone), parent first.
		internal static void Activate(GameObject root) { ChangeActivation(root, () => { }); }

		internal static void Subtree(GameObject go, List<GameObject> result)
		{
			result.Add(go);
			foreach (Transform t in go.transform.m_children.ToArray()) Subtree(t.m_gameObject, result);
		}

		internal static void DestroyGameObject(GameObject go)
		{
			if (go.m_destroyed) return;
			List<GameObject> all = new List<GameObject>();
			Subtree(go, all);
			Transform parent = go.transform.m_parent;
			if (parent != null) parent.m_children.Remove(go.transform);
			go.transform.m_parent = null;
			foreach (GameObject g in all)
				foreach (Component c in g.m_components.ToArray()) DestroyComponent(c, true);
			foreach (GameObject g in all) g.m_destroyed = true;
		}

		internal static void DestroyComponent(Component c) { if (!(c is Transform)) DestroyComponent(c, false); }

		static void DestroyComponent(Component c, bool withObject)
		{
			if (c.m_destroyed) return;
			if (c is MonoBehaviour mb)
			{
				Sleep(mb, true);
				if (mb.m_awoken) Send(mb, "OnDestroy");
			}
			c.m_destroyed = true;
			if (!withObject) c.m_gameObject.m_components.Remove(c);
		}
	}
}
