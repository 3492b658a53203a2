// Stand-in for the GameAnalytics Unity SDK (namespace GA, GA_Queue). An analytics service is not
// rebuilt: each event is written to the log ("GA design event: name [value] [position]") so a run
// shows what the game reports.
using UnityEngine;

namespace GA
{
	public static class API
	{
		public static class Design
		{
			public static void NewEvent(string eventName) { Log("design", eventName, ""); }

			public static void NewEvent(string eventName, float? eventValue)
			{
				Log("design", eventName, eventValue.HasValue ? " " + eventValue.Value : "");
			}

			public static void NewEvent(string eventName, float? eventValue, Vector3 trackPosition)
			{
				Log("design", eventName, (eventValue.HasValue ? " " + eventValue.Value : "") + " at " + trackPosition);
			}
		}

		public static class Business
		{
			public static void NewEvent(string eventName, string currency, int amount)
			{
				Log("business", eventName, " " + amount + " " + currency);
			}
		}

		static void Log(string category, string eventName, string rest)
		{
			string area = SettingsGA.CustomArea;
			Debug.Log("GA " + category + " event: " + eventName + rest + (string.IsNullOrEmpty(area) ? "" : " [area " + area + "]"));
		}
	}

	/// <summary>
	/// The SDK's settings: the build name sent with every event, and the current area (level).
	/// </summary>
	public static class SettingsGA
	{
		public static string Build { get; set; } = "1.0";
		internal static string CustomArea = "";

		public static void SetCustomArea(string customArea) { CustomArea = customArea ?? ""; }
	}
}

/// <summary>
/// The SDK's send queue: nothing is sent here, so switching it only logs (events are logged either way).
/// </summary>
public static class GA_Queue
{
	public static void SetActive(bool active)
	{
		Debug.Log("GA queue " + (active ? "active" : "inactive"));
	}
}
