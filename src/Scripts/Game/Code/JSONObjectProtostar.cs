/*
 * Text becomes a tree in two steps: JsonDocument parses it, then Read builds one instance per
 * element, recursing into nested objects and arrays. Print reverses this, with Write recursing
 * through the tree into a Utf8JsonWriter. Objects and arrays share list, and objects add the
 * parallel keys list. Scalars use str, n or b, whichever type selects.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

/// <summary>
/// A JSON value the game builds, reads and saves (GameSave strings, stats, inventory, live ops, server answers).
/// Objects keep their fields in order in keys/list, arrays their items in list. Text that is empty or not JSON reads
/// as a NULL value, which becomes an object on AddField/SetField and an array on Add. Parsing is System.Text.Json's.
/// </summary>
public class JSONObjectProtostar
{
	public enum Type
	{
		NULL,
		STRING,
		NUMBER,
		OBJECT,
		ARRAY,
		BOOL
	}

	public delegate void FieldNotFound(string name);

	/// <summary>
	/// Selects which fields carry the value: keys with list for OBJECT, list alone for ARRAY, and
	/// str, n or b for the scalar types.
	/// </summary>
	public Type type = Type.NULL;
	/// <summary>
	/// For an object, keys[i] names list[i]. AddField and Read append to both lists together so the
	/// indices stay paired.
	/// </summary>
	public List<JSONObjectProtostar> list = new List<JSONObjectProtostar>();
	public List<string> keys = new List<string>();
	public string str;
	/// <summary>
	/// Numbers are held as float, so integers above 2^24 lose precision; 16777217 reads back as
	/// 16777216.
	/// </summary>
	public float n;
	public bool b;

	public JSONObjectProtostar()
	{
	}

	public JSONObjectProtostar(string json)
	{
		Parse(json);
	}

	#region Create
	public static JSONObjectProtostar Create()
	{
		return new JSONObjectProtostar();
	}

	// maxDepth: -2 reads every level (the only value the callers pass)
	public static JSONObjectProtostar Create(string json, int maxDepth = -2)
	{
		return new JSONObjectProtostar(json);
	}

	public static JSONObjectProtostar Create(Dictionary<string, float> numbers)
	{
		JSONObjectProtostar obj = new JSONObjectProtostar();
		obj.type = Type.OBJECT;
		foreach (KeyValuePair<string, float> pair in numbers)
		{
			obj.AddField(pair.Key, pair.Value);
		}
		return obj;
	}

	static JSONObjectProtostar CreateString(string val)
	{
		JSONObjectProtostar obj = new JSONObjectProtostar();
		obj.type = Type.STRING;
		obj.str = val;
		return obj;
	}

	static JSONObjectProtostar CreateNumber(float val)
	{
		JSONObjectProtostar obj = new JSONObjectProtostar();
		obj.type = Type.NUMBER;
		obj.n = val;
		return obj;
	}
	#endregion

	/// <summary>
	/// Lets callers test (bool)obj. It is false both for a null reference and for a NULL value,
	/// such as text that failed to parse.
	/// </summary>
	public static explicit operator bool(JSONObjectProtostar obj)
	{
		return obj != null && obj.type != Type.NULL;
	}

	public JSONObjectProtostar this[int index]
	{
		// An out-of-range index gives null instead of throwing.
		get { return (index >= 0 && index < list.Count) ? list[index] : null; }
	}

	public JSONObjectProtostar this[string name]
	{
		get { return GetField(name); }
	}

	#region Fields
	public bool HasField(string name)
	{
		// Only an object has fields, so arrays and scalars always answer false.
		return type == Type.OBJECT && keys.Contains(name);
	}

	public JSONObjectProtostar GetField(string name)
	{
		// IndexOf finds the first match, so when AddField has added a name twice, the earliest
		// entry wins.
		int index = (type == Type.OBJECT) ? keys.IndexOf(name) : -1;
		return (index >= 0) ? list[index] : null;
	}

	public bool GetField(ref string field, string name, FieldNotFound fail = null)
	{
		JSONObjectProtostar obj = GetField(name);
		// A field of the wrong type counts as missing: fail gets the name and field keeps its
		// previous value.
		if (obj != null && obj.type == Type.STRING)
		{
			field = obj.str;
			return true;
		}
		if (fail != null)
		{
			fail(name);
		}
		return false;
	}

	public bool GetField(ref int field, string name, FieldNotFound fail = null)
	{
		JSONObjectProtostar obj = GetField(name);
		if (obj != null && obj.type == Type.NUMBER)
		{
			// The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
			field = (int)obj.n;
			return true;
		}
		if (fail != null)
		{
			fail(name);
		}
		return false;
	}

	public void AddField(string name, float val)
	{
		AddField(name, CreateNumber(val));
	}

	public void AddField(string name, JSONObjectProtostar obj)
	{
		// A non-object is cleared first, so adding a field to an array or string discards its
		// content.
		if (type != Type.OBJECT)
		{
			Clear();
			type = Type.OBJECT;
		}
		// Names are not checked, so a repeated name adds a second entry. SetField replaces an
		// existing field instead.
		keys.Add(name);
		list.Add(obj);
	}

	public void SetField(string name, string val)
	{
		// An existing field is replaced in place and keeps its position; a missing field is
		// appended.
		int index = (type == Type.OBJECT) ? keys.IndexOf(name) : -1;
		if (index >= 0)
		{
			list[index] = CreateString(val);
		}
		else
		{
			AddField(name, CreateString(val));
		}
	}

	public void Add(string val)
	{
		// As with AddField, a non-array is cleared before it becomes an array.
		if (type != Type.ARRAY)
		{
			Clear();
			type = Type.ARRAY;
		}
		list.Add(CreateString(val));
	}

	public void Clear()
	{
		type = Type.NULL;
		list.Clear();
		keys.Clear();
		str = null;
		n = 0f;
		b = false;
	}

	public Dictionary<string, float> ToDictionaryNumeric()
	{
		Dictionary<string, float> result = new Dictionary<string, float>();
		for (int i = 0; i < keys.Count; i++)
		{
			// Non-number fields are skipped, and of duplicate keys the later one wins. An array
			// has no keys, so it gives an empty dictionary.
			if (list[i].type == Type.NUMBER)
			{
				result[keys[i]] = list[i].n;
			}
		}
		return result;
	}
	#endregion

	#region Parse
	void Parse(string json)
	{
		// Null or empty text leaves the value NULL without parsing.
		if (string.IsNullOrEmpty(json))
		{
			return;
		}
		try
		{
			// Trailing commas and comments are accepted on top of strict JSON.
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
			{
				Read(doc.RootElement);
			}
		}
		catch (JsonException)
		{
			// Text that isn't valid JSON leaves the value NULL.
			Clear();
		}
	}

	void Read(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				foreach (JsonProperty property in element.EnumerateObject())
				{
					JSONObjectProtostar field = new JSONObjectProtostar();
					field.Read(property.Value);
					keys.Add(property.Name);
					list.Add(field);
				}
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				foreach (JsonElement item in element.EnumerateArray())
				{
					JSONObjectProtostar entry = new JSONObjectProtostar();
					entry.Read(item);
					list.Add(entry);
				}
				break;
			case JsonValueKind.String:
				type = Type.STRING;
				str = element.GetString();
				break;
			case JsonValueKind.Number:
				type = Type.NUMBER;
				// The double is narrowed to float here, which is where the precision loss
				// described at n happens.
				n = (float)element.GetDouble();
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				type = Type.BOOL;
				b = element.GetBoolean();
				break;
			default:
				// A JSON null, like any other kind not listed, reads as NULL.
				type = Type.NULL;
				break;
		}
	}
	#endregion

	#region Print
	public string Print(bool pretty = false)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			// The writer must be disposed, which flushes it, before stream.ToArray runs. The inner
			// using block ensures this ordering.
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = pretty }))
			{
				Write(writer);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	public override string ToString()
	{
		return Print();
	}

	void Write(Utf8JsonWriter writer)
	{
		switch (type)
		{
			case Type.OBJECT:
				writer.WriteStartObject();
				for (int i = 0; i < list.Count; i++)
				{
					// This relies on keys being at least as long as list; otherwise the indexing
					// throws.
					writer.WritePropertyName(keys[i]);
					list[i].Write(writer);
				}
				writer.WriteEndObject();
				break;
			case Type.ARRAY:
				writer.WriteStartArray();
				for (int i = 0; i < list.Count; i++)
				{
					list[i].Write(writer);
				}
				writer.WriteEndArray();
				break;
			case Type.STRING:
				writer.WriteStringValue(str);
				break;
			case Type.NUMBER:
				writer.WriteNumberValue(n);
				break;
			case Type.BOOL:
				writer.WriteBooleanValue(b);
				break;
			default:
				// NULL values, including a new or cleared instance, print as null.
				writer.WriteNullValue();
				break;
		}
	}
	#endregion
}
