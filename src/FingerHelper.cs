using UnityEngine;

// Base for scripts that follow the fingers on the screen: UpdateFingers turns Input's touches into the three calls.
public abstract class FingerHelper : MonoBehaviour {
	
	protected virtual void OnFingerDown( int _fingerIndex, Vector2 _position ) {
	}
	
	protected virtual void OnFingerUp( int _fingerIndex, Vector2 _position ) {
	}
	
	protected virtual void OnFingerHoldDown( int _fingerIndex, Vector2 _position ) {
	}
	
	protected void UpdateFingers() {
		foreach(Touch touch in Input.touches) {
			switch(touch.phase) {
			case TouchPhase.Began:
				OnFingerDown(touch.fingerId, touch.position);
				break;
			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				OnFingerUp(touch.fingerId, touch.position);
				break;
			default:
				OnFingerHoldDown(touch.fingerId, touch.position);
				break;
			}
		}
	}
}
