// Host-only calls of the engine stand-in (not Unity's): the frame loop, input, screen, network and data path
// settings, what the last frame drew, the log, and a reset of the scene and of every stand-in for a test.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;

namespace UnityEngine {
	public static class EngineHost {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Action> later = new List<Action>();
		internal static List<GUIRecord> drawing = new List<GUIRecord>();
		internal static Vector2? click;
		internal static int frameCount;

		/// <summary> What the last frame's OnGUI passes drew. </summary>
		public static List<GUIRecord> drawn { get; private set; }

		/// <summary> Every Debug line since the last reset. </summary>
		public static readonly List<string> logs = new List<string>();

		public static IEnumerable<GameObject> sceneObjects { get { return objects; } }

		static EngineHost() {
			Clear();
		}

		/// <summary> One frame: Start, Update, the stand-ins' answers due, coroutines, OnGUI. </summary>
		public static void Frame(float _deltaTime) {
			frameCount++;
			Time.deltaTime = _deltaTime;
			Behaviour[] list = behaviours.ToArray();
			foreach (Behaviour behaviour in list) {
				if (behaviour.live && !behaviour.started) {
					behaviour.started = true;
					behaviour.Send("Start");
				}
			}
			foreach (Behaviour behaviour in list) {
				if (behaviour.live && behaviour.started) {
					behaviour.Send("Update");
				}
			}
			Action[] due = later.ToArray();
			later.Clear();
			foreach (Action action in due) {
				action();
			}
			foreach (Coroutine coroutine in coroutines.ToArray()) {
				if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy) {
					coroutine.done = true;
				} else if (!coroutine.done && coroutine.ready) {
					coroutine.Step();
				}
			}
			coroutines.RemoveAll(c => c.done);
			drawing = new List<GUIRecord>();
			GUI.BeginFrame();
			foreach (Behaviour behaviour in behaviours.ToArray()) {
				if (behaviour.live) {
					behaviour.Send("OnGUI");
				}
			}
			drawn = drawing;
			click = null;
			if (Input.touch.HasValue) {
				Touch touch = Input.touch.Value;
				touch.phase = TouchPhase.Stationary;
				Input.touch = Input.touch.Value.phase == TouchPhase.Ended ? (Touch?)null : touch;
			}
		}

		public static void Run(float _seconds, float _deltaTime) {
			for (int i = (int)Math.Round(_seconds / _deltaTime); i > 0; i--) {
				Frame(_deltaTime);
			}
		}

		public static void SetKey(KeyCode _key, bool _down) {
			if (_down) {
				Input.keys.Add(_key);
			} else {
				Input.keys.Remove(_key);
			}
		}

		/// <summary> Puts or moves the finger at a screen point (pixels from the top left, as drawn). </summary>
		public static void TouchDown(float _x, float _y) {
			TouchPhase phase = Input.touch.HasValue ? TouchPhase.Moved : TouchPhase.Began;
			Input.touch = new Touch { fingerId = 0, position = new Vector2(_x, Screen.height - _y), phase = phase };
		}

		public static void TouchUp() {
			if (Input.touch.HasValue) {
				Touch touch = Input.touch.Value;
				touch.phase = TouchPhase.Ended;
				Input.touch = touch;
			}
		}

		/// <summary> A click at a screen point (pixels from the top left) for the next frame's GUI. </summary>
		public static void Click(float _x, float _y) {
			click = new Vector2(_x, _y);
		}

		public static void SetScreen(int _width, int _height) {
			Screen.width = _width;
			Screen.height = _height;
		}

		public static void SetReachability(NetworkReachability _reachability) {
			Application.internetReachability = _reachability;
		}

		public static void SetDataPath(string _path) {
			Directory.CreateDirectory(_path);
			Application.persistentDataPath = _path;
			Application.dataPath = _path;
		}

		/// <summary> Presses the interactable uGUI button of the active object with that name. </summary>
		public static bool Press(string _name) {
			foreach (GameObject gameObject in objects.ToArray()) {
				Button button = gameObject.GetComponent<Button>();
				if (gameObject.name == _name && gameObject.activeInHierarchy && button != null && button.interactable) {
					button.onClick.Invoke();
					return true;
				}
			}
			return false;
		}

		/// <summary> Destroys the scene and resets input, settings and every stand-in's records. </summary>
		public static void Clear() {
			foreach (GameObject gameObject in objects.ToArray()) {
				gameObject.DestroyNow();
			}
			coroutines.Clear();
			later.Clear();
			logs.Clear();
			drawn = new List<GUIRecord>();
			click = null;
			Input.keys.Clear();
			Input.touch = null;
			SetScreen(1024, 768);
			SetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
			SetDataPath(Path.Combine(AppContext.BaseDirectory, "save"));
			UnityEngine.Purchasing.BillingHost.Reset();
			com.adjust.sdk.Adjust.Reset();
			FlurryHandler.events.Clear();
			HeadTrackingReceiver.Reset();
		}

		internal static void Later(Action _action) {
			later.Add(_action);
		}

		internal static void Log(string _line) {
			logs.Add(_line);
			Console.WriteLine(_line);
		}
	}
}
