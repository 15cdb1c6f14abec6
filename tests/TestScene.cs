using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary> Builds the example's scene on a fresh engine, with its own data folder and news list. </summary>
public static class TestScene {
	public const string appid = "com.example.mygame";

	public static string NewFolder() {
		string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	/// <summary> A news list with two apps (and this game's own), a German link, banners as png; its URL. </summary>
	public static string NewsServer(int _date = 20261201, string _moreLinks = "", string _moreBanners = "") {
		string url = RawServer("*version\n010000\n*date\n" + _date + "\n*links\n[ios]\nen|com.example.racer|https://ios.example.com/racer|2\n" +
			"[google]\nen|com.example.racer|https://play.example.com/racer|2\nde|com.example.racer|https://play.example.com/racer?hl=de|2\n" +
			"en|com.example.farm|https://play.example.com/farm|1\nen|" + appid + "|https://play.example.com/mygame|3\n" + _moreLinks +
			"*banner\n" + _date + "|en|com.example.racer|banner_a.png|0|1|1|1|1\n" + _date + "|en|com.example.farm|banner_b.png|1|1|1|1|1\n" + _moreBanners);
		string folder = Path.GetDirectoryName(url.Substring("file://".Length));
		File.WriteAllBytes(Path.Combine(folder, "banner_a.png"), new byte[] { 137, 80, 78, 71, 1 });
		File.WriteAllBytes(Path.Combine(folder, "banner_b.png"), new byte[] { 137, 80, 78, 71, 2 });
		return url;
	}

	public static string RawServer(string _list) {
		string file = Path.Combine(NewFolder(), "news.txt");
		File.WriteAllText(file, _list);
		return "file://" + file;
	}

	/// <summary> Starts the game as a player would: the store's save (when given) is written first. </summary>
	public static GameScene Build(string _storeSave = "0;", string _newsUrl = "file:///nonexistent/news.txt", string _dataPath = null, string _locale = "", bool _online = true, string _saveKey = "ItemStoreNew") {
		EngineHost.Clear();
		CultureInfo.CurrentUICulture = new CultureInfo(_locale);
		_dataPath = _dataPath ?? NewFolder();
		EngineHost.SetDataPath(_dataPath);
		if (_storeSave != null) {
			PlayerPrefs.SetString(_saveKey, _storeSave);
		}
		EngineHost.SetReachability(_online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);
		return GameScene.Build(_newsUrl, _dataPath, appid);
	}

	public static GUIRecord Drawn(string _text) {
		return EngineHost.drawn.Find(r => r.text == _text);
	}

	public static void Tap(GUIRecord _record) {
		EngineHost.Click(_record.rect.x + _record.rect.width / 2, _record.rect.y + _record.rect.height / 2);
		EngineHost.Frame(0.1f);
		EngineHost.Frame(0.1f);
	}
}
