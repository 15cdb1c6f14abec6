// Stand-in for Unity's immediate-mode GUI and uGUI (not Unity's): IMGUI records what each OnGUI pass draws, in
// screen pixels with group offsets and GUI.matrix applied, and a button returns true when the host's click of that
// frame falls inside it (the first such button takes the click). uGUI buttons are pressed by the host by name.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine {
	[System.Serializable]
	public struct Rect {
		public float x, y, width, height;

		public Rect(float _x, float _y, float _width, float _height) {
			x = _x;
			y = _y;
			width = _width;
			height = _height;
		}

		public bool Contains(Vector2 _point) {
			return _point.x >= x && _point.x < x + width && _point.y >= y && _point.y < y + height;
		}
	}

	/// <summary> Only the scale part that GUI scaling uses. </summary>
	public struct Matrix4x4 {
		public float m00, m11, m22, m33;

		public static Matrix4x4 identity { get { return Scale(new Vector3(1, 1, 1)); } }

		public static Matrix4x4 Scale(Vector3 _scale) {
			return new Matrix4x4 { m00 = _scale.x, m11 = _scale.y, m22 = _scale.z, m33 = 1 };
		}
	}

	public class RectOffset {
		public int left, right, top, bottom;

		public RectOffset() {
		}

		public RectOffset(int _left, int _right, int _top, int _bottom) {
			left = _left;
			right = _right;
			top = _top;
			bottom = _bottom;
		}
	}

	[System.Serializable]
	public class GUIStyle {
		public Font font;
		public int fontSize;
		public float fixedWidth, fixedHeight;
		public RectOffset margin = new RectOffset();
	}

	/// <summary> Host-only: one control drawn in the last frame, its rect in screen pixels. </summary>
	public sealed class GUIRecord {
		public readonly string kind, text;
		public readonly Rect rect;

		internal GUIRecord(string _kind, Rect _rect, string _text) {
			kind = _kind;
			rect = _rect;
			text = _text;
		}
	}

	public static class GUI {
		private static readonly Stack<Vector2> groups = new Stack<Vector2>();

		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; }

		internal static void BeginFrame() {
			groups.Clear();
			depth = 0;
			matrix = Matrix4x4.identity;
		}

		public static void BeginGroup(Rect _position, string _text, GUIStyle _style) {
			Record("group", _position, _text);
			Vector2 offset = groups.Count > 0 ? groups.Peek() : new Vector2();
			groups.Push(new Vector2(offset.x + _position.x, offset.y + _position.y));
		}

		public static void EndGroup() {
			groups.Pop();
		}

		public static void Label(Rect _position, string _text, GUIStyle _style) {
			Record("label", _position, _text);
		}

		public static bool Button(Rect _position, string _text, GUIStyle _style) {
			return Record("button", _position, _text);
		}

		public static bool Button(Rect _position, Texture _image, GUIStyle _style) {
			return Record("button", _position, _image == null ? string.Empty : "[" + _image.name + "]");
		}

		private static bool Record(string _kind, Rect _rect, string _text) {
			Vector2 offset = groups.Count > 0 ? groups.Peek() : new Vector2();
			Rect rect = new Rect((_rect.x + offset.x) * matrix.m00, (_rect.y + offset.y) * matrix.m11, _rect.width * matrix.m00, _rect.height * matrix.m11);
			EngineHost.drawing.Add(new GUIRecord(_kind, rect, _text));
			if (_kind != "button" || !EngineHost.click.HasValue || !rect.Contains(EngineHost.click.Value)) {
				return false;
			}
			EngineHost.click = null;
			return true;
		}
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		private readonly List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction _call) {
			calls.Add(_call);
		}

		public void RemoveListener(UnityAction _call) {
			calls.Remove(_call);
		}

		public void Invoke() {
			foreach (UnityAction call in calls.ToArray()) {
				call();
			}
		}
	}
}

namespace UnityEngine.UI {
	public class Text : MonoBehaviour {
		public string text = string.Empty;
	}

	public class Image : MonoBehaviour {
		public Sprite sprite;
	}

	public class Button : MonoBehaviour {
		public bool interactable = true;
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent : UnityEvent {
		}
	}
}
