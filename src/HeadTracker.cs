using UnityEngine;

public class HeadTracker : MonoBehaviour {

	public GameObject lookat;
	public Vector2 scalingStd = new Vector2(1, 1);
	public Vector2 scalingGarden = new Vector2(1, 1);

	public bool emulateInEditor = true;

	private Vector2 trackingEmulation;
	private Transform lookatTrans;

	// Use this for initialization
	void Start () {
		lookatTrans = lookat.transform;
	}
	
	// Update is called once per frame
	void Update () {
		if (HeadTrackingReceiver.isAvailable == true
			&& HeadTrackingReceiver.lastEvent != null
			&& HeadTrackingReceiver.lastEvent.isTracking == true) {

			SetPosition (HeadTrackingReceiver.lastEvent.x, HeadTrackingReceiver.lastEvent.y);

		} else if (emulateInEditor == true) {
			// emulate head with the arrow keys when no tracking data is available
			if (Input.GetKey (KeyCode.LeftArrow) == true) {
				trackingEmulation.x = Mathf.Clamp (trackingEmulation.x - Time.deltaTime, -1, 1);
			} else if (Input.GetKey (KeyCode.RightArrow) == true) {
				trackingEmulation.x = Mathf.Clamp (trackingEmulation.x + Time.deltaTime, -1, 1);
			} else if (Mathf.Abs(trackingEmulation.x) > 0.01f) {
				// Drifts back toward zero at one unit per second, a step never passing zero; below
				// 0.01 it snaps to exactly zero.
				trackingEmulation.x += Mathf.Sign (-trackingEmulation.x) * Mathf.Clamp (Time.deltaTime, 0, Mathf.Abs (trackingEmulation.x));
			} else {
				trackingEmulation.x = 0.0f;
			}

			if (Input.GetKey (KeyCode.UpArrow) == true) {
				trackingEmulation.y = Mathf.Clamp (trackingEmulation.y - Time.deltaTime, -1, 1);
			} else if (Input.GetKey (KeyCode.DownArrow) == true) {
				trackingEmulation.y = Mathf.Clamp (trackingEmulation.y + Time.deltaTime, -1, 1);
			} else if (Mathf.Abs(trackingEmulation.y) > 0.01f) {
				trackingEmulation.y += Mathf.Sign (-trackingEmulation.y) * Mathf.Clamp (Time.deltaTime, 0, Mathf.Abs (trackingEmulation.y));
			} else {
				trackingEmulation.y = 0;
			}

			// Emulated values stay within -1..1 and are halved here, so the emulated head moves
			// only within -0.5..0.5.
			SetPosition (trackingEmulation.x * 0.5f, trackingEmulation.y * 0.5f);
		}
	}

	/// <summary>
	/// Lookat moves opposite at half the offset: _x 0.5 puts lookat x at -0.25 and head x at 0.5
	/// times scalingGarden.x.
	/// </summary>
	void SetPosition (float _x, float _y) {
		// adjust lookat position
		lookatTrans.localPosition = new Vector3 (-0.5f * _x, -0.5f * _y, lookatTrans.localPosition.z);

		// adjust head position
		transform.localPosition = new Vector3 (_x * scalingGarden.x, _y * scalingGarden.y, 0);

		// tell it to look at the lookat thing
		transform.LookAt (lookatTrans);

		// correct roll rotation
		Vector3 eulers = transform.localEulerAngles;
		// LookAt can leave a roll angle; zeroing z keeps the view level.
		transform.localEulerAngles = new Vector3 (eulers.x, eulers.y, 0);
	}
}
