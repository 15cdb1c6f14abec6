using System.Collections.Generic;
using UnityEngine;

// The game's texts, read from Resources/loca.txt ("KEY=text" a line); an unknown key is returned as it is.
public static class LocaManager {
	
	static Dictionary<string, string> texts;
	
	public static string GetString(string _key) {
		if(texts == null) {
			texts = new Dictionary<string, string>();
			TextAsset asset = Resources.Load("loca") as TextAsset;
			foreach(string line in asset.text.Split('\n')) {
				int split = line.IndexOf('=');
				if(split > 0) {
					texts[line.Substring(0, split)] = line.Substring(split+1).Trim();
				}
			}
		}
		string text;
		return texts.TryGetValue(_key, out text) ? text : _key;
	}
}
