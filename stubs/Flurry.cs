// Stand-in for the Flurry analytics wrapper (not Flurry's): it records and logs the events it is sent.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryHandler {
	/// <summary> Host-only record: the events logged. </summary>
	public static readonly List<string> events = new List<string>();

	public static void LogEvent(string _event) {
		events.Add(_event);
		Debug.Log("Flurry: " + _event);
	}
}
