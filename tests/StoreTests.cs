/*
 * Tests the in-game store against a simulated engine and billing host: each test writes a save
 * string under a prefs key, builds the scene and lets billing initialize. It then checks
 * IngameStore's static state, the texts and active flags of named scene objects, and the save
 * rewritten under ItemStoreNew. A save is the coin count followed by id;1; pairs, so "120;hat;1;"
 * means 120 coins and the hat owned. The store holds a hat, a scarf and a hatscarf bundle
 * containing both. Static callbacks are set within a test and reset to null at its end, so they do
 * not fire in later tests.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using Store;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class StoreTests {
	/// <summary> Starts the game with the store's save, lets billing initialize and the list update. </summary>
	private static GameScene Start(string _save) {
		GameScene scene = TestScene.Build(_save);
		EngineHost.Run(0.2f, 0.1f);
		return scene;
	}

	private static GameObject Find(string _name) {
		// Searches all scene objects in order; the first object with the name is returned, or null
		// if none matches, so Active and Text expect names that exist.
		foreach (GameObject gameObject in EngineHost.sceneObjects) {
			if (gameObject.name == _name) {
				return gameObject;
			}
		}
		return null;
	}

	private static string Text(string _name) {
		// An inactive object gives null instead of its text.
		return Active(_name) ? Find(_name).GetComponent<Text>().text : null;
	}

	private static bool Active(string _name) {
		return Find(_name).activeInHierarchy;
	}

	[Fact]
	public void StartUpLoadsTheSaveAppliesBillingAndFillsTheList() {
		GameScene scene = Start("120;hat;1;");
		Assert.Equal(120, IngameStore.coins);
		Assert.True(IngameStore.IsPurchased("hat"));
		IapItem scarf = IngameStore.GetItem("scarf");
		Assert.Equal("Scarf", scarf.title);
		// Billing supplies the scarf's title and both price forms: the display text $1.99 and the
		// decimal 1.99.
		Assert.Equal("$1.99", scarf.price);
		Assert.Equal(1.99m, scarf.priceValue);
		// the bundle hides as its hat is bought: only the scarf is new
		Assert.Equal(1, IngameStore.numItemsAvailable);
		// Entry1 is the unowned scarf, Entry2 is the owned hat with its check mark, and Entry3,
		// the hidden bundle, is inactive.
		Assert.Equal("1", Text("NewItems"));
		Assert.Equal("120", Text("Coins"));
		Assert.Equal("A long scarf.", Text("Entry1Description"));
		Assert.Equal("$1.99", Text("Entry1Buy"));
		Assert.Equal("A warm hat.", Text("Entry2Description"));
		Assert.True(Active("Entry2Check"));
		Assert.False(Active("Entry3"));
		// Loading by itself leaves the save unchanged.
		Assert.Equal("120;hat;1;", PlayerPrefs.GetString("ItemStoreNew"));
	}

	[Fact]
	public void OldSaveAndBillingReceiptsAreOwned() {
		// The save under the older key ItemStore has no coin count; it loads as 0 coins with the
		// hat owned, billing's receipt adds the scarf, and the result is rewritten under
		// ItemStoreNew.
		TestScene.Build("hat;1;", _saveKey: "ItemStore");
		BillingHost.Own("scarf");
		EngineHost.Frame(0.1f);
		Assert.Equal(new List<string> { "hat", "scarf" }, IngameStore.GetPurchasedIAPs());
		Assert.Equal(0, IngameStore.coins);
		Assert.Equal(0, IngameStore.numItemsAvailable);
		Assert.Equal("0;hat;1;scarf;1;", PlayerPrefs.GetString("ItemStoreNew"));
	}

	[Fact]
	public void FailedInitializationIsLoggedAndClearsBusy() {
		TestScene.Build();
		// Setting the failure after Build makes initialization fail on the next frame.
		BillingHost.failInitialization = InitializationFailureReason.AppNotKnown;
		EngineHost.Frame(0.1f);
		Assert.Contains(EngineHost.logs, l => l.Contains("OnInitializeFailed"));
		Assert.False(IngameStore.busy);
	}

	[Fact]
	public void CoinButtonBuysWithItsBundleContents() {
		// With 500 coins the bundle can be afforded, and it is listed first.
		Start("500;");
		List<string> boughtWithCoins = new List<string>(), notified = new List<string>();
		IngameStore.BuyWithCoinsCallback = id => boughtWithCoins.Add(id);
		IngameStore.PurchaseCallback = id => notified.Add(id);
		Assert.Equal("Hat and scarf, for two days only.", Text("Entry1Description"));
		Assert.True(EngineHost.Press("Entry1Coins"));
		// The bundle costs 200 coins, so 500 drop to 300; BuyWithCoinsCallback hears only the
		// bundle, while PurchaseCallback hears each content item before the bundle itself.
		Assert.Equal(300, IngameStore.coins);
		Assert.Equal(new[] { "hatscarf" }, boughtWithCoins);
		Assert.Equal(new[] { "hat", "scarf", "hatscarf" }, notified);
		Assert.Contains("coins-hatscarf", com.adjust.sdk.Adjust.tracked);
		Assert.Equal("300", Text("Coins"));
		Assert.True(Active("Entry1Check"));
		Assert.True(Active("Entry2Check"));
		Assert.False(Active("Entry3"));
		Assert.Equal("300;hat;1;scarf;1;hatscarf;1;", PlayerPrefs.GetString("ItemStoreNew"));
		// owned or unknown: no purchase
		Assert.False(IngameStore.OnBuy("hat", true));
		Assert.False(IngameStore.OnBuy("nothing", true));
		Assert.Equal(300, IngameStore.coins);
		IngameStore.BuyWithCoinsCallback = null;
		IngameStore.PurchaseCallback = null;
	}

	[Fact]
	public void PriceButtonIsAnsweredUnpaidUnlessBillingPays() {
		Start("0;");
		Assert.Equal("A warm hat.", Text("Entry3Description"));
		// A price button starts a billing purchase and sets busy; while busy, a second OnBuy is
		// refused.
		Assert.True(EngineHost.Press("Entry3Buy"));
		Assert.True(IngameStore.busy);
		Assert.False(IngameStore.OnBuy("scarf", false));
		// Billing answers without paying: on the first frame the button shows "..." and busy
		// clears with nothing owned, and on the next frame the price returns.
		EngineHost.Frame(0.1f);
		Assert.Equal("...", Text("Entry3Buy"));
		Assert.False(IngameStore.busy);
		Assert.False(IngameStore.IsPurchased("hat"));
		EngineHost.Frame(0.1f);
		Assert.Equal("$0.99", Text("Entry3Buy"));

		List<string> notified = new List<string>();
		IngameStore.PurchaseCallback = id => notified.Add(id);
		// Once billing pays for the hat, the same button grants it, tracks buy-hat, notifies and
		// saves.
		BillingHost.Pay("hat");
		Assert.True(EngineHost.Press("Entry3Buy"));
		EngineHost.Frame(0.1f);
		Assert.True(IngameStore.IsPurchased("hat"));
		Assert.False(IngameStore.busy);
		Assert.Contains("buy-hat", com.adjust.sdk.Adjust.tracked);
		Assert.Equal(new[] { "hat" }, notified);
		Assert.Equal("0;hat;1;", PlayerPrefs.GetString("ItemStoreNew"));
		IngameStore.PurchaseCallback = null;
	}

	[Fact]
	public void RestoreOwnsWhatBillingHolds() {
		Start("0;");
		BillingHost.Own("scarf");
		// Restore stays busy until billing answers on the next frame with the scarf it holds.
		IngameStore.Restore();
		Assert.True(IngameStore.busy);
		EngineHost.Frame(0.1f);
		Assert.False(IngameStore.busy);
		Assert.True(IngameStore.IsPurchased("scarf"));
	}

	[Fact]
	public void TimedBundleShowsAloneOrSortsTheList() {
		Start("0;");
		// On a fresh start the special offer runs for 48 hours, so between 47.9 and 48 hours
		// remain.
		TimeSpan left = IngameStore.GetSpecialOfferTime();
		Assert.InRange(left.TotalHours, 47.9, 48);
		// Asking for the bundle itself returns true, shows it alone in the Special panel and hides
		// the list entries.
		Assert.True(IngameStore.UpdateBundles("hatscarf"));
		Assert.True(Active("Special"));
		Assert.Equal("$2.49", Text("SpecialBuy"));
		Assert.False(Active("Entry1"));
		// the item asked for first, then what contains it, then the rest
		Assert.False(IngameStore.UpdateBundles("hat"));
		Assert.False(Active("Special"));
		Assert.Equal("A warm hat.", Text("Entry1Description"));
		Assert.Equal("Hat and scarf, for two days only.", Text("Entry2Description"));
		Assert.Equal("A long scarf.", Text("Entry3Description"));
	}

	[Fact]
	public void BundleHidesOutOfTimeOrWhenItsContentIsWorthMore() {
		TestScene.Build("0;");
		// Sets the first start 49 hours back, past the offer's 48; the next Build passes this
		// scene's data path, so the new scene starts from that value.
		PlayerPrefs.SetString("FirstStart", DateTime.Now.AddHours(-49).ToString("yyyy-MM-dd HH:mm:ss"));
		TestScene.Build("0;", _dataPath: Application.persistentDataPath);
		EngineHost.Frame(0.1f);
		// An expired offer reports TimeSpan.MinValue and hides the bundle, leaving the hat and
		// scarf as the two available items.
		Assert.Equal(TimeSpan.MinValue, IngameStore.GetSpecialOfferTime());
		Assert.Equal(IapState.hidden, IngameStore.GetItem("hatscarf").state);
		Assert.Equal(2, IngameStore.numItemsAvailable);

		GameScene scene = TestScene.Build("1000;hat;1;");
		// items[2] is the bundle; with hiding by owned content turned off, it stays available
		// while the hat is owned, until buying the scarf with coins hides it.
		scene.store.items[2].hideIfContentBought = false;
		EngineHost.Frame(0.1f);
		Assert.Equal(IapState.available, IngameStore.GetItem("hatscarf").state);
		Assert.True(IngameStore.OnBuy("scarf", true));
		Assert.Equal(IapState.hidden, IngameStore.GetItem("hatscarf").state);
	}

	[Fact]
	public void QueriesCoinsCallbacksAndButtonStates() {
		GameScene scene = Start("120;hat;1;");
		Assert.Equal(new List<string> { "hat" }, IngameStore.GetPurchasedIAPs());
		Assert.False(IngameStore.IsPurchased("scarf"));
		Assert.Null(IngameStore.GetItem("nothing"));
		Assert.Equal(100, IngameStore.GetItem("hat").coins);
		// too few coins for the scarf
		Assert.False(scene.storeUI.entries[0].btnCoins.button.interactable);
		Assert.False(IngameStore.OnBuy("scarf", true));
		// A change that would take the coins below zero is refused and leaves them at 120.
		Assert.False(IngameStore.AddCoins(-121));
		Assert.Equal(120, IngameStore.coins);
		Assert.True(IngameStore.AddCoins(30));
		Assert.Equal("150", Text("Coins"));
		Assert.Equal("150;hat;1;", PlayerPrefs.GetString("ItemStoreNew"));
		EngineHost.Frame(0.1f);
		Assert.True(scene.storeUI.entries[0].btnCoins.button.interactable);

		List<string> notified = new List<string>();
		IngameStore.PurchaseCallback = id => notified.Add(id);
		// With false, each call reports every owned item again; with true, nothing more was
		// reported here.
		IngameStore.NotifyIAPs(false);
		IngameStore.NotifyIAPs(false);
		IngameStore.NotifyIAPs(true);
		Assert.Equal(new[] { "hat", "hat" }, notified);
		IngameStore.PurchaseCallback = null;

		// With no description set but a loca id given, the description comes from LocaCallback;
		// the hat's title is unaffected.
		IngameStore.GetItem("scarf").locaIdDescription = "SCARF_TEXT";
		IngameStore.GetItem("scarf").description = null;
		IngameStore.LocaCallback = id => "loca " + id;
		Assert.Equal("loca SCARF_TEXT", IngameStore.GetItem("scarf").description);
		Assert.Equal("Hat", IngameStore.GetItem("hat").title);
		IngameStore.LocaCallback = null;

		// Offline, the price button reads "offline" and is disabled, while the coin price is still
		// shown.
		EngineHost.SetReachability(NetworkReachability.NotReachable);
		EngineHost.Frame(0.1f);
		Assert.Equal("offline", Text("Entry1Buy"));
		Assert.False(scene.storeUI.entries[0].button.button.interactable);
		Assert.Equal("150", Text("Entry1Coins"));
	}

	/// <summary>
	/// Minimal result for the ad SDK's purchase interface that only records whether FinishPurchase
	/// was called.
	/// </summary>
	private class AdResult : IInAppPurchaseResult {
		public bool finished;
		public string ProductId { get; set; }

		public void FinishPurchase() {
			finished = true;
		}
	}

	[Fact]
	public void AdPurchaseHandlerValidatesAndGrantsThroughThePurchasePath() {
		GameScene scene = Start("0;");
		// The handler's Android key is read from the store's googleBillingFree field.
		scene.store.googleBillingFree = "free edition key";
		IInAppPurchaseHandler handler = new AdmobPurchaseHandler();
		Assert.Equal("free edition key", handler.AndroidPublicKey);
		Assert.True(handler.IsValidPurchase("hat"));
		Assert.False(handler.IsValidPurchase("nothing"));
		// The full product id com.example.hat resolves to the store item hat; finishing the
		// purchase grants it through the same path as billing, so it is tracked and saved and is
		// no longer a valid purchase.
		AdResult result = new AdResult { ProductId = "com.example.hat" };
		handler.OnInAppPurchaseFinished(result);
		Assert.True(result.finished);
		Assert.True(IngameStore.IsPurchased("hat"));
		Assert.False(handler.IsValidPurchase("hat"));
		Assert.Contains("buy-hat", com.adjust.sdk.Adjust.tracked);
		Assert.Equal("0;hat;1;", PlayerPrefs.GetString("ItemStoreNew"));
	}
}
