using UnityEngine;

// Marks an object as part of the game's UI; zIndex orders UI elements, higher on top.
public class UIElement : MonoBehaviour {
	
	public int zIndex;
}
