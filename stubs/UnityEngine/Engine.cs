// Part of the Unity engine stand-in, the Unity player's frame loop, driven by the host and the tests:
// Engine.Frame() runs one frame with a fixed time step, Engine.Run(n) runs n, Engine.Reset() drops everything.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Engine
	{
		// Unscaled seconds that one frame advances Time by.
		public static float FrameStep = 1f / 60f;
		// While true, new GameObjects are prefabs/assets: no messages, not in the scene; their clones are live.
		public static bool BuildingPrefabs;
		// LeanTween ticks here: after Update and coroutines, before LateUpdate.
		public static event Action BeforeLateUpdate;
		// Raised by Reset, for other stand-ins that keep state of their own.
		public static event Action Resetting;
		// Exceptions thrown by the game's messages and coroutines (Unity logs them and goes on).
		public static readonly List<Exception> Errors = new List<Exception>();
		public static bool LogErrors = true;

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float at)> s_destroys = new List<(Object, float)>();
		static float s_fixedAccumulator;

		// Marks a hierarchy built outside BuildingPrefabs as a prefab, and sends it no more messages.
		public static T MakePrefab<T>(T obj) where T : Object
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) Lifecycle.ChangeActivation(go, () => go.m_asset = true);
			return obj;
		}

		// The player going to the background and back: OnApplicationFocus(focused) to every behaviour.
		public static void Focus(bool focused) { SendToAll("OnApplicationFocus", focused); }

		internal static void SendToAll(string message, params object[] args)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_onEnabled && !mb.m_destroyed) Lifecycle.Send(mb, message, args);
		}

		public static void Run(int frames) { for (int i = 0; i < frames; i++) Frame(); }

		public static void Frame()
		{
			float dt = FrameStep;
			Time.s_frameCount++;
			Time.s_unscaledDeltaTime = dt;
			Time.s_realtime += dt;
			Time.s_deltaTime = dt * Time.timeScale;
			Time.s_time += Time.s_deltaTime;

			StartPending();
			s_fixedAccumulator += Time.s_deltaTime;
			while (Time.fixedDeltaTime > 0f && s_fixedAccumulator >= Time.fixedDeltaTime)
			{
				s_fixedAccumulator -= Time.fixedDeltaTime;
				Time.s_fixedTime += Time.fixedDeltaTime;
				Time.s_inFixedStep = true;
				try
				{
					Broadcast("FixedUpdate");
					Physics2D.Step(Time.fixedDeltaTime);
					RunCoroutines(Coroutine.Phase.Fixed);
				}
				finally { Time.s_inFixedStep = false; }
			}
			Input.Step();
			StartPending();
			Broadcast("Update");
			RunCoroutines(Coroutine.Phase.Update);
			try { BeforeLateUpdate?.Invoke(); } catch (Exception e) { Report(e); }
			Broadcast("LateUpdate");
			RunCoroutines(Coroutine.Phase.EndOfFrame);
			DestroyDue();
			Compact();
		}

		public static void Reset()
		{
			foreach (GameObject go in s_objects)
			{
				foreach (Component c in go.m_components) c.m_destroyed = true;
				go.m_destroyed = true;
			}
			s_objects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_destroys.Clear();
			Errors.Clear();
			s_fixedAccumulator = 0f;
			BuildingPrefabs = false;
			Time.Reset();
			Resetting?.Invoke();
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			if (LogErrors) Console.Error.WriteLine(e);
		}

		internal static void Register(GameObject go) { s_objects.Add(go); }

		// Live objects (in the scene, not destroyed, active unless includeInactive) of a type: GameObjects or components.
		internal static IEnumerable<Object> LiveObjects(Type type, bool includeInactive)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.m_destroyed || go.IsAsset || (!includeInactive && !go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.m_components.ToArray())
					if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		static void StartPending()
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_started || !mb.m_onEnabled || mb.m_destroyed) continue;
				mb.m_started = true;
				if (Lifecycle.Send(mb, "Start") is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
			}
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_started && mb.m_onEnabled && !mb.m_destroyed) Lifecycle.Send(mb, message);
		}

		static void RunCoroutines(Coroutine.Phase phase)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_owner.m_destroyed) co.m_done = true;
				if (co.Ready(phase)) co.Advance();
			}
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in s_coroutines) if (co.m_owner == mb) co.m_done = true;
		}

		internal static void QueueDestroy(Object obj, float delay) { s_destroys.Add((obj, Time.s_time + delay)); }

		static void DestroyDue()
		{
			List<(Object obj, float at)> due = s_destroys.FindAll(d => d.at <= Time.s_time);
			s_destroys.RemoveAll(d => d.at <= Time.s_time);
			foreach ((Object obj, float at) d in due) if (!d.obj.m_destroyed) d.obj.DestroyNow();
		}

		static void Compact()
		{
			s_objects.RemoveAll(o => o.m_destroyed);
			s_behaviours.RemoveAll(b => b.m_destroyed);
			s_coroutines.RemoveAll(c => c.m_done);
		}
	}
}
