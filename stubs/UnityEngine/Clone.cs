// Part of the Unity engine stand-in: Object.Instantiate. Clones a GameObject with its whole hierarchy, copying the
// fields Unity serializes (public or [SerializeField]; every field of the stand-in's own components); references to
// objects inside the cloned hierarchy point at their clones. Other objects (materials, ScriptableObjects) are copied alone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	internal static class Clone
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, (Vector3 pos, Quaternion rot)? place)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null) return CopyAsset(original);

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool building = Engine.BuildingPrefabs;
			GameObject root = CloneObjects(srcGo, map, building);
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component c) CopyFields(c, kv.Value, map, IsStandIn(c.GetType()));
			root.name = srcGo.name + "(Clone)";
			Transform rt = root.transform;
			if (parent != null)
			{
				rt.m_parent = parent;
				parent.m_children.Add(rt);
				if (worldPositionStays) { rt.position = srcGo.transform.position; rt.rotation = srcGo.transform.rotation; }
			}
			else { rt.position = srcGo.transform.position; rt.rotation = srcGo.transform.rotation; }
			if (place.HasValue) { rt.position = place.Value.pos; rt.rotation = place.Value.rot; }
			// A clone made while Engine.BuildingPrefabs is set is an asset and is not activated,
			// where Unity's Instantiate always brings an active clone to life.
			if (!root.IsAsset) Lifecycle.Activate(root);
			return map[original];
		}

		static GameObject CloneObjects(GameObject src, Dictionary<Object, Object> map, bool asset)
		{
			GameObject go = new GameObject(src);
			go.m_activeSelf = src.m_activeSelf;
			go.m_asset = asset;
			map[src] = go;
			foreach (Component c in src.m_components)
			{
				if (c.m_destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_gameObject = go;
				go.m_components.Add(n);
				map[c] = n;
			}
			Engine.Register(go);
			foreach (Transform child in src.transform.m_children)
			{
				GameObject cc = CloneObjects(child.m_gameObject, map, false);
				cc.transform.m_parent = go.transform;
				go.transform.m_children.Add(cc.transform);
			}
			foreach (Component c in go.m_components) if (c is MonoBehaviour mb) Engine.s_behaviours.Add(mb);
			return go;
		}

		static Object CopyAsset(Object original)
		{
			ConstructorInfo copying = original.GetType().GetConstructor(new[] { original.GetType() });	// e.g. Material(Material)
			Object copy = copying != null ? (Object)copying.Invoke(new object[] { original }) : (Object)Activator.CreateInstance(original.GetType(), true);
			if (copying == null) CopyFields(original, copy, null, IsStandIn(original.GetType()));
			copy.name = original.name + "(Clone)";
			return copy;
		}

		internal static bool IsStandIn(Type t) { return t.Assembly == typeof(Object).Assembly; }

		static readonly Dictionary<(Type, bool), List<FieldInfo>> s_fields = new Dictionary<(Type, bool), List<FieldInfo>>();

		// The fields Unity would serialize for that type; every non-[NonSerialized] field for the stand-in's own types.
		internal static List<FieldInfo> Fields(Type type, bool all)
		{
			if (s_fields.TryGetValue((type, all), out List<FieldInfo> list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				bool allHere = all || IsStandIn(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// A field of an interface or abstract type is always left out here, even under
					// [SerializeReference], which Unity serializes by reference.
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || !Serializable(f.FieldType)) continue;
					if (allHere || f.IsPublic || Array.Exists(f.GetCustomAttributes(true), a => a.GetType().Name == "SerializeField")) list.Add(f);
				}
			}
			s_fields[(type, all)] = list;
			return list;
		}

		internal static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsAbstract || t.IsInterface) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return (t.Attributes & TypeAttributes.Serializable) != 0 || IsStandIn(t);
		}

		// A new instance by its parameterless constructor, or without one when it has none.
		internal static object New(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool all)
		{
			foreach (FieldInfo f in Fields(src.GetType(), all)) f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			// A null reference stays null in the clone, unlike Unity, whose serializer gives a
			// null field of a serializable class, array or list a new empty instance.
			if (v == null) return null;
			if (v is Object o) return map != null && map.TryGetValue(o, out Object n) ? n : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || depth > 8) return v;
			if (v is Array a)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (v is IList l && t.IsGenericType)
			{
				IList r = (IList)Activator.CreateInstance(t);
				foreach (object e in l) r.Add(CopyValue(e, map, depth + 1));
				return r;
			}
			if (t.IsValueType && IsStandIn(t)) return v;
			object copy = t.IsValueType ? v : New(t);
			foreach (FieldInfo f in Fields(t, false)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
			return copy;
		}
	}
}
