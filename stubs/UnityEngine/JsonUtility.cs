// Stand-in for UnityEngine.JsonUtility (Unity engine): JSON of the fields Unity serializes (public and [SerializeField],
// of serializable types; enums as numbers; UnityEngine.Object references as {"instanceID":n}), through System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static partial class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint }))
					WriteObject(w, obj, 0);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			// Types derived from UnityEngine.Object are built here like any other type; Unity
			// throws an ArgumentException for them.
			object obj = Clone.New(type);
			FromJsonOverwrite(json, obj);
			return obj;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			JsonDocument doc;
			try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
			using (doc)
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
				ReadObject(doc.RootElement, objectToOverwrite);
			}
		}

		#region Write
		static void WriteObject(Utf8JsonWriter w, object obj, int depth)
		{
			w.WriteStartObject();
			if (obj != null && depth <= 10)
				foreach (FieldInfo f in Clone.Fields(obj.GetType(), false))
				{
					w.WritePropertyName(f.Name);
					WriteValue(w, f.GetValue(obj), f.FieldType, depth);
				}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
		{
			if (typeof(Object).IsAssignableFrom(t)) { w.WriteStartObject(); w.WriteNumber("instanceID", v is Object o && o != null ? o.GetInstanceID() : 0); w.WriteEndObject(); return; }
			if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
			if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
			if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
			if (t == typeof(float)) { w.WriteRawValue(((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
			if (t == typeof(double)) { w.WriteRawValue(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
			if (t == typeof(char)) { w.WriteNumberValue((char)v); return; }
			if (t.IsPrimitive) { w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
			Type elem = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
			if (elem != null)
			{
				w.WriteStartArray();
				if (v != null) foreach (object e in (IEnumerable)v) WriteValue(w, e, elem, depth + 1);
				w.WriteEndArray();
				return;
			}
			WriteObject(w, v ?? (depth < 10 ? Clone.New(t) : null), depth + 1);
		}
		#endregion

		#region Read
		static void ReadObject(JsonElement e, object obj)
		{
			foreach (FieldInfo f in Clone.Fields(obj.GetType(), false))
				if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(obj, ReadValue(v, f.FieldType, f.GetValue(obj)));
		}

		static object ReadValue(JsonElement e, Type t, object current)
		{
			if (typeof(Object).IsAssignableFrom(t)) return current;
			if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
			if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
			if (t.IsEnum)
			{
				if (e.ValueKind == JsonValueKind.String) return Enum.Parse(t, e.GetString(), true);
				return Enum.ToObject(t, e.GetInt64());
			}
			if (t.IsPrimitive)
			{
				if (e.ValueKind != JsonValueKind.Number) return current;
				if (t == typeof(float)) return (float)e.GetDouble();
				if (t == typeof(double)) return e.GetDouble();
				return Convert.ChangeType(e.GetDecimal(), t, CultureInfo.InvariantCulture);
			}
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type elem = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elem));
				if (e.ValueKind == JsonValueKind.Array)
					foreach (JsonElement item in e.EnumerateArray()) list.Add(ReadValue(item, elem, elem.IsValueType ? Activator.CreateInstance(elem) : null));
				if (!t.IsArray) return list;
				Array a = Array.CreateInstance(elem, list.Count);
				list.CopyTo(a, 0);
				return a;
			}
			if (e.ValueKind != JsonValueKind.Object) return current;
			object obj = current ?? Clone.New(t);
			ReadObject(e, obj);
			return obj;
		}
		#endregion
	}
}
