/*
 * Drives the news feature through a simulated engine: each test builds a fresh scene with
 * TestScene, runs frames until NewsSystem reports ready, then checks the entries, the new-news
 * count, banner textures, the files written to the data folder and what the GUI draws. Lists come
 * from local file URLs, so a list, its banners and the save can be changed or deleted between two
 * starts to test reloads. NewsSystem's static members hold the result of the latest start or
 * refresh.
 */
using System.IO;
using System.Linq;
using System.Text;
using News;
using UnityEngine;
using Xunit;

public class NewsTests {
	/// <summary>
	/// Runs the engine one second in 0.1 s steps, which is enough for a local list and its banners
	/// to load; the assertion stops the test if loading has not finished by then.
	/// </summary>
	private static void Ready() {
		EngineHost.Run(1f, 0.1f);
		Assert.True(NewsSystem.IsReady());
	}

	[Fact]
	public void FirstStartReadsTheListForPlatformAndLocaleAndSavesBanners() {
		// A fresh folder keeps banners and news.sv from earlier tests out of this start.
		string data = TestScene.NewFolder();
		// Adds apps at priorities 4, 5 and 6 next to the default racer (2), farm (1) and this game
		// (3); the de-DE locale picks the German racer link.
		TestScene.Build(_newsUrl: TestScene.NewsServer(_moreLinks: "en|com.example.iosonly|https://play.example.com/iosonly|4\n" +
			"en|com.example.chess|https://play.example.com/chess|5\nen|com.example.golf|https://play.example.com/golf|6\n",
			_moreBanners: "20261201|en|com.example.iosonly|banner_a.png|2|1|0|0|0\n20261201|en|com.example.chess|banner_b.png|3\n" +
			"20261201|en|com.example.golf|banner_b.png|4|1|1\n"), _dataPath: data, _locale: "de-DE");
		Ready();
		// own app and the banners not for google (flag 0 or none) left out, the German link taken, sorted by priority
		Assert.Equal(new[] { "com.example.chess", "com.example.racer", "com.example.farm" }, NewsSystem.entries.Select(e => e.appid));
		Assert.Equal("https://play.example.com/racer?hl=de", NewsSystem.entries[1].link);
		// All three entries count as new because nothing was saved before this start.
		Assert.Equal(3, NewsSystem.numNewNews);
		Assert.Equal(BannerSource.saved, NewsSystem.entries[1].banner.texture.source);
		Assert.NotNull(NewsSystem.entries[0].banner.texture.texture);
		// The chess entry uses banner_b.png, so the copy in the data folder must hold exactly the
		// bytes the test server wrote for it.
		Assert.Equal(new byte[] { 137, 80, 78, 71, 2 }, File.ReadAllBytes(Path.Combine(data, "banner_b.png")));
		// news.sv is written as UTF-16; a saved line ends with the link, its priority and 0, which
		// becomes 1 once the news have been shown.
		Assert.Contains("racer?hl=de|2|0", File.ReadAllText(Path.Combine(data, "news.sv"), Encoding.Unicode));
	}

	[Fact]
	public void FirstStartOfflineShowsTheShippedNews() {
		// Offline, only the entry shipped with the game appears, and its banner is loaded from
		// resources.
		TestScene.Build(_online: false);
		Ready();
		NewsEntry entry = Assert.Single(NewsSystem.entries);
		Assert.Equal("com.example.puzzle", entry.appid);
		Assert.Equal(1, NewsSystem.numNewNews);
		Assert.Equal(BannerSource.resource, entry.banner.texture.source);
		Assert.Equal("news_cache/banner_puzzle", entry.banner.texture.texture.name);
	}

	[Fact]
	public void ListsWithWrongVersionDateLocaleOrPlatformKeepTheShippedNews() {
		// Each list breaks one requirement: version 020000, an extra field on the date line, date
		// 1 while the banner is dated 5, links only under [ios], or no banner section; any one of
		// them leaves the shipped entry in place.
		string banner = "*banner\n5|en|com.example.racer|banner_a.png|0|1|1|1|1\n";
		foreach (string list in new[] {
			"*version\n020000\n*date\n5\n*links\n[google]\nen|com.example.racer|l|1\n" + banner,
			"*version\n010000\n*date\n5|fr\n*links\n[google]\nen|com.example.racer|l|1\n" + banner,
			"*version\n010000\n*date\n1\n*links\n[google]\nen|com.example.racer|l|1\n" + banner,
			"*version\n010000\n*date\n5\n*links\n[ios]\nen|com.example.racer|l|1\n" + banner,
			"*version\n010000\n*date\n5\n*links\n[google]\nen|com.example.racer|l|1\n" }) {
			// Each Build gets a new data folder, so no earlier list is read from disk.
			TestScene.Build(_newsUrl: TestScene.RawServer(list));
			Ready();
			Assert.Equal("com.example.puzzle", Assert.Single(NewsSystem.entries).appid);
		}
	}

	[Fact]
	public void NextStartReadsTheSavedNewsAndOnlyANewerListChangesThem() {
		string data = TestScene.NewFolder(), server = TestScene.NewsServer();
		TestScene.Build(_newsUrl: server, _dataPath: data, _locale: "de-DE");
		Ready();
		// Marks the news as shown, so the next start must find none new.
		NewsSystem.OnNewsShown();
		// Deleting the server copy of banner_a.png means the racer banner on the next start can
		// only come from the saved file.
		File.Delete(server.Substring("file://".Length).Replace("news.txt", "banner_a.png"));

		TestScene.Build(_newsUrl: server, _dataPath: data, _locale: "de-DE");
		Ready();
		// The list has the same date as the save, so the saved state is used: nothing is new, the
		// German link is kept and the racer banner loads even though the server file is gone.
		Assert.Equal(0, NewsSystem.numNewNews);
		Assert.Equal("https://play.example.com/racer?hl=de", NewsSystem.entries[0].link);
		Assert.NotNull(NewsSystem.entries[0].banner.texture.texture);

		// A list dated one day later, with chess at priority 5, replaces the saved news; only
		// chess is new, while racer and farm keep their shown state.
		NewsSystem.instance.newsUrl = TestScene.NewsServer(20261202, "en|com.example.chess|https://play.example.com/chess|5\n",
			"20261202|en|com.example.chess|banner_a.png|2|1|1|1|1\n");
		NewsSystem.Refresh();
		Ready();
		Assert.Equal(1, NewsSystem.numNewNews);
		Assert.Equal(new[] { true, false, false }, NewsSystem.entries.Select(e => e.IsNew()));
	}

	[Fact]
	public void ButtonOpensTheNewsWhoseBannersOpenTheirLinks() {
		string data = TestScene.NewFolder();
		TestScene.Build(_newsUrl: TestScene.NewsServer(), _dataPath: data);
		Ready();
		// The button's badge reads 2, for the racer and farm entries of the default list.
		Assert.NotNull(TestScene.Drawn("2"));
		TestScene.Tap(TestScene.Drawn("News"));
		Assert.Contains("AudioSource: play button_click", EngineHost.logs);
		Assert.NotNull(TestScene.Drawn("More games"));
		Assert.True(FocusManager.locked);
		Assert.Equal(0, NewsSystem.numNewNews);
		// Opening the news clears the count and rewrites news.sv with the shown flag set to 1.
		Assert.Contains("/racer|2|1", File.ReadAllText(Path.Combine(data, "news.sv"), Encoding.Unicode));

		// banner_b.png is the farm's banner, so tapping it opens the farm link.
		TestScene.Tap(TestScene.Drawn("[banner_b.png]"));
		Assert.Contains("Application.OpenURL: https://play.example.com/farm", EngineHost.logs);
		TestScene.Tap(TestScene.Drawn("X"));
		Assert.Null(TestScene.Drawn("2"));
		Assert.NotNull(TestScene.Drawn("News"));
		Assert.False(FocusManager.locked);

		// Hiding the wrapper removes every drawn control after one frame and releases all banner
		// textures.
		NewsWrapper.Hide();
		EngineHost.Frame(0.1f);
		Assert.Empty(EngineHost.drawn);
		Assert.All(NewsSystem.bannerTextures, t => Assert.Null(t.texture));
	}

	[Fact]
	public void ParentalGateOpensTheNewsAfterHoldingOkAboutFiveSeconds() {
		TestScene.Build(_newsUrl: TestScene.NewsServer());
		Ready();
		NewsGUI.SetState(GuiState.parental);
		EngineHost.Run(1f, 0.1f);
		Assert.True(FocusManager.locked);
		GUIRecord ok = TestScene.Drawn("Hold");
		// Only an unbroken hold counts: 3 s, a release, then 3 s more still leave the gate shown,
		// and the state switches to news only 5.5 s into the second hold.
		EngineHost.TouchDown(ok.rect.x + 10, ok.rect.y + 10);
		EngineHost.Run(3f, 0.1f);
		EngineHost.TouchUp();
		EngineHost.Run(0.5f, 0.1f);
		EngineHost.TouchDown(ok.rect.x + 10, ok.rect.y + 10);
		EngineHost.Run(3f, 0.1f);
		Assert.Equal(GuiState.parental, NewsGUI.state);
		EngineHost.Run(2.5f, 0.1f);
		Assert.Equal(GuiState.news, NewsGUI.state);
		EngineHost.TouchUp();
		EngineHost.Run(1f, 0.1f);

		TestScene.Tap(TestScene.Drawn("X"));
		NewsGUI.SetState(GuiState.parental);
		EngineHost.Run(1f, 0.1f);
		// The button with empty text closes the gate; it returns to the start state and logs
		// CloseParentalPopup.
		TestScene.Tap(EngineHost.drawn.Find(r => r.kind == "button" && r.text == string.Empty));
		Assert.Equal(GuiState.start, NewsGUI.state);
		Assert.Contains("CloseParentalPopup", FlurryHandler.events);
		Assert.NotNull(TestScene.Drawn("News"));
		Assert.Null(TestScene.Drawn("Hold"));
	}

	[Fact]
	public void RefreshReloadsAndASingleBannerLoadsAfterRelease() {
		// Adds a chess banner without a chess link, so the banners are indexed racer 0, farm 1 and
		// chess 2.
		TestScene.Build(_newsUrl: TestScene.NewsServer(_moreBanners: "20261201|en|com.example.chess|banner_a.png|2|1|1|1|1\n"));
		Ready();
		// Refresh drops readiness until the list has been read again.
		NewsSystem.Refresh();
		Assert.False(NewsSystem.IsReady());
		Ready();
		NewsSystem.ReleaseImages();
		Assert.All(NewsSystem.bannerTextures, t => Assert.Null(t.texture));
		// a banner without a link: its index is past the entries
		NewsSystem.LoadSingleBanner(2);
		Assert.Null(NewsSystem.GetSingleBanner());
		// Only the farm banner loads; the racer entry's texture stays empty.
		NewsSystem.LoadSingleBanner(1);
		EngineHost.Frame(0.1f);
		NewsEntry single = NewsSystem.GetSingleBanner();
		Assert.Equal("com.example.farm", single.appid);
		Assert.NotNull(single.banner.texture.texture);
		Assert.Null(NewsSystem.entries[0].banner.texture.texture);
	}
}
