/*
 * Keeps a list of news entries, each tied to a banner image, for the current platform and locale,
 * loaded first from a save file or bundled resource and then from the server. Awake and Start set
 * up the singleton, pick the locale and call CreateNews, after which Update drives a small state
 * machine: once the server list is in, FinishUpdate links entries to banner textures and saves,
 * then LoadImages fetches the textures. UpdateData parses the star-separated text shared by
 * server, resource and save file into static lists read by the GUI. The static Start installs GUI
 * callbacks and either refreshes or reloads images.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace News {
public class NewsSystem : MonoBehaviour {
	
	[HideInInspector]
	public static NewsSystem instance;
	
	public Mode editorMode;
	public string newsUrl = "http://brinoza.example/dev/mydog/";
	public string appid;
	public string[] supportedLocales = new string[] { "en", "de", "fr", "it", "es", "cn", "ja", "ru", "pt", "pl"};
	public string standardLocale = "en";
	/// <summary>
	/// Static Start refreshes when updateCounter exceeds this; with the default -1 the counter,
	/// reset to 0 after a load, always exceeds it, so every call refreshes, while with 0 it never
	/// does again after the first load.
	/// </summary>
	public float refreshInterval = -1;		// in seconds
	public string saveFileName = "news.sv";
	/// <summary>
	/// Must equal the first non-comment line of a list's version section or UpdateData rejects the
	/// list; SaveNews writes it back so saved lists pass the same check.
	/// </summary>
	public string version = "010000";
	
	/// <summary>
	/// Seconds counted since the last completed load; Update only advances it while upToDate and
	/// refreshInterval is positive.
	/// </summary>
	static float updateCounter;
	static string systemLangid;
	
	/// <summary>
	/// Date of the accepted list; UpdateData rejects any list whose date is not greater than this.
	/// </summary>
	static int dateNews;	
	/// <summary>
	/// When true, entries seen for the first time are flagged new whatever their source; it is true
	/// while CreateNews finds no save file and again after OnNewsShown.
	/// </summary>
	static bool allNewsAreNew;
	
	static public int numNewNews { get; protected set; }
	static public List<BannerInfo> banners { get; protected set; }
	static public List<BannerTexture> bannerTextures { get; protected set; }
	static public List<NewsEntry> entries { get; protected set; }
	
	/// <summary>
	/// Load order is init, loadServerList while the request runs, serverListLoaded, loadBanner
	/// while images load, bannerLoaded, then upToDate; coroutines set the middle states and Update
	/// handles the rest.
	/// </summary>
	enum State {
		init = 0,
		loadServerList,
		serverListLoaded,
		loadBanner,
		bannerLoaded,
		upToDate
	}
	static State state;
	
	static public bool parentalMode { get; protected set; }
	static public Mode mode { get; protected set; }
	
	static public RequestFocus callbackRequest { get; protected set; }
	static public LockFocus callbackLock { get; protected set; }
	static public OnButtonClick callbackClick { get; protected set; }
	
	/// <summary>
	/// The lists are created here so the static accessors are non-null before Start runs;
	/// DontDestroyOnLoad keeps the object across scene loads.
	/// </summary>
	void Awake() {
		NewsSystem.instance = this;
		entries = new List<NewsEntry>();
		banners = new List<BannerInfo>();
		bannerTextures = new List<BannerTexture>();
		DontDestroyOnLoad(this);
	}
	
	void Start() {
		// Starting above refreshInterval makes the first static Start call Refresh, which only
		// acts once state has reached upToDate.
		updateCounter = instance.refreshInterval+1;
		if(string.IsNullOrEmpty(appid)) {
			Debug.LogError("NewsSystem: missing app id!");
		}
		systemLangid = SystemLocaleWrapper.GetPreferredLocale();
		// Maps locales into supportedLocales spellings: anything containing "zh" becomes "cn" and
		// exact "jp" becomes "ja"; an unsupported one such as "sv" falls back to standardLocale.
		if(systemLangid.Contains("zh")) {
			systemLangid = "cn"; 
		} else if(systemLangid.CompareTo("jp") == 0) {
			systemLangid = "ja";
		}
		bool localeSupported = false;
		foreach(string s in supportedLocales) {
			if(s.CompareTo(systemLangid) == 0) {
				localeSupported = true;
				break;
			}
		}
		if(!localeSupported) {
			systemLangid = standardLocale;
		}
		
		// The parser and SaveNews both use this mode to pick the platform block of the links
		// section.
		mode = Mode.google;
		
		Debug.Log("NewsSystem mode: " + mode);
		parentalMode = false;

		CreateNews();
	}
	
	void Update() {
		switch(state) {
		case State.serverListLoaded:
			state = State.loadBanner;
			// FinishUpdate has to run first because it builds the bannerTextures list that
			// LoadImages walks.
			FinishUpdate();
			StartCoroutine(LoadImages());
			break;
		case State.bannerLoaded:
			// The refresh timer restarts only after every image has been loaded.
			updateCounter = 0;
			state = State.upToDate;
			break;
		case State.upToDate:
			if(instance.refreshInterval > 0) {
				updateCounter += Time.deltaTime;
			}
			break;
		}		
	}
	
	/// <summary>
	/// Loads the saved list, falls back to the bundled resource when it is missing or rejected,
	/// then starts the server request or, when offline, goes straight to serverListLoaded so Update
	/// finishes with cached data.
	/// </summary>
	void CreateNews() {
		state = State.init;
		dateNews = 0;
		entries = new List<NewsEntry>();
		numNewNews = 0;

		bool loaded = false;
		if(File.Exists(GetPath(saveFileName))) {
			StreamReader reader = new StreamReader(GetPath(saveFileName), Encoding.Unicode);
			string txt = reader.ReadToEnd(); 
			reader.Close();
			// With a save file, entries keep their stored new flags; without one, allNewsAreNew
			// makes every resource entry new on first launch.
			allNewsAreNew = false;	
			loaded = UpdateData(txt, BannerSource.saved);
		} else {
			allNewsAreNew = true;
		}
		if(!loaded) {
			// UpdateData may already have changed dateNews and entries before failing partway, so
			// both are reset before the resource is parsed.
			dateNews = 0;
			entries = new List<NewsEntry>();
			TextAsset asset = Resources.Load("news_cache/news") as TextAsset;
			UpdateData(asset.text, BannerSource.resource);
		}

		if(Application.internetReachability == NetworkReachability.NotReachable) {
			state = State.serverListLoaded;
		} else {
			state = State.loadServerList;
			StartCoroutine(GetNewsFromServer());
		}
		// Cleared so later loads flag only server entries as new, until OnNewsShown sets it again.
		allNewsAreNew = false;	
	}
	
	/// <summary>
	/// Writes the same section format UpdateData reads, so the file reloads as BannerSource.saved;
	/// with no entries no file is left and the next CreateNews uses the resource.
	/// </summary>
	static void SaveNews() {
		string filename = GetPath(instance.saveFileName);
		FileInfo fileinfo = new FileInfo(filename);
		if(fileinfo.Exists) {
			fileinfo.Delete();
		}
		if(entries == null || entries.Count <= 0) {
			return;
		}		
		StreamWriter writer = new StreamWriter(filename, false, Encoding.Unicode);
		writer.Write("*version\n");
		writer.Write(instance.version + "\n");
		writer.Write("*date\n");
		// The locale is stored with the date, so a save made under a different locale fails the
		// date check and is not loaded.
		writer.Write(dateNews.ToString() + "|" + systemLangid + "\n");
		string section = "*links\n";
		writer.Write(section);
		switch(mode) {
		case Mode.amazon: 	writer.Write("[amazon]\n"); break;
		case Mode.google: 	writer.Write("[google]\n"); break;
		case Mode.samsung: 	writer.Write("[samsung]\n"); break;
		default:			writer.Write("[ios]\n"); break;
		}

		foreach(NewsEntry entry in entries) {
			// The new flag is written as "0" for new and "1" for seen, matching how UpdateData
			// reads field five of saved links.
			writer.Write(entry.langid + "|" + entry.appid + "|" + entry.link + "|" + entry.priority + "|" + (entry.IsNew() ? "0" : "1") + "\n");
		}
		section = "*banner\n";
		writer.Write(section);
		foreach(BannerInfo entry in banners) {
			writer.Write(entry.texture.date.ToString() + "|" + entry.langid + "|" + entry.appid + "|" + entry.picName + "|" + entry.position.ToString() + "|");
			switch(entry.texture.source) {
			case BannerSource.resource: writer.Write("0\n"); break;
			case BannerSource.saved:
			case BannerSource.server:	writer.Write("1\n"); break;
			}
		}
		writer.Close();
	}
	
	/// <summary>
	/// Only acts when something is new: clears all new flags, saves them, and sets allNewsAreNew so
	/// entries appearing in later loads count as new.
	/// </summary>
	public static void OnNewsShown() {
		if(numNewNews > 0) {
			numNewNews = 0;
			foreach(NewsEntry entry in entries) {
				entry.SetOld();
			}
			SaveNews();	
			allNewsAreNew = true;
		}
	}
	
	static IEnumerator GetNewsFromServer() {
		Debug.Log("NewsSystem.GetNewsFromServer");
		WWW www = new WWW(instance.newsUrl);
		yield return www;
		if(!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("NewsSystem WWW error: " + www.error);
		} else {
			UpdateData(www.text, BannerSource.server);
		}
		// Set even after an error so Update still finishes the cycle with the data already held.
		state = State.serverListLoaded;
	}
	
	static IEnumerator LoadImages() {
		Debug.Log("NewsSystem: LoadImages()");
		for(int i=0;i<bannerTextures.Count;++i) {
			BannerTexture entry = bannerTextures[i];
			// Waits for each image in turn, so bannerLoaded is set only after all have finished.
			yield return instance.StartCoroutine(LoadImage(entry));
		}
		state = State.bannerLoaded;
	}
	
	/// <summary>
	/// Skips textures already loaded, otherwise falls through sources: saved moves to server when
	/// the file is missing or unreadable, server moves to resource on a download error, and
	/// resource always ends the loop.
	/// </summary>
	static public IEnumerator LoadImage(BannerTexture entry) {
		Debug.Log("NewsSystem.LoadImage: " + entry.picName);
		if (entry.texture != null)
			yield break;

		// A stale file of this name is removed before reloading from another source;
		// IsInSaveFolder keeps names that resolve outside the save folder from being touched.
		if(entry.source != BannerSource.saved && IsInSaveFolder(entry.picName)) {
			FileInfo fileinfo = new FileInfo(GetPath(entry.picName));
			if (fileinfo.Exists)
				fileinfo.Delete();
		}

		while(true) {
			switch(entry.source) {
			case BannerSource.resource: 
				// Resources.Load takes paths without an extension, so ".png" and ".jpg" are
				// stripped.
				string picName = entry.picName.Replace(".png", string.Empty);
				picName = picName.Replace(".jpg", string.Empty);
				entry.texture = Resources.Load("news_cache/" + picName) as Texture2D;
				yield break;
			case BannerSource.saved: 
				if(!IsInSaveFolder(entry.picName.Replace(".jpg", ".png"))) {
					entry.source = BannerSource.server;
					continue;
				}
				string path = "file://" + GetPath(entry.picName.Replace(".jpg", ".png"));
				WWW www = new WWW(path);
				yield return www;
				if(string.IsNullOrEmpty(www.error)) {
					entry.texture = www.texture;
				} else {
					entry.source = BannerSource.server;
					continue;
				}
				yield break;
			case BannerSource.server:
				WWW wwwnews = new WWW(instance.newsUrl.Replace("news.txt", entry.picName));
				yield return wwwnews;
				if(!string.IsNullOrEmpty(wwwnews.error)) {
					Debug.LogError(wwwnews.error);
					entry.source = BannerSource.resource;
					continue;
				} else {
					// Downloads are stored as PNG under a ".png" name because EncodeToPNG is used,
					// which is why saved lookups also swap ".jpg" for ".png".
					string picFilename = GetPath(entry.picName.Replace(".jpg", ".png"));
					entry.texture = wwwnews.texture;
					if(IsInSaveFolder(entry.picName.Replace(".jpg", ".png"))) {
						byte[] bytes = entry.texture.EncodeToPNG();
						System.IO.File.WriteAllBytes(picFilename, bytes);
						entry.source = BannerSource.saved;
					}
				}
				yield break;
			default:
				yield break;
			}
		}
	}

	/// <summary>
	/// Dropping the references lets UnloadUnusedAssets free texture memory; resetting the index
	/// makes GetSingleBanner return null until a banner is loaded again.
	/// </summary>
	public static void ReleaseImages() {
		foreach(BannerTexture entry in bannerTextures) {
			entry.texture = null;
		}
		singleBannerIndex = -1;
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Sections are split on '*': piece 0 is ignored, then version, date, links and banner; lines
	/// starting with '/' are comments. dateNews and entries are updated before the banner section
	/// is checked.
	/// </summary>
	static bool UpdateData(string _data, BannerSource _source) {
		if(string.IsNullOrEmpty(_data) || _data.Length < 5) {
			Debug.LogError("NewsSystem: empty data");
			return false;
		}
		string s = _data.Replace("\r", string.Empty);
		string[] sections = s.Split(new char[]{'*'});
		// A list "*version...*date...*links...*banner..." splits into five pieces; fewer means a
		// section is absent.
		if(sections.Length < 5) {
			Debug.LogError("NewsSystem: missing sections in list from " + _source.ToString());
			return false;
		}
		// check version
		string[] lines = sections[1].Split(new char[]{'\n'}); // version
		if(lines[0].CompareTo("version") != 0) {
			Debug.LogError("NewsSystem: section \"version\" error!");
			return false;
		}
		for(int i=1; i<lines.Length; ++i) {
			if(string.IsNullOrEmpty(lines[i]) || lines[i][0] == '/') {
				continue;
			}
			if(lines[i].CompareTo(instance.version) != 0) {
				Debug.LogError("NewsSystem: wrong version!");
				return false;
			}
			break;
		}
		// check date
		lines = sections[2].Split(new char[]{'\n'}); // date
		if(lines[0].CompareTo("date") != 0) {
			Debug.LogError("NewsSystem: section \"date\" error!");
			return false;
		}
		int date = 0;
		for(int i=1; i<lines.Length; ++i) {
			if(string.IsNullOrEmpty(lines[i]) || lines[i][0] == '/') {
				continue;
			}
			string[] splitted = lines[i].Split(new char[]{'|'});
			if(splitted.Length > 1) {
				// A "date|locale" line must match the current locale; a bare number is accepted
				// for any locale.
				if(string.IsNullOrEmpty(splitted[0]) || systemLangid.CompareTo(splitted[1]) != 0) {
					return false;
				}
				date = Convert.ToInt32(splitted[0]);
			} else {
				date = Convert.ToInt32(lines[i]);
			}
			// An unchanged server list, with the same date as the saved one, returns false here
			// and leaves current entries and banners as they are.
			if(date <= dateNews) {
				return false;
			}
			break;
		}
		dateNews = date;
		// get links for the platform
		string[] platform = sections[3].Split(new char[]{'['}); // links
		string[] li = null;
		foreach(string s2 in platform) {
			li = s2.Split(new char[]{']'});
			if(li.Length < 2) {
				continue;
			}
			if(mode == Mode.ios && li[0].CompareTo("ios") == 0) {
				break;
			}
			if(mode == Mode.amazon && li[0].CompareTo("amazon") == 0) {
				break;
			}
			if(mode == Mode.google && li[0].CompareTo("google") == 0) {
				break;
			}
			if(mode == Mode.samsung && li[0].CompareTo("samsung") == 0) {
				break;
			}
			li = null;
		}
		if(li == null || li.Length < 2) {
			Debug.LogError("NewsSystem: platform not in news list");
			return false;
		}
		lines = li[1].Split(new char[]{'\n'}); // links
		List<NewsEntry> entriesNew = new List<NewsEntry>();
		// read the links: first add links in the standard locale
		foreach(string line in lines) {
			if(string.IsNullOrEmpty(line) || line[0] == '/') {
				continue;
			}
			string[] splitted = line.Split(new char[]{'|'});
			if(splitted.Length < 4) {
				continue;
			}
			// Lines for this app's own id are skipped, so it never lists itself.
			if(splitted[1].CompareTo(instance.appid) == 0) {
				continue;
			}
			int p = Convert.ToInt32(splitted[3]);
			// Link lines are lang|appid|link|priority, plus a new flag in saved data; a priority
			// of zero or less drops the entry.
			if(splitted[0].CompareTo("en") == 0 && p > 0) {
				NewsEntry e = new NewsEntry("en", splitted[1], splitted[2], p);
				if(_source == BannerSource.saved) {
					e.isNew = splitted[4][0] == '0';
				}
				entriesNew.Add(e);
			}
		}
		// overwrite them, if links in the users locale exist
		if(systemLangid.CompareTo("en") != 0) {
			foreach(string line in lines) {
				string[] splitted = line.Split(new char[]{'|'});
				if(splitted.Length < 4) {
					continue;
				}
				if(splitted[1].CompareTo(instance.appid) == 0) {
					continue;
				}
				if(splitted[0].CompareTo(systemLangid) == 0) {
					foreach(NewsEntry e in entriesNew) {
						if(splitted[1].CompareTo(e.appid) == 0){
							entriesNew.Remove(e);
							break;
						}
					}
					int p = Convert.ToInt32(splitted[3]);
					if(p > 0) {
						NewsEntry e = new NewsEntry("en", splitted[1], splitted[2], p);
						if(_source == BannerSource.saved) {
							e.isNew = splitted[4][0] == '0';
						}
						entriesNew.Add(e);
					}
				}
			}
		}

		// Existing entries are merged before banners are parsed.
		UpdateEntryList(entriesNew, _source);
		
		lines = sections[4].Split(new char[]{'\n'}); // banner
		if(lines[0].CompareTo("banner") != 0) {
			Debug.LogError("NewsSystem: section \"banner\" error!");
			return false;
		}
		// The header line "banner" has fewer than five fields and so is skipped by the length
		// check.
		foreach(string line in lines) {
			if(string.IsNullOrEmpty(line) || line[0] == '/') {
				continue;
			}
			string[] splitted = line.Split(new char[]{'|'});
			if(splitted.Length < 5) {
				continue;
			}
			if(splitted[2].CompareTo(instance.appid) == 0) {
				continue;
			}
			// Only banners in the user's locale or English are kept; AddBanner decides between
			// them.
			if(splitted[1].CompareTo(systemLangid) != 0 && splitted[1].CompareTo("en") != 0) {
				continue;
			}
			BannerSource source = _source;
			// With more than six fields, fields 5 to 8 are per-platform flags for ios, amazon,
			// samsung and google, and a banner is dropped unless its platform's flag starts with
			// '1'. With exactly six, field 5 is the source flag SaveNews writes, so
			// "5|en|app|pic.jpg|2|1" loads as saved.
			if(splitted.Length > 6) {
				if(mode == Mode.ios && splitted[5][0] != '1') {
					continue;
				} else if(mode == Mode.amazon && splitted[6][0] != '1') {
					continue;
				} else if(mode == Mode.samsung && (splitted.Length < 8 || splitted[7][0] != '1')) {
					continue;
				} else if(mode == Mode.google && (splitted.Length < 9 || splitted[8][0] != '1')) {
					continue;
				}
			} else if(splitted.Length > 5) {
				if(splitted[5][0] == '0') {
					source = BannerSource.resource;
				} else if(splitted[5][0] == '1') {
					source = BannerSource.saved;
				} else if(splitted[5][0] == '2') {
					source = BannerSource.server;
				}
			}
			AddBanner(splitted[1], splitted[2], Convert.ToInt32(splitted[0]), splitted[3], Convert.ToInt32(splitted[4]), source);
		}
		return true;
	}
	
	/// <summary>
	/// Matches by appid: existing entries found in the new list are kept and updated when language
	/// or link differ, new ones are appended, and the rest are removed. Existing A,B with new B,C
	/// gives B kept, C added, A removed.
	/// </summary>
	static void UpdateEntryList(List<NewsEntry> _entriesNew, BannerSource _source) {
		foreach(NewsEntry en in entries) {
			en.used = false;
		}
		foreach(NewsEntry en in _entriesNew) {
			bool found = false;
			foreach(NewsEntry en2 in entries) {
				if(en.appid.CompareTo(en2.appid) == 0) {
					found = true;
					en2.used = true;
					if(en.langid.CompareTo(en2.langid) != 0 || en.link.CompareTo(en2.link) != 0) {
						en2.UpdateEntry(en.langid, en.link, en.priority);
						break;
					}
				}
			}
			if(!found) {
				if(!en.isNew) {
					// A saved flag that is already true is kept; otherwise the entry is new only
					// if it came from the server or allNewsAreNew is set.
					en.isNew = (_source == BannerSource.server || allNewsAreNew);
				}
				en.used = true;
				entries.Add(en);
			}
		}
		for(int i=entries.Count-1; i>=0; i--) {
			if(!entries[i].used) {
				entries.RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// Reuses a BannerTexture with the same date and picture name so textures already loaded
	/// survive a refresh, drops unused textures, removes entries that have no banner for their
	/// appid, recounts new entries and saves.
	/// </summary>
	static void FinishUpdate() {
		foreach(BannerTexture bt in bannerTextures) {
			bt.used = false;
		}
		// update entries or create new ones
		foreach(BannerInfo bannerInfo in banners) {
			bannerInfo.texture = null;
			foreach(BannerTexture btex in bannerTextures) {
				if(bannerInfo.date == btex.date && bannerInfo.picName.CompareTo(btex.picName) == 0) {
					btex.used = true;
					bannerInfo.texture = btex;
					break;
				}
			}
			if(bannerInfo.texture == null) {
				bannerInfo.texture = new BannerTexture(bannerInfo.date, bannerInfo.picName, bannerInfo.source);
				bannerTextures.Add(bannerInfo.texture);
			}
		}
		// remove entries that are not needed
		for(int i=bannerTextures.Count-1; i>=0; i--) {
			if(!bannerTextures[i].used) {
				bannerTextures.RemoveAt(i);
			}
		}
		// sort new entries and remove entries without banner
		entries.Sort(NewsEntry.Compare);
		for(int i=entries.Count-1; i>=0; i--) {
			entries[i].banner = null;
			foreach(BannerInfo bannerInfo in banners) {
				if(entries[i].appid.CompareTo(bannerInfo.appid) == 0) {
					entries[i].banner = bannerInfo;
					break;
				}
			}
			if(entries[i].banner == null) {
				Debug.LogError("NewsSystem: entry without banner!");
				entries.RemoveAt(i);
			}
		}
		numNewNews = 0;
		foreach(NewsEntry entry in entries)
			if(entry.IsNew())
				numNewNews++;
		
		SaveNews();
	}
	
	static public string GetPath(string fileName) {
		if(Application.isEditor) {
			return Application.dataPath + "/../Savegames/" + fileName;
		} else {
			return Application.persistentDataPath + "/" + fileName;
		}
	}
	
	/// <summary>
	/// Resolves the full path and requires it to start with the save folder plus a separator and be
	/// longer, so "pic.png" passes while "../x.png" or an empty name fails.
	/// </summary>
	static bool IsInSaveFolder(string fileName) {
		string baseDir = Path.GetFullPath(GetPath(string.Empty));
		if(!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseDir.EndsWith(Path.AltDirectorySeparatorChar.ToString())) {
			baseDir += Path.DirectorySeparatorChar;
		}
		string fullPath = Path.GetFullPath(GetPath(fileName));
		return fullPath.StartsWith(baseDir, StringComparison.Ordinal) && fullPath.Length > baseDir.Length;
	}
	
	static public bool IsReady() {
		return state == State.upToDate;
	}
	
	/// <summary>
	/// Ignored when offline or while a load is still running.
	/// </summary>
	static public void Refresh() {
		if(Application.internetReachability != NetworkReachability.NotReachable) {
			if(state == State.upToDate) {
				state = State.loadServerList;
				instance.StartCoroutine(GetNewsFromServer());
			}
		}
	}
	
	/// <summary>
	/// Keeps one banner per appid: a locale banner is never replaced by one in another language, a
	/// same-language banner only by a newer date, and an English banner by a locale one of any
	/// date.
	/// </summary>
	static void AddBanner(string _langid, string _appid, int _date, string _picName, int _position, BannerSource _source) {
		foreach(BannerInfo bi in banners) {
			if(bi.appid.CompareTo(_appid) == 0) {
				if(bi.langid.CompareTo(systemLangid) == 0 && _langid.CompareTo(systemLangid) != 0) {
					return;
				}
				if(bi.date >= _date && bi.langid.CompareTo(_langid) == 0) {
					return;
				}
				bi.Update(_date, _picName, _position, _source);
				return;
			}
		}
		banners.Add(new BannerInfo(_langid, _appid, _date, _picName, _position, _source));
	}
	
	/// <summary>
	/// Stores the GUI callbacks and texts, then refreshes if the timer has passed refreshInterval,
	/// or otherwise reloads images that Deactivate may have released while the GUI is on.
	/// </summary>
	public static void Start(RequestFocus _callbackRequest, LockFocus _callbackLock, OnButtonClick _callbackClick, 
			string _buttonTextStd, string _buttonTextParental, string _parentalPopupText, string _parentalPopupButtonText, string _bannerTitle) {
		callbackRequest = _callbackRequest;
		callbackLock	= _callbackLock;
		callbackClick	= _callbackClick;
		
		NewsGUI.Setup(_buttonTextStd, _buttonTextParental, _parentalPopupText, _parentalPopupButtonText, _bannerTitle);
		NewsGUI.SetState(GuiState.start);
	
		if(updateCounter > instance.refreshInterval) {
			Refresh();
		} else if(NewsGUI.state != GuiState.off) {
			instance.StartCoroutine(LoadImages());
		}
	}
	
	/// <summary>
	/// Hides the GUI, frees textures and clears the callbacks, so Start must be called again before
	/// the GUI is used.
	/// </summary>
	static public void Deactivate() {
		NewsGUI.SetState(GuiState.off);
		ReleaseImages();
		
		callbackRequest = null;
		callbackLock	= null;
		callbackClick	= null;
	}
	
	static public void OnGetFocus() {
		NewsGUI.OnGetFocus();
	}
	
	/// <summary>
	/// -1 means no single banner has been chosen.
	/// </summary>
	static int singleBannerIndex = -1;
	static public void LoadSingleBanner(int _index) {
		if(_index >= entries.Count || entries.Count < 1) {
			return;
		}
		// A negative index picks a random entry; Random.Range with int bounds excludes the
		// maximum, giving 0 to Count-1.
		singleBannerIndex = _index < 0 ? UnityEngine.Random.Range(0,entries.Count) : _index;
		instance.StartCoroutine(LoadImage(entries[singleBannerIndex].banner.texture));
	}
	
	static public NewsEntry GetSingleBanner() {
		if(singleBannerIndex < 0) {
			return null;
		}
		return entries[singleBannerIndex];
	}
}
}
