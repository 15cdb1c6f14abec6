/*
 * Holds the data shared by the news code: where a banner image comes from, the store mode and the
 * news screen state. It also declares the callback types a game can hand in, and the entry, banner
 * and texture records that link an entry to its image.
 */
using UnityEngine;

namespace News {
public enum BannerSource {
	resource = 0,
	saved,
	server
}

public enum Mode {
	ios = 0,
	amazon,
	google,
	samsung
}

/// <summary>
/// off is the default value, and NewsGUI draws nothing while in it.
/// </summary>
public enum GuiState {
	off = 0,
	start,
	news,
	parental
}

public delegate void RequestFocus();
public delegate void LockFocus(bool _lock);
public delegate void OnButtonClick(NewsGUI.ButtonName _buttonName);

public class NewsEntry {
	public string langid;
	public string appid;
	public string link;
	public int priority;
	/// <summary>
	/// An entry starts not new, since the constructor leaves isNew false.
	/// </summary>
	public bool isNew;
	public bool used;
	public BannerInfo banner;
	
	public NewsEntry(string _langid, string _appid, string _link, int _priority) {
		langid = _langid;
		appid = _appid;
		link = _link;
		priority = _priority;
	}
	
	public bool IsNew() {
		return isNew;
	}
	
	public void SetOld() {
		isNew = false;
	}
	
	public void UpdateEntry(string _langid, string _link, int _priority) {
		langid = _langid;
		link = _link;
		priority = _priority;
	}
	
	// highest priority first
	public static int Compare(NewsEntry _a, NewsEntry _b) {
		// For priorities 1 and 5, 5.CompareTo(1) is positive, so the priority-5 entry sorts first.
		return _b.priority.CompareTo(_a.priority);
	}
}

public class BannerInfo {
	public string langid;
	public string appid;
	public int date;
	public string picName;
	public int position;
	public BannerSource source;
	public BannerTexture texture;
	
	public BannerInfo(string _langid, string _appid, int _date, string _picName, int _position, BannerSource _source) {
		langid = _langid;
		appid = _appid;
		// The constructor reuses Update, so both paths set the same four fields.
		Update(_date, _picName, _position, _source);
	}
	
	public void Update(int _date, string _picName, int _position, BannerSource _source) {
		date = _date;
		picName = _picName;
		position = _position;
		source = _source;
	}
}

public class BannerTexture {
	public int date;
	public string picName;
	public BannerSource source;
	public Texture2D texture;
	public bool used;
	
	public BannerTexture(int _date, string _picName, BannerSource _source) {
		date = _date;
		picName = _picName;
		source = _source;
		// a texture is made for a banner in use
		used = true;
	}
}
}
