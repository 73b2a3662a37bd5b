// Stand-in for Unity IAP's JSON helper (UnityEngine.Purchasing.MiniJson): real JSON decoding, shared with the Facebook.MiniJSON stand-in.
namespace UnityEngine.Purchasing
{
	public static class MiniJson
	{
		public static object JsonDecode(string json) { return Facebook.MiniJSON.Json.Deserialize(json); }
	}
}
