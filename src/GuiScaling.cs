using UnityEngine;

// Scales the IMGUI from a reference height of 768 units to the screen.
public static class GuiScaling {
	
	public const float referenceHeight = 768;
	// a held finger may stray this far (in scaled units) outside the rect
	public const float fingerTolerance = 20;
	
	static float scale { get { return Screen.height / referenceHeight; } }
	
	static public float scaledWidth { get { return Screen.width / scale; } }
	static public float scaledHeight { get { return referenceHeight; } }
	
	public static void SetScaling(bool _scaled) {
		GUI.matrix = _scaled ? Matrix4x4.Scale(new Vector3(scale, scale, 1)) : Matrix4x4.identity;
	}
	
	// _position is a touch position (pixels from the bottom left), _rect in scaled GUI units
	public static bool IsFingerInScaledRect(Vector2 _position, Rect _rect, bool _tolerant = false) {
		float border = _tolerant ? fingerTolerance : 0;
		float x = _position.x / scale;
		float y = (Screen.height - _position.y) / scale;
		return x >= _rect.x - border && x <= _rect.x + _rect.width + border && y >= _rect.y - border && y <= _rect.y + _rect.height + border;
	}
}
