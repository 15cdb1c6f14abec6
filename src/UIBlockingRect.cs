using UnityEngine;

// While enabled, the game's input below this UI element is blocked (the whole screen with checkFullscreen).
public class UIBlockingRect : MonoBehaviour {
	
	public bool checkFullscreen;
}
