// Stand-in for the Unity engine (not Unity): only the members that the game's scripts call, each doing the plain
// thing, and the engine rules they rely on (activation, Awake/OnEnable/Start/Update/OnGUI, coroutines, destroyed
// objects equal to null). Parents only translate their children. The host-only calls are in EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;

namespace UnityEngine {
	/// <summary> Base of the engine's objects; a destroyed object compares equal to null, as in Unity. </summary>
	public class Object {
		public string name = string.Empty;
		internal bool destroyed;

		public static bool operator ==(Object _a, Object _b) {
			bool aNull = (object)_a == null || _a.destroyed;
			bool bNull = (object)_b == null || _b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(_a, _b);
		}

		public static bool operator !=(Object _a, Object _b) {
			return !(_a == _b);
		}

		public override bool Equals(object _other) {
			return ReferenceEquals(this, _other);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public static void Destroy(Object _object) {
			if (_object is GameObject) {
				((GameObject)_object).DestroyNow();
			} else if (_object is Component) {
				((Component)_object).DestroyNow();
			}
		}

		public static void DontDestroyOnLoad(Object _object) {
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();

		public Transform transform { get; private set; }
		public bool activeSelf { get; private set; }
		public bool activeInHierarchy { get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public GameObject(string _name) {
			name = _name;
			activeSelf = true;
			transform = new Transform();
			transform.gameObject = this;
			EngineHost.objects.Add(this);
		}

		/// <summary> On an active object the component gets Awake and OnEnable at once. </summary>
		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			Behaviour behaviour = component as Behaviour;
			if (behaviour != null) {
				EngineHost.behaviours.Add(behaviour);
				behaviour.Refresh();
			}
			return component;
		}

		public T GetComponent<T>() where T : Component {
			foreach (Component component in components) {
				if (component is T) {
					return (T)component;
				}
			}
			return null;
		}

		public void SetActive(bool _value) {
			if (activeSelf != _value) {
				activeSelf = _value;
				Propagate();
			}
		}

		private void Propagate() {
			foreach (Component component in components.ToArray()) {
				if (component is Behaviour) {
					((Behaviour)component).Refresh();
				}
			}
			foreach (Transform child in transform.children.ToArray()) {
				child.gameObject.Propagate();
			}
		}

		internal void DestroyNow() {
			if (destroyed) {
				return;
			}
			foreach (Transform child in transform.children.ToArray()) {
				child.gameObject.DestroyNow();
			}
			foreach (Component component in components.ToArray()) {
				component.DestroyNow();
			}
			transform.parent = null;
			destroyed = true;
			EngineHost.objects.Remove(this);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		internal virtual void DestroyNow() {
			destroyed = true;
			gameObject.components.Remove(this);
		}
	}

	public class Behaviour : Component {
		private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
		private bool isEnabled = true;
		internal bool awoken, started, live;

		public bool enabled {
			get { return isEnabled; }
			set { isEnabled = value; Refresh(); }
		}

		/// <summary> Brings Awake, OnEnable and OnDisable in line with the enabled flag and the object's activity. </summary>
		internal void Refresh() {
			if (destroyed || !gameObject.activeInHierarchy) {
				if (live) {
					live = false;
					Send("OnDisable");
				}
				return;
			}
			if (!awoken) {
				awoken = true;
				Send("Awake");
				if (destroyed) {
					return;
				}
			}
			if (isEnabled != live) {
				live = isEnabled;
				Send(live ? "OnEnable" : "OnDisable");
			}
		}

		internal override void DestroyNow() {
			if (destroyed) {
				return;
			}
			if (live) {
				live = false;
				Send("OnDisable");
			}
			if (awoken) {
				Send("OnDestroy");
			}
			base.DestroyNow();
			EngineHost.behaviours.Remove(this);
		}

		/// <summary> Calls the script's message method (any access, no parameters), as the engine does. </summary>
		internal void Send(string _message) {
			string key = GetType().FullName + "." + _message;
			MethodInfo method;
			if (!messages.TryGetValue(key, out method)) {
				for (Type type = GetType(); method == null && type != typeof(Behaviour); type = type.BaseType) {
					method = type.GetMethod(_message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				messages[key] = method;
			}
			if (method != null) {
				method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		/// <summary> Runs the routine to its first yield at once; the frame loop resumes it. </summary>
		public Coroutine StartCoroutine(IEnumerator _routine) {
			Coroutine coroutine = new Coroutine(this, _routine);
			coroutine.Step();
			if (!coroutine.done) {
				EngineHost.coroutines.Add(coroutine);
			}
			return coroutine;
		}
	}

	/// <summary> A running routine: `yield return null` or a WWW waits a frame, a Coroutine until that one ends. </summary>
	public sealed class Coroutine {
		internal readonly MonoBehaviour owner;
		private readonly IEnumerator routine;
		private object wait;
		private int frame;
		internal bool done;

		internal Coroutine(MonoBehaviour _owner, IEnumerator _routine) {
			owner = _owner;
			routine = _routine;
		}

		internal bool ready { get { return frame < EngineHost.frameCount && (!(wait is Coroutine) || ((Coroutine)wait).done); } }

		internal void Step() {
			frame = EngineHost.frameCount;
			done = !routine.MoveNext();
			wait = done ? null : routine.Current;
		}
	}

	public sealed class Transform : Component {
		private Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Vector3 localEulerAngles { get; set; }

		/// <summary> Setting the parent keeps the world position, as in Unity. </summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 world = position;
				if (parentTransform != null) {
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null) {
					value.children.Add(this);
				}
				position = world;
			}
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		/// <summary> Turns to face the target with no roll (angles in 0..360 as Unity reports them). </summary>
		public void LookAt(Transform _target) {
			Vector3 d = _target.position - position;
			double pitch = -Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z)) * 180 / Math.PI;
			double yaw = Math.Atan2(d.x, d.z) * 180 / Math.PI;
			localEulerAngles = new Vector3((float)((pitch + 360) % 360), (float)((yaw + 360) % 360), 0);
		}
	}

	[Serializable]
	public struct Vector2 {
		public float x, y;

		public Vector2(float _x, float _y) {
			x = _x;
			y = _y;
		}
	}

	[Serializable]
	public struct Vector3 {
		public float x, y, z;

		public Vector3(float _x, float _y, float _z) {
			x = _x;
			y = _y;
			z = _z;
		}

		public static Vector3 operator +(Vector3 _a, Vector3 _b) {
			return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z);
		}

		public static Vector3 operator -(Vector3 _a, Vector3 _b) {
			return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z);
		}
	}

	public static class Mathf {
		public static float Clamp(float _value, float _min, float _max) {
			return _value < _min ? _min : _value > _max ? _max : _value;
		}

		public static float Clamp01(float _value) {
			return Clamp(_value, 0, 1);
		}

		public static float Abs(float _value) {
			return Math.Abs(_value);
		}

		/// <summary> 1 for zero and above, -1 below, as Unity's. </summary>
		public static float Sign(float _value) {
			return _value >= 0 ? 1 : -1;
		}
	}

	public static class Random {
		private static readonly System.Random random = new System.Random();

		public static int Range(int _min, int _max) {
			return random.Next(_min, _max);
		}
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
	}

	public enum KeyCode { LeftArrow, RightArrow, UpArrow, DownArrow }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	/// <summary> A finger on the screen; position in pixels from the bottom left, as in Unity. </summary>
	public struct Touch {
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input {
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static Touch? touch;

		public static bool GetKey(KeyCode _key) {
			return keys.Contains(_key);
		}

		public static Touch[] touches { get { return touch.HasValue ? new Touch[] { touch.Value } : new Touch[0]; } }
	}

	public static class Debug {
		public static void Log(object _message) {
			EngineHost.Log(_message.ToString());
		}

		public static void LogError(object _message) {
			EngineHost.Log("Error: " + _message);
		}
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application {
		public static bool isEditor { get { return false; } }
		public static string dataPath { get; internal set; }
		public static string persistentDataPath { get; internal set; }
		public static NetworkReachability internetReachability { get; internal set; }

		public static void OpenURL(string _url) {
			Debug.Log("Application.OpenURL: " + _url);
		}
	}

	public static class Screen {
		public static int width { get; internal set; }
		public static int height { get; internal set; }
	}

	/// <summary> Reads Resources/&lt;path&gt;.txt, .png or .jpg next to the program; null when absent. </summary>
	public static class Resources {
		public static Object Load(string _path) {
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", _path);
			if (File.Exists(file + ".txt")) {
				return new TextAsset(File.ReadAllText(file + ".txt")) { name = _path };
			}
			foreach (string extension in new string[] { ".png", ".jpg" }) {
				if (File.Exists(file + extension)) {
					return new Texture2D(File.ReadAllBytes(file + extension)) { name = _path };
				}
			}
			return null;
		}

		public static void UnloadUnusedAssets() {
		}
	}

	public class TextAsset : Object {
		public string text { get; private set; }

		internal TextAsset(string _text) {
			text = _text;
		}
	}

	public class Texture : Object {
	}

	/// <summary> Keeps the image bytes it was made from; nothing is decoded, as no renderer is here. </summary>
	public class Texture2D : Texture {
		private readonly byte[] bytes;

		internal Texture2D(byte[] _bytes) {
			bytes = _bytes;
		}

		public byte[] EncodeToPNG() {
			return bytes;
		}
	}

	/// <summary> Loads an http(s) or file:// URL at once; error is set when the request fails. </summary>
	public class WWW {
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		private readonly string url;
		private readonly byte[] bytes;

		public string error { get; private set; }

		public WWW(string _url) {
			url = _url;
			try {
				if (_url.StartsWith("file://")) {
					bytes = File.ReadAllBytes(_url.Substring("file://".Length));
				} else {
					using (HttpResponseMessage response = client.GetAsync(_url).Result) {
						if (!response.IsSuccessStatusCode) {
							error = (int)response.StatusCode + " " + response.ReasonPhrase;
						} else {
							bytes = response.Content.ReadAsByteArrayAsync().Result;
						}
					}
				}
			} catch (Exception e) {
				error = (e.InnerException ?? e).Message;
			}
		}

		public string text { get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { return new Texture2D(bytes) { name = Path.GetFileName(url) }; } }
	}

	/// <summary> Persists to playerprefs.txt in Application.persistentDataPath, a "key\tvalue" line each. </summary>
	public static class PlayerPrefs {
		private static Dictionary<string, string> prefs;
		private static string file;

		private static Dictionary<string, string> Prefs {
			get {
				string path = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
				if (file != path) {
					file = path;
					prefs = new Dictionary<string, string>();
					if (File.Exists(path)) {
						foreach (string line in File.ReadAllLines(path)) {
							int tab = line.IndexOf('\t');
							if (tab > 0) {
								prefs[line.Substring(0, tab)] = line.Substring(tab + 1);
							}
						}
					}
				}
				return prefs;
			}
		}

		public static bool HasKey(string _key) {
			return Prefs.ContainsKey(_key);
		}

		public static string GetString(string _key) {
			string value;
			return Prefs.TryGetValue(_key, out value) ? value : string.Empty;
		}

		public static void SetString(string _key, string _value) {
			Prefs[_key] = _value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in prefs) {
				lines.Add(pair.Key + "\t" + pair.Value);
			}
			File.WriteAllLines(file, lines);
		}
	}

	public class HideInInspector : Attribute {
	}

	public class TextAreaAttribute : Attribute {
		public TextAreaAttribute(int _minLines, int _maxLines) {
		}
	}

	public class Font : Object {
	}

	public class Sprite : Object {
	}

	public class Animator : Behaviour {
	}

	/// <summary> Placeholder sound: it has only its name. </summary>
	public class AudioClip : Object {
	}

	/// <summary> Plays nothing aloud: logs the clip it is asked to play. </summary>
	public class AudioSource : Behaviour {
		public void PlayOneShot(AudioClip _clip) {
			Debug.Log("AudioSource: play " + _clip.name);
		}
	}
}
