using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// What the job tests share: a fresh save folder, frames run until a condition, a prefab-set field read, and the
// player's sling (press the hanging kong's grab handle, pull it down, aside by `sideways` pixels a step, let go).
static class Play
{
	/// <summary>
	/// A new GUID per call gives each test its own folder, so saves never carry between tests.
	/// </summary>
	internal static string NewDataDir() { return Path.Combine(Path.GetTempPath(), "jobs-" + Guid.NewGuid().ToString("N")); }

	internal static bool RunUntil(Func<bool> done, int frames = 600)
	{
		for (int i = 0; i < frames && !done(); i++) Engine.Frame();
		// Checks once more after the loop, so the result says whether the condition holds, not
		// whether frames ran out.
		return done();
	}

	internal static object Get(object target, string field)
	{
		// Walks the base types because a private field declared on a base class is not found
		// through the derived type.
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
			if (f != null) return f.GetValue(target);
		}
		throw new ArgumentException(field);
	}

	internal static T Field<T>(object target, string field) { return (T)Get(target, field); }

	internal static void Sling(float sideways = 0f)
	{
		Vector2 at = Camera.main.WorldToScreenPoint(Game.Player.transform.position);
		for (int i = 0; i <= 10; i++)
		{
			// Eleven steps of 30 pixels down end the pull 300 pixels below the handle, where it is
			// let go.
			Input.SetMouse(at + new Vector2(sideways * i, -30f * i), true);
			Engine.Frame();
		}
		Input.SetMouse(at + new Vector2(sideways * 10, -300f), false);
		Assert.True(RunUntil(() => !Game.Player.IsAttached, 5));
	}
}
