// The start (host): builds in code what the Unity editor's scene and prefab files held. A prefab is a GameObject
// with the game's component on it; the fields Unity would serialize are set from Content where it says so, and
// the rest are filled the way a finished prefab has them: strings empty, lists and arrays empty, [Serializable]
// classes made, and a reference to a component or GameObject pointed at a plain child object carrying it
// (a field named "...Prefab..." at a prefab of its own). Art is a blank placeholder (an empty Sprite, Material,
// Texture2D, AudioClip). The game's types are looked up by name: they are private fields of the game's assembly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

static class Prefabs
{
	// How deep references are followed into new child objects; a type being filled is not made again below itself.
	const int MAX_DEPTH = 10;
	static readonly List<Type> s_filling = new List<Type>();
	const BindingFlags INSTANCE = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	static Assembly s_game;
	static Assembly GameAssembly { get { return s_game ?? (s_game = Assembly.Load("Game")); } }

	// The game's type of that name ("Outer+Inner" for a nested one), else the stand-in's (UnityEngine...).
	internal static Type T(string name)
	{
		Type t = GameAssembly.GetType(name) ?? typeof(Object).Assembly.GetType(name);
		if (t == null) throw new ArgumentException("no type " + name);
		return t;
	}

	#region Objects
	// A prefab root (or a child of parent) named name, with the component type on it, fields set from values
	// ("m_field", value, ...), the other serialized fields filled.
	internal static Component Make(string type, string name, Transform parent, params object[] values)
	{
		return Make(type, NewObject(name, parent, parent is RectTransform), values);
	}

	// The component type added to go (whose children may already be made), fields set from values, the rest filled.
	internal static Component Make(string type, GameObject go, params object[] values)
	{
		Type t = T(type);
		Component c = Add(go, t);
		Set(c, values);
		Fill(c, go.transform, 1);
		return c;
	}

	// Components a type finds beside itself with GetComponent (set by Content), besides its [RequireComponent]s.
	internal static readonly Dictionary<string, Type[]> s_companions = new Dictionary<string, Type[]>();

	static Component Add(GameObject go, Type t)
	{
		if (typeof(Transform).IsAssignableFrom(t)) return go.transform;
		Component c = go.AddComponent(t);
		List<Type> beside = new List<Type>();
		for (Type b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
			if (s_companions.TryGetValue(b.Name, out Type[] more)) beside.AddRange(more);
		foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true)) beside.Add(r.m_Type0);
		foreach (Type b in beside) if (b != null && go.GetComponent(b) == null) Add(go, b);
		return c;
	}

	// A UI prefab root: a GameObject with a RectTransform.
	internal static Component MakeUI(string type, string name, Transform parent, params object[] values)
	{
		return Make(type, name, parent ?? NewObject(name + "Root", null, true).transform, values);
	}

	internal static GameObject NewObject(string name, Transform parent, bool ui)
	{
		GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	// A plain (non-Object) instance of the game's [Serializable] class, fields set from values, the rest filled.
	internal static object New(string type, params object[] values)
	{
		Type t = T(type);
		object o = Activator.CreateInstance(t, true);
		Set(o, values);
		Fill(o, null, 1);
		return o;
	}

	// A List<elementType> (or elementType[] when array) of the items.
	internal static IList List(string elementType, params object[] items)
	{
		IList l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(T(elementType)));
		foreach (object i in items) l.Add(i);
		return l;
	}

	internal static Array Array(string elementType, params object[] items)
	{
		Array a = System.Array.CreateInstance(T(elementType), items.Length);
		for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
		return a;
	}

	internal static void Set(object target, params object[] values)
	{
		for (int i = 0; i + 1 < values.Length; i += 2)
		{
			FieldInfo f = Field(target.GetType(), (string)values[i]);
			object v = values[i + 1];
			if (v is IList l && f.FieldType.IsArray && !(v is Array))
			{
				Array a = System.Array.CreateInstance(f.FieldType.GetElementType(), l.Count);
				l.CopyTo(a, 0);
				v = a;
			}
			f.SetValue(target, v);
		}
	}

	internal static object Get(object target, string field) { return Field(target.GetType(), field).GetValue(target); }

	internal static FieldInfo Field(Type type, string name)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, INSTANCE | BindingFlags.Static);
			if (f != null) return f;
		}
		throw new ArgumentException(type.Name + " has no field " + name);
	}
	#endregion

	#region Filling
	// Fills the serialized fields of target that hold nothing, like a finished prefab has them.
	static void Fill(object target, Transform home, int depth)
	{
		s_filling.Add(target.GetType());
		for (Type t = target.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(INSTANCE))
			{
				if (!Serialized(f) || f.GetValue(target) != null) continue;
				object v = Default(f.FieldType, f.Name, home, depth);
				if (v != null) f.SetValue(target, v);
			}
		}
		s_filling.RemoveAt(s_filling.Count - 1);
	}

	static bool Serialized(FieldInfo f)
	{
		if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
		return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
	}

	static object Default(Type t, string name, Transform home, int depth)
	{
		if (t == typeof(string)) return "";
		if (t.IsArray) return System.Array.CreateInstance(t.GetElementType(), 0);
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
		if (typeof(Object).IsAssignableFrom(t)) return Reference(t, name, home, depth);
		bool serializable = t.Assembly == GameAssembly ? (t.Attributes & TypeAttributes.Serializable) != 0 : t.Assembly == typeof(Object).Assembly;
		if (t.IsClass && !t.IsAbstract && serializable && depth <= MAX_DEPTH && t.GetConstructor(INSTANCE, null, Type.EmptyTypes, null) != null)
		{
			object o = Activator.CreateInstance(t, true);
			Fill(o, home, depth + 1);
			return o;
		}
		return null;
	}

	// What a prefab's reference of type t points at: a child carrying the component, or a blank asset.
	static object Reference(Type t, string name, Transform home, int depth)
	{
		if (t.IsAbstract || depth > MAX_DEPTH || s_filling.Contains(t)) return null;
		if (t == typeof(Material)) return new Material((Shader)null);
		if (t == typeof(Texture2D) || t == typeof(Texture)) return new Texture2D(1, 1);
		bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
		if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
		{
			if (home == null && !prefab) return null;
			GameObject go = NewObject(Name(name), prefab ? null : home, home is RectTransform || t == typeof(RectTransform));
			if (t == typeof(GameObject)) return go;
			Component c = Add(go, t);
			if (c is Renderer r) r.sharedMaterial = new Material((Shader)null);	// a prefab's renderer has its material
			Fill(c, go.transform, depth + 1);
			return c;
		}
		if (t.GetConstructor(INSTANCE, null, Type.EmptyTypes, null) == null) return null;
		Object asset = (Object)Activator.CreateInstance(t, true);
		asset.name = Name(name);
		Fill(asset, null, depth + 1);
		return asset;
	}

	static string Name(string field) { return field.StartsWith("m_") ? field.Substring(2) : field; }
	#endregion
}
