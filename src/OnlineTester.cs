using UnityEngine;

/// <summary>
/// Tells whether the internet is reachable.
/// </summary>
public static class OnlineTester {
	public static bool online {
		get {
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
	}
}
