// The start: builds the game's scene on the engine stand-in, then does the host's part, one line of standard input
// at a time, until end of input (see README).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
	/// <summary>
	/// Every frame advances a fixed 1/30 s, so "frames 15" asks for 15 * 1/30 = 0.5 s, which Run
	/// turns back into 15 frames.
	/// </summary>
	private const float deltaTime = 1f / 30;

	public static void Main(string[] _args) {
		string newsUrl = Setting(_args, "--news-url", "http://localhost:8000/news.txt");
		string dataPath = Setting(_args, "--data", "save");
		string appid = Setting(_args, "--appid", "com.example.mygame");
		// Resolving a full path once fixes the save folder against the current working directory.
		GameScene scene = GameScene.Build(newsUrl, System.IO.Path.GetFullPath(dataPath), appid);
		string line;
		while ((line = Console.ReadLine()) != null) {
			// Dropping empty entries lets runs of spaces separate words and turns a blank line
			// into zero words, which the check below skips.
			string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length > 0) {
				Command(scene, words);
			}
		}
	}

	private static string Setting(string[] _args, string _name, string _default) {
		// The value is the word after the flag; a missing flag, or a flag given as the last
		// argument, yields the default: for ["--data"] the index is 0, and 1 is not below the
		// length 1.
		int i = Array.IndexOf(_args, _name);
		return i >= 0 && i + 1 < _args.Length ? _args[i + 1] : _default;
	}

	private static float Number(string _word) {
		// The invariant culture reads "0.5" with a decimal point whatever the machine's locale.
		return float.Parse(_word, CultureInfo.InvariantCulture);
	}

	private static void Command(GameScene _scene, string[] _words) {
		switch (_words[0]) {
		case "frames":
			EngineHost.Run(Number(_words[1]) * deltaTime, deltaTime);
			break;
		case "seconds":
			// Run rounds to whole frames, so "seconds 0.1" gives 0.1 / (1/30) = 3 frames.
			EngineHost.Run(Number(_words[1]), deltaTime);
			break;
		case "key":
			// "key Space" presses a key and "key Space up" releases it; the name must be a KeyCode
			// member.
			EngineHost.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), _words[1]), _words.Length < 3 || _words[2] != "up");
			break;
		case "touch":
			// Coordinates are pixels from the top left, and touching again while the finger is
			// down moves it.
			EngineHost.TouchDown(Number(_words[1]), Number(_words[2]));
			break;
		case "lift":
			EngineHost.TouchUp();
			break;
		case "tap":
			EngineHost.Click(Number(_words[1]), Number(_words[2]));
			// The first frame's OnGUI sees the click, and Frame then clears it; the second frame
			// lets the result draw, so a following print shows it.
			EngineHost.Run(2 * deltaTime, deltaTime);
			break;
		case "press":
			Console.WriteLine(EngineHost.Press(_words[1]) ? "pressed " + _words[1] : "no active, interactable button " + _words[1]);
			// One frame runs after the press so that the button's effects are drawn before the
			// next print.
			EngineHost.Frame(deltaTime);
			break;
		case "track":
			// The last argument is true unless a fourth word "0" is given.
			HeadTrackingReceiver.Feed(Number(_words[1]), Number(_words[2]), _words.Length < 4 || _words[3] != "0");
			break;
		case "print":
			Print(_scene);
			break;
		default:
			Console.WriteLine("unknown command: " + string.Join(" ", _words));
			break;
		}
	}

	/// <summary> What the last frame drew, the active uGUI objects, and the camera. </summary>
	private static void Print(GameScene _scene) {
		Console.WriteLine("== screen");
		foreach (GUIRecord record in EngineHost.drawn) {
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "gui {0} \"{1}\" at {2:0},{3:0} size {4:0}x{5:0}", record.kind, record.text, record.rect.x, record.rect.y, record.rect.width, record.rect.height));
		}
		// A button's label is read from the Text on its own object, and a check mark is recognised
		// only by the "Check" name suffix that Entry gives it.
		foreach (GameObject gameObject in EngineHost.sceneObjects.Where(o => o.activeInHierarchy)) {
			Text text = gameObject.GetComponent<Text>();
			Button button = gameObject.GetComponent<Button>();
			if (button != null) {
				Console.WriteLine("button " + gameObject.name + " \"" + text.text + "\"" + (button.interactable ? "" : " (disabled)"));
			} else if (text != null) {
				Console.WriteLine("text " + gameObject.name + ": " + text.text);
			} else if (gameObject.GetComponent<Image>() != null && gameObject.name.EndsWith("Check")) {
				Console.WriteLine("check " + gameObject.name);
			}
		}
		Transform camera = _scene.camera.transform;
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "camera at ({0:0.###}, {1:0.###}, {2:0.###}) angles ({3:0.##}, {4:0.##}, {5:0.##}), lookat at ({6:0.###}, {7:0.###}, {8:0.###})",
			camera.localPosition.x, camera.localPosition.y, camera.localPosition.z, camera.localEulerAngles.x, camera.localEulerAngles.y, camera.localEulerAngles.z,
			_scene.lookat.transform.localPosition.x, _scene.lookat.transform.localPosition.y, _scene.lookat.transform.localPosition.z));
	}
}
