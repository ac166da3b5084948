// Stand-in for UnityEngine.Resources (Unity engine): loads what the host registered under a path
// (Resources.Register; several assets may share a path, like the sprites of one sheet).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Resources
	{
		static readonly Dictionary<string, List<Object>> s_assets = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);

		static Resources() { Engine.Resetting += () => s_assets.Clear(); }

		static string Key(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

		// For the host: makes an asset loadable under path. A GameObject (or a component's) becomes a prefab.
		public static void Register(string path, Object asset)
		{
			Engine.MakePrefab(asset);
			string key = Key(path);
			if (!s_assets.TryGetValue(key, out List<Object> list)) s_assets[key] = list = new List<Object>();
			list.Add(asset);
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			if (!s_assets.TryGetValue(Key(path), out List<Object> list)) return null;
			foreach (Object o in list) { Object m = Match(o, type); if (m != null) return m; }
			return null;
		}

		// Everything at path and in the folder path (and below).
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string key = Key(path);
			List<T> result = new List<T>();
			foreach (KeyValuePair<string, List<Object>> kv in s_assets)
			{
				if (key.Length > 0 && !kv.Key.Equals(key, StringComparison.OrdinalIgnoreCase) && !kv.Key.StartsWith(key + "/", StringComparison.OrdinalIgnoreCase)) continue;
				foreach (Object o in kv.Value) { Object m = Match(o, typeof(T)); if (m != null) result.Add((T)m); }
			}
			return result.ToArray();
		}

		// The asset itself, or for a prefab the component of that type on its root.
		static Object Match(Object o, Type type)
		{
			if (o == null) return null;
			if (type.IsInstanceOfType(o)) return o;
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			if (go != null && type == typeof(GameObject)) return go;
			return null;
		}

		public static void UnloadUnusedAssets() { }
	}
}
