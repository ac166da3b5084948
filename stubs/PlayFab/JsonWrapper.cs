// Stand-in for the PlayFab SDK's JSON helpers (PlayFab.Json.JsonWrapper, JsonObject), handed on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace PlayFab.Json
{
	/// A JSON object as PlayFab answers it: names to values (string, long, double, bool, JsonObject, List<object>).
	public class JsonObject : Dictionary<string, object>
	{
	}

	public static class JsonWrapper
	{
		internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

		public static string SerializeObject(object json)
		{
			return json == null ? "null" : JsonSerializer.Serialize(json, json.GetType(), Options);
		}

		public static T DeserializeObject<T>(string json)
		{
			return JsonSerializer.Deserialize<T>(json, Options);
		}
	}
}
