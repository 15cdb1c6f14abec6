// Stand-in for the head-tracking device's receiver (not the device's SDK): not available until the host feeds it
// an event.
public class HeadTrackingEvent {
	public float x, y;
	public bool isTracking;
}

public static class HeadTrackingReceiver {
	public static bool isAvailable { get; private set; }
	public static HeadTrackingEvent lastEvent { get; private set; }

	/// <summary> Host-only: the device reports the head's position. </summary>
	public static void Feed(float _x, float _y, bool _isTracking) {
		isAvailable = true;
		lastEvent = new HeadTrackingEvent { x = _x, y = _y, isTracking = _isTracking };
	}

	internal static void Reset() {
		isAvailable = false;
		lastEvent = null;
	}
}
