// The scene that the game's scenes and prefabs would hold, built inactive, with the fields a scene holds
// serialized, then activated as a scene load does; then the game's menu shows the news and starts the offer timer.
using News;
using Store;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Build returns this holder, and Program.Print reads camera and lookat from it to report their
/// local positions and angles.
/// </summary>
public class GameScene {
	public GameObject camera, lookat, news;
	public IngameStore store;
	public IngameStoreUI storeUI;

	/// <summary>
	/// The data path is set before any object exists, so every component created below finds
	/// Application.persistentDataPath pointing at the given folder, which SetDataPath also creates.
	/// </summary>
	public static GameScene Build(string _newsUrl, string _dataPath, string _appid) {
		EngineHost.SetDataPath(_dataPath);
		GameScene scene = new GameScene();
		GameObject root = new GameObject("Scene");
		// Components added while the root is inactive do not wake yet, so every field assigned
		// below is in place before their Awake runs.
		root.SetActive(false);

		scene.camera = Child("Camera", root);
		scene.lookat = Child("LookAt", root);
		// The target sits 10 units ahead on the local z axis, while the camera stays at the
		// origin.
		scene.lookat.transform.localPosition = new Vector3(0, 0, 10);
		scene.camera.AddComponent<HeadTracker>().lookat = scene.lookat;

		RenvefenAdjustIo adjust = Child("Adjust", root).AddComponent<RenvefenAdjustIo>();
		adjust.appTokenAndroidFree = "app-android-free";
		adjust.appTokenAndroidFull = "app-android-full";
		adjust.appTokenIosFree = "app-ios-free";
		adjust.appTokenIosFull = "app-ios-full";

		scene.news = Child("News", root);
		NewsSystem newsSystem = scene.news.AddComponent<NewsSystem>();
		newsSystem.newsUrl = _newsUrl;
		newsSystem.appid = _appid;
		NewsGUI newsGUI = scene.news.AddComponent<NewsGUI>();
		// On a 1024x768 screen the scale is 1, so DrawStart places this button at x 1024 - 160 -
		// 20 = 844 and y 768 - 60 - 20 = 688, with its right and bottom margins keeping it off the
		// corner.
		newsGUI.styleBtnStart = Style(160, 60, new RectOffset(0, 20, 0, 20));
		// The counter's bottom margin lifts it above the button's top right corner: x 844 + 160 -
		// 40 = 964, y 688 - 20 = 668.
		newsGUI.styleCounterStart = Style(40, 40, new RectOffset(0, 0, 0, 20));
		newsGUI.styleBannerTitle = Style(0, 60, new RectOffset(0, 0, 20, 0));
		// Banners are centred at x (1024 - 600) / 2 = 212; the first lands at y 20 + 60 + 20 =
		// 100, and the next lands 170 lower, at 270.
		newsGUI.styleBanner = Style(600, 150, new RectOffset(0, 0, 20, 0));
		newsGUI.styleBtnClose = Style(60, 60, new RectOffset(0, 20, 20, 0));
		// NewsGUI.Awake looks this component up, so it must exist before the root is activated;
		// otherwise NewsGUI.OnGUI would read a null popup.
		ParentalPopup popup = scene.news.AddComponent<ParentalPopup>();
		// The popup stays disabled until NewsGUI.SetState switches to the parental state, and
		// NewsGUI draws it only while it is enabled.
		popup.enabled = false;
		popup.stylePopup = Style(600, 400, new RectOffset());
		popup.stylePopupClose = Style(60, 60, new RectOffset(0, 10, 10, 0));
		popup.stylePopupCounter = Style(100, 60, new RectOffset(0, 0, 120, 0));
		popup.stylePopupOk = Style(300, 100, new RectOffset(0, 0, 250, 0));
		scene.news.AddComponent<NewsWrapper>();

		GameObject sound = Child("Sound", root);
		SoundPlayer soundPlayer = sound.AddComponent<SoundPlayer>();
		// Play indexes clips by the ESound value, so the button click clip must sit at index 0.
		soundPlayer.source = sound.AddComponent<AudioSource>();
		soundPlayer.clips = new AudioClip[] { new AudioClip { name = "button_click" } };

		GameObject storeObject = Child("Store", root);
		scene.store = storeObject.AddComponent<IngameStore>();
		scene.store.items = new IapItem[] {
			Item("hat", IapType.iap, 100, "A warm hat.", null),
			Item("scarf", IapType.iap, 150, "A long scarf.", null),
			Item("hatscarf", IapType.bundle, 200, "Hat and scarf, for two days only.", new string[] { "hat", "scarf" })
		};
		// The prices are registered under the same ids as the items above.
		BillingHost.SetProduct("hat", "Hat", "A warm hat.", "$0.99", 0.99m);
		BillingHost.SetProduct("scarf", "Scarf", "A long scarf.", "$1.99", 1.99m);
		BillingHost.SetProduct("hatscarf", "Hat and scarf", "Both, for two days only.", "$2.49", 2.49m);
		scene.storeUI = storeObject.AddComponent<IngameStoreUI>();
		// IngameStoreUI.Awake writes the coin count into coinsText, so that field must be set
		// before activation.
		scene.storeUI.animator = storeObject.AddComponent<Animator>();
		scene.storeUI.coinsText = Child("Coins", storeObject).AddComponent<Text>();
		scene.storeUI.numNewItemsText = Child("NewItems", storeObject).AddComponent<Text>();
		// AddEntry fills these three entries in order and logs an error for any item beyond them.
		scene.storeUI.entries = new IngameStoreEntry[] { Entry("Entry1", storeObject, true), Entry("Entry2", storeObject, true), Entry("Entry3", storeObject, true) };
		// The special entry gets no coins button, and SetSpecialEntry passes 0 coins.
		scene.storeUI.specialEntry = Entry("Special", storeObject, false);

		// Waking the components here sets their static instances, such as NewsGUI's and
		// IngameStoreUI's, before the two calls below.
		root.SetActive(true);
		NewsWrapper.Show();
		IngameStore.StartSpecialOfferTimer();
		return scene;
	}

	/// <summary>
	/// Parenting makes each child's activeInHierarchy follow the root, which Print and
	/// EngineHost.Press check.
	/// </summary>
	private static GameObject Child(string _name, GameObject _parent) {
		GameObject child = new GameObject(_name);
		child.transform.parent = _parent.transform;
		return child;
	}

	private static GUIStyle Style(float _width, float _height, RectOffset _margin) {
		return new GUIStyle { fixedWidth = _width, fixedHeight = _height, margin = _margin };
	}

	/// <summary>
	/// For "hatscarf" this gives the sku "com.example.hatscarf", hideIfContentBought true and a
	/// 48-hour offer starting at hour 0, so GetTimeLeft at 10 hours returns 38 hours and at 48
	/// hours returns MinValue; "hat" has no content, so it gets duration 0 and GetTimeLeft returns
	/// MaxValue.
	/// </summary>
	private static IapItem Item(string _id, IapType _type, int _coins, string _description, string[] _bundleContent) {
		return new IapItem {
			id = _id, skuGoogle = "com.example." + _id, type = _type, coins = _coins, description = _description,
			bundleContent = _bundleContent, hideIfContentBought = _bundleContent != null, offerDurationHours = _bundleContent != null ? 48 : 0,
			trackingGoogle = "buy-" + _id, trackingGoogleCoins = "coins-" + _id
		};
	}

	/// <summary> A hidden list entry: picture, description, price button, coins button (if any) and check mark. </summary>
	private static IngameStoreEntry Entry(string _name, GameObject _parent, bool _withCoins) {
		GameObject entryObject = Child(_name, _parent);
		// The entry is left inactive, and ClearList and AddEntry turn entries on and off.
		entryObject.SetActive(false);
		IngameStoreEntry entry = entryObject.AddComponent<IngameStoreEntry>();
		entry.picture = Child(_name + "Picture", entryObject).AddComponent<Image>();
		entry.description = Child(_name + "Description", entryObject).AddComponent<Text>();
		entry.button = StoreButton(_name + "Buy", entryObject, false);
		entry.btnCoins = _withCoins ? StoreButton(_name + "Coins", entryObject, true) : null;
		entry.check = Child(_name + "Check", entryObject).AddComponent<Image>();
		return entry;
	}

	/// <summary>
	/// The Text shares the Button's object because Print reads a button's label from the same
	/// object that holds the Button.
	/// </summary>
	private static IngameStoreButton StoreButton(string _name, GameObject _parent, bool _coinButton) {
		GameObject buttonObject = Child(_name, _parent);
		IngameStoreButton button = buttonObject.AddComponent<IngameStoreButton>();
		button.button = buttonObject.AddComponent<Button>();
		button.text = buttonObject.AddComponent<Text>();
		button.coinButton = _coinButton;
		return button;
	}
}
