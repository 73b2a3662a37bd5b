// Stand-in for the Facebook SDK's JSON helper (Facebook.MiniJSON): real JSON decoding through System.Text.Json into Dictionary<string,object>, List<object>, string, long, double, bool, null.
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		// Null for null or malformed input.
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try {
				using (var doc = JsonDocument.Parse(json))
					return FromElement(doc.RootElement);
			}
			catch (JsonException) {
				return null;
			}
		}

		static object FromElement(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				var dict = new Dictionary<string, object>();
				foreach (var p in e.EnumerateObject())
					dict[p.Name] = FromElement(p.Value);
				return dict;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (var item in e.EnumerateArray())
					list.Add(FromElement(item));
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				if (e.TryGetInt64(out l))
					return l;
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
