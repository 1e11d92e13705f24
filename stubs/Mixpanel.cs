// Stand-in for the Mixpanel analytics client: prints each event, with the token and the super
// properties, as JSON made by LitJson.
using System;
using System.Collections.Generic;
using LitJson;

public static class Mixpanel {
	public static string Token;
	public static Dictionary<string, object> SuperProperties = new();

	public static void SendEvent(string eventName, Dictionary<string, object> properties = null) {
		var all = new Dictionary<string, object>(SuperProperties) { ["token"] = Token };
		if (properties != null) {
			foreach (var p in properties) {
				all[p.Key] = p.Value;
			}
		}
		Console.WriteLine("Mixpanel " + JsonMapper.ToJson(new Dictionary<string, object> { ["event"] = eventName, ["properties"] = all }));
	}
}
