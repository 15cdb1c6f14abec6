namespace Store
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Purchasing;

	/// <summary>
	/// Singleton store that keeps coins and bought IAPs in static state, registers the items with
	/// Unity IAP and fills IngameStoreUI. Most static members read through instance, so they need
	/// Awake to have run first.
	/// </summary>
	public class IngameStore : MonoBehaviour, IStoreListener
	{
		/// <summary> Flag for currently running IAP actions. </summary>
		public static bool busy { get; protected set; }

		/// <summary> Init flag. </summary>
		public static bool initialized { get; protected set; }

		/// <summary> Player's coins. </summary>
		public static int coins { get; protected set; }

		/// <summary> Number of IAPs usable with coins. </summary>
		public static int numItemsAvailable { get; protected set; }

		/// <summary> Full version flag (if false, player hasn't bought the game yet). </summary>
		public static bool fullVersion { get; protected set; }


		/// <summary> Internal reference to the store state. </summary>
		private static IStoreController storeController;

		/// <summary> Internal reference to the platform extensions. </summary>
		private static IExtensionProvider storeExtensionProvider;

		/// <summary> List of possible IAPs. Copy from inspector, to make sure it's serialized in the prefab and available for all ingame methods. </summary>
		public IapItem[] items;

		/// <summary> Savekey for new items ("ItemStoreNew"). </summary>
		public string savekeyNew = "ItemStoreNew";

		/// <summary> Old Savekey ("ItemStore"). </summary>
		public string savekey = "ItemStore";

		/// <summary> Savekey for timed offers ("FirstStart"). </summary>
		public string savekeyFirstStart = "FirstStart";

		/// <summary> Public key for Google. </summary>
		[TextArea(13, 10)]
		public string googleBillingFree;

		/// <summary> Public key for Google. </summary>
		[TextArea(13, 10)]
		public string googleBillingFull;

		/// <summary> Dev setting for in-editor store: Google. </summary>
		public IapEditorPlatform editorPlatform = IapEditorPlatform.google;


		/// <summary> Callback for locking input. </summary>
		private static IngameStoreLockFocusDelegate lockCallback;

		/// <summary> Callback for showing/hiding the store. </summary>
		private static IngameStoreVisibilityDelegate storeVisibilityCallback;

		/// <summary> Callback for game's localization. </summary>
		private static LocaDelegate locaCallback;

		/// <summary> Callback fired whenever player has received an IAP. </summary>
		private static IngameStorePurchaseDelegate purchaseCallback;

		/// <summary> Callback fired whenever player has bought an IAP with coins. </summary>
		private static IngameStorePurchaseDelegate buyWithCoinsCallback;


		/// <summary> Internal vars for specific Apple calls. </summary>
		private static IAppleExtensions appleStoreExtensionProvider;

		/// <summary> Singleton instance var. </summary>
		private static IngameStore instance;

		/// <summary> Time stamp for first logic start. </summary>
		private System.DateTime timeFirstStart;

		#region Unity
		/// <summary> Initialization. </summary>
		private void Awake() {
			Debug.Log ("IngameStore: Awake");
			fullVersion = false;
			// A second copy destroys itself, so the static state and the IAP listener keep a
			// single owner.
			if (instance != null) {
				GameObject.Destroy (this.gameObject);
				return;
			}
			instance = this;
			// The LocaCallback setter skips the item loop while instance is null, so a callback
			// set earlier is applied here to fill empty titles and descriptions.
			if (locaCallback != null)
				LocaCallback = locaCallback;
			DontDestroyOnLoad (this.gameObject);

			// Saved amounts and coins load before Initialize, so the store's inventory reply is
			// merged on top of them.
			Load ();
			StandardPurchasingModule module = StandardPurchasingModule.Instance();
			module.useFakeStoreUIMode = FakeStoreUIMode.Default;
			var builder = ConfigurationBuilder.Instance(module);

			builder.Configure<IGooglePlayConfiguration>().SetPublicKey(this.googleBillingFree);
			for(int i = 0; i < this.items.Length;i++) {
				string id = this.items[i].id;
				string store = "GooglePlay";
				string sku = items[i].skuGoogle;
				// Every item is registered as NonConsumable with only a GooglePlay SKU; the item
				// id is the product id the store reports back.
				builder.AddProduct(id,ProductType.NonConsumable,new IDs(){{sku,store}});
				Debug.Log("IngameStore: add product: " + store + " - " + id + " - " + sku);
			}
			// Initialization finishes later in OnInitialized or OnInitializeFailed.
			UnityPurchasing.Initialize(this, builder);
		}

		/// <summary>
		/// Builds SkuDetails from the store's products and merges them into items through the same
		/// path as a successful restore.
		/// </summary>
		public void OnInitialized(IStoreController _controller, IExtensionProvider _extensions)
		{
			Debug.Log("IngameStore: OnInitialized - " + _controller.products.all.Length.ToString() + " items found!");
			storeController = _controller;
			storeExtensionProvider = _extensions;
			appleStoreExtensionProvider = _extensions.GetExtension<IAppleExtensions> ();

			if (appleStoreExtensionProvider != null)
				appleStoreExtensionProvider.RegisterPurchaseDeferredListener (OnDeferred);

			SkuDetails[] details = new SkuDetails[storeController.products.all.Length];
			for (int i = 0; i < details.Length; i++) {
				// A receipt means purchased, otherwise availableToPurchase means available; undef
				// products are ignored by the merge.
				IapState state = IapState.undef;
				if (storeController.products.all [i].receipt != null)
					state = IapState.purchased;
				else if (storeController.products.all[i].availableToPurchase)
					state = IapState.available;

				details [i] = new SkuDetails (
					storeController.products.all [i].definition.id,
					storeController.products.all [i].metadata.localizedTitle,
					storeController.products.all [i].metadata.localizedDescription,
					storeController.products.all [i].metadata.localizedPriceString,
					storeController.products.all [i].metadata.localizedPrice,
					state);
			}
			this.OnQueryInventorySucceededEvent (details);
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			switch (error) {
			case InitializationFailureReason.AppNotKnown:
				Debug.LogError ("IngameStore: OnInitializeFailed (Is your App correctly uploaded on the relevant publisher console?)");
				break;
			case InitializationFailureReason.PurchasingUnavailable:
				Debug.Log ("IngameStore: OnInitializeFailed (Billing disabled!)");
				break;
			case InitializationFailureReason.NoProductsAvailable:
				Debug.Log ("IngameStore: OnInitializeFailed (No products available for purchase!)");
				break;
			default:
				Debug.Log ("IngameStore: OnInitializeFailed (unknown error)");
				break;
			}
			// Clears busy so buttons leave their busy state.
			busy = false;
		}

		/// <summary> Update is called once per frame. </summary>
		private void Update () {

		}

		private void OnDeferred(Product item) {
			Debug.Log("IngameStore: OnDeferred: " + item.definition.id);
		}

		/// <summary>
		/// Testing callback for successful restore process.
		/// </summary>
		/// <param name="success">Success.</param>
		private void OnTransactionsRestored(bool success) {
			Debug.Log ("IngameStore: OnTransactionsRestored " + success.ToString ());
			if (success) {
				// On success busy stays set until the inventory merge clears it.
				this.OnQueryInventorySucceededEvent (GenerateDetails(storeController.products));
			} else {
				busy = false;
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// Sends a Buy request by public method.
		/// </summary>
		/// <param name="_id">IAP id.</param>
		/// <param name="_payWithCoins">Type of Buy action, IAP or coins.</param>
		/// <returns></returns>
		public static bool OnBuy(string _id, bool _payWithCoins) {
			Debug.LogError ("IngameStore: OnBuy " + _id + " - " + _payWithCoins.ToString ());
			// Only one store action at a time; the caller gets false and nothing is sent.
			if (busy) {
				Debug.LogError("IngameStore: still busy on buy!");
				return false;
			}

			for (int i = 0; i < instance.items.Length; i++) {
				if (string.Equals (instance.items [i].id, _id)) {
					// Items are bought at most once (amount 0 or 1).
					if (instance.items [i].amount > 0) {
						Debug.LogError ("IngameStore: item \"" + _id + "\" allready bought!");
						return false;
					}
					if (_payWithCoins) {
						// A coin purchase finishes synchronously and never sets busy.
						return instance.BuyPerCoins (instance.items [i]);
					} else {
						storeController.InitiatePurchase(_id);
						// busy stays set until ProcessPurchase (through OnPurchase) or
						// OnPurchaseFailed clears it.
						busy = true;
						return true;
					}
				}
			}
			Debug.LogError ("IngameStore: item \"" + _id + "\" not found!");
			return false;
		}

		/// <summary>
		/// Grants an IAP bought outside the store (e.g. through an ad) by the purchase path.
		/// </summary>
		/// <param name="_id">IAP id or Google sku.</param>
		public static void OnBuy(string _id) {
			// Skips the busy check and accepts either the item id or the Google SKU.
			instance.OnPurchase (_id);
		}

		/// <summary>
		/// Sends a Restore request by public method.
		/// </summary>
		public static void Restore () {
			Debug.Log ("IngameStore: Restore");
			if (busy) {
				Debug.LogError ("IngameStore: still busy, skipped Restore()");
				return;
			}
			// Set before the request; OnTransactionsRestored clears it on failure, the inventory
			// merge on success.
			busy = true;
			appleStoreExtensionProvider.RestoreTransactions (instance.OnTransactionsRestored);
		}

		/// <summary>
		/// Retrieves the list of bought IAPs.
		/// </summary>
		/// <returns>List of string ids.</returns>
		public static List<string> GetPurchasedIAPs() {
			List<string> res = new List<string> ();

			for (int i = 0; i < instance.items.Length; i++) {
				if (instance.items [i].amount > 0) {
					res.Add (instance.items [i].id);
				}
			}
			return res;
		}

		/// <summary>
		/// Retrieves an IAP's bought state by id.
		/// </summary>
		/// <param name="_id">Id (e.g. getset1).</param>
		/// <returns></returns>
		public static bool IsPurchased(string _id) {
			for (int i = 0; i < instance.items.Length; i++) {
				if (instance.items [i].id.Equals (_id)) {
					return instance.items [i].amount > 0;
				}
			}
			return false;
		}

		/// <summary>
		/// Retrieves a data object for an IAP by id.
		/// </summary>
		/// <param name="_id">Id (e.g. getset1).</param>
		public static IapItem GetItem(string _id) {
			for (int i = 0; i < instance.items.Length; i++) {
				if (instance.items [i].id.Equals (_id)) {
					return instance.items [i];
				}
			}
			Debug.LogError ("IapItem " + _id + " not found!");
			return null;
		}
		#endregion

		#region callbacks
		/// <summary>
		/// Merges store results into items: purchased products mark the item bought, available ones
		/// bring the store's localized title and price.
		/// </summary>
		public void OnQueryInventorySucceededEvent(SkuDetails[] _products) {
			string temp = "IngameStore: OnQueryInventorySucceededEvent:\n";
			for (int i = 0; i < _products.Length; i++) {
				temp += "item: " + _products [i].id + " " + this.items [i].title + " " + this.items [i].price + " " +
				this.items [i].priceValue.ToString () + "\n";
			}
			Debug.Log (temp);

			for (int i = 0; i < _products.Length; i++) {
				// Purchased products match on item id only; available ones match on id or Google
				// SKU.
				if (_products [i].state == IapState.purchased) {
					for (int k = 0; k < items.Length; k++) {
						if (items [k].id.Equals (_products [i].id)) {
							SetBought(this.items [k]);
						}
					}
				} else if (_products [i].state == IapState.available) {
					for (int k = 0; k < items.Length; k++) {
						if (items [k].HasIdOrSku(_products [i].id)) {
							items [k].title = _products [i].title;
							items [k].priceValue = _products [i].priceValue;
							items [k].price = _products [i].price;
							Debug.Log ("IngameStore: item found: " + _products [i].id + " " + this.items [k].title + " " + this.items [k].price + " " + this.items [k].priceValue.ToString ());
							// Only the first matching item takes the store data.
							break;
						} else {
							Debug.Log ("IngameStore: item not found");
						}
					}
				}
			}

			// Order matters: states are recomputed before the list is rebuilt, and Save runs last
			// so it holds the merged amounts.
			IngameStore.busy = false;
			this.CountNewItems (true);
			UpdateBundles (string.Empty);
			this.Save ();
		}

		public void OnQueryInventoryFailedEvent(string _error) {
			Debug.Log("IngameStore: OnQueryInventoryFailedEvent " + _error);
			busy = false;
		}

		public void OnRestoreSucceededEvent() {
			Debug.Log("IngameStore: OnRestoreSucceededEvent()");
			busy = false;
			UpdateBundles (string.Empty);
			this.Save ();
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _e)
		{
			Debug.Log("IngameStore: Purchase OK: " + _e.purchasedProduct.definition.id);
			Debug.Log("IngameStore: Receipt: " + _e.purchasedProduct.receipt);
			this.OnPurchase(_e.purchasedProduct.definition.id);
			// Complete tells Unity IAP the purchase has been granted, so it is not delivered
			// again.
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchase(string _id) {
			Debug.Log("IngameStore: OnPurchase: " + _id);

			bool found = false;
			for (int i = 0; i < items.Length; i++) {
				// Matches id first, then Google SKU; only the first matching item is granted.
				found = items[i].id.Equals(_id);
				if (!found) {
					found = items [i].skuGoogle.Equals (_id);
				}
				if (found) {
					items[i].amount = 1;
					TrackPurchaseAdjust (items[i], false);

					if (items [i].bundleContent != null && items [i].bundleContent.Length > 0) {
						for (int b = 0; b < items [i].bundleContent.Length; b++) {
							// Bundle contents are granted by id or SKU, every matching item.
							SetAmount (items [i].bundleContent [b], 1);
						}
					}
					break;
				}
			}
			CountNewItems (true);
			UpdateBundles (string.Empty);
			// Sends only items not notified yet, including the bundle contents just granted.
			IngameStore.NotifyIAPs (false);
			this.Save ();
			// busy is cleared last, after the list and save are updated.
			IngameStore.busy = false;
		}

		public void OnPurchaseFailed(Product _item, PurchaseFailureReason _r) {
			Debug.Log("IngameStore.OnPurchaseFailed: " + _item.definition.id + " - " + _r.ToString());
			busy = false;
		}
		#endregion

		#region public
		/// <summary> Public key for Google billing, as configured on Awake. </summary>
		public static string PublicKey
		{
			get { return instance.googleBillingFree; }
		}

		/// <summary> Sets a delegate for feedback to the game when you've bought an item. </summary>
		public static IngameStorePurchaseDelegate PurchaseCallback
		{
			get { return purchaseCallback; }
			set { purchaseCallback = value; }
		}

		/// <summary> Sets a delegate for feedback to the game when you've bought an item with coins. </summary>
		public static IngameStorePurchaseDelegate BuyWithCoinsCallback
		{
			get { return buyWithCoinsCallback; }
			set { buyWithCoinsCallback = value; }
		}

		/// <summary> Sets a delegate for showing/hiding the store. </summary>
		public static IngameStoreVisibilityDelegate StoreVisibilityCallback
		{
			get { return storeVisibilityCallback; }
			set { storeVisibilityCallback = value; }
		}

		/// <summary> Sets a delegate for input lock/unlock. </summary>
		public static IngameStoreLockFocusDelegate LockCallback
		{
			get { return lockCallback; }
			set { lockCallback = value; }
		}

		/// <summary> Sets a delegate for localization access. </summary>
		public static LocaDelegate LocaCallback
		{
			get { return locaCallback; }
			set {
				// Stored even without an instance; Awake applies it later.
				locaCallback = value;

				if(instance == null)
					return;
				for (int i = 0; i < instance.items.Length; i++) {
					// Only empty fields are filled, so a title already set by the store merge is
					// kept.
					if(!string.IsNullOrEmpty(instance.items[i].locaIdTitle) && string.IsNullOrEmpty(instance.items[i].title)) {
						instance.items[i].title = locaCallback.Invoke(instance.items[i].locaIdTitle);
					}
					if(!string.IsNullOrEmpty(instance.items[i].locaIdDescription) && string.IsNullOrEmpty(instance.items[i].description)) {
						instance.items[i].description = locaCallback.Invoke(instance.items[i].locaIdDescription);
					}
				}
			}
		}

		/// <summary>
		/// Sends out IAP purchase info to the game (for instance to unlock content).
		/// </summary>
		/// <param name="_all"> Ignores already send flags, sends out all bought IAPs.</param>
		public static void NotifyIAPs(bool _all) {
			// With no callback nothing is marked notified, so a later call still delivers every
			// bought item.
			if(purchaseCallback == null || instance == null)
				return;
			for (int i = 0; i < instance.items.Length; i++) {
				// The notified flag is not part of the save string, so after a restart a call with
				// false sends every bought item again.
				if (instance.items [i].notified && !_all)
					continue;
				if (instance.items [i].amount < 1)
					continue;
				purchaseCallback (instance.items [i].id);
				instance.items [i].notified = true;
			}
		}
		#endregion

		#region private
		private void Load() {
			// read savedate of store logic
			if (PlayerPrefs.HasKey (this.savekeyFirstStart)) {
				// ParseExact throws if the stored text is not in this exact format.
				timeFirstStart = System.DateTime.ParseExact (PlayerPrefs.GetString (this.savekeyFirstStart), "yyyy-MM-dd HH:mm:ss", null);
			} else {
				// MinValue marks "timer not started"; StartSpecialOfferTimer replaces it with the
				// real start.
				timeFirstStart = System.DateTime.MinValue;
				PlayerPrefs.SetString (this.savekeyFirstStart, timeFirstStart.ToString("yyyy-MM-dd HH:mm:ss"));
			}

			// reset IAPs first
			for (int i = 0; i < this.items.Length; i++) {
				// Items missing from the save string end up unbought.
				this.items [i].amount = 0;
			}
			string savedata = string.Empty;
			int atStart = 0;

			// read savegame
			if (PlayerPrefs.HasKey (this.savekeyNew)) {
				savedata = PlayerPrefs.GetString (this.savekeyNew);
				Debug.Log("IngameStore - Load new: " + savedata);
				atStart = 1;
			} else if (PlayerPrefs.HasKey (this.savekey)) {
				savedata = PlayerPrefs.GetString (this.savekey);
				Debug.Log("IngameStore - Load old: " + savedata);
			} else {
				Debug.Log("IngameStore - no savedata found!");
				return;
			}
			if (string.IsNullOrEmpty(savedata)) {
				Debug.Log("IngameStore - savedata empty!");
				return;
			}

			// Example: "120;set1;1;set2;1;" splits into 6 parts. Pairs are (1,2) and (3,4), and
			// the loop stops at i=2 because 6 <= 6, so the trailing empty part is skipped.
			string[] arr = savedata.Split(new char[1] { ';' });
			for (int i = 0; i < 9999; i++) {
				if(arr.Length <= i * 2 + atStart + 1)
					break;
				string id = arr [i * 2 + atStart];
				// A non-numeric amount throws FormatException and ends the load.
				int amount = int.Parse (arr [i * 2 + atStart + 1]);
				this.SetAmount (id, amount);
				Debug.Log ("IngameStore Saved Purchase: '" + id + "(" + amount + ")");
			}
			// The old format has no coin field, so coins start at 0.
			IngameStore.coins = atStart > 0 ? int.Parse (arr[0]) : 0;
			this.CountNewItems (false);
			IngameStoreUI.UpdateCoins ();
		}

		private void Save() {
			// Example: 50 coins and set1 bought give "50;set1;1;". Unbought items are not written.
			string save = IngameStore.coins.ToString () + ";";
			for(int i = 0; i < this.items.Length; i ++) {
				if (this.items [i].amount > 0) {
					save += this.items [i].id + ";" + this.items [i].amount + ";";
				}
			}
			// Always writes the new key; the old key is only ever read.
			PlayerPrefs.SetString (this.savekeyNew, save);
		}

		/// <summary>
		/// Recomputes item states and numItemsAvailable, the badge count of unbought normal IAPs
		/// plus visible specials.
		/// </summary>
		private int CountNewItems (bool _updateDisplay) {
			IngameStore.numItemsAvailable = 0;

			// normal IAPs
			for (int i = 0; i < this.items.Length; i ++) {
				if (items [i].type != IapType.iap)
					continue;
				if (this.items [i].amount > 0) {		// allready bought
					this.items [i].state = IapState.purchased;
				} else {								// not bought yet
					// Unbought normal IAPs keep whatever state they already had.
					IngameStore.numItemsAvailable ++;
				}
			}

			// special/bundle IAPs
			for (int i = 0; i < instance.items.Length; i ++) {
				if (items [i].type == IapType.iap)
					continue;
				// bought already, or not visible
				if (this.items [i].amount > 0 || this.items [i].GetTimeLeft (DateTime.Now - instance.timeFirstStart) <= TimeSpan.MinValue) {
					this.items [i].state = IapState.hidden;
				} else {
					instance.items [i].state = IapState.available;
					decimal val = 0;
					for (int k = 0; k < items.Length; k++) {
						if (items[k].type != IapType.iap)
							continue;
						// Only bought normal IAPs listed in the special count toward its content
						// value.
						if (instance.items [k].state == IapState.purchased && items[i].Contains(instance.items[k].id)) {
							if(instance.items[i].hideIfContentBought) {
								instance.items[i].state = IapState.hidden;
								break;
							}
							val += instance.items [k].priceValue;
						}
					}
					if (instance.items [i].state != IapState.hidden) {		// if not hidden yet
						// Example: a bundle priced 4.99 with two bought contents at 2.99 each sums
						// to 5.98, so it is hidden. At exactly 4.99 it stays.
						if (val > instance.items [i].priceValue) {			// if all contents bought
							instance.items [i].state = IapState.hidden;
						}
					}
					if (instance.items [i].state == IapState.available)
						IngameStore.numItemsAvailable++;
				}
			}
			if (_updateDisplay) {
				IngameStoreUI.SetNumNewItems (IngameStore.numItemsAvailable);
			}
			return IngameStore.numItemsAvailable;
		}

		/// <summary>
		/// Rebuilds the UI list. Returns true only when _sortID names an available, time-limited
		/// bundle, which is then shown alone.
		/// </summary>
		public static bool UpdateBundles(string _sortID) {
			IapItem special = null;

			// search for unlocked bundle IAPs
			Debug.Log("IngameStore: UpdateBundles");
			for (int i = 0; i < instance.items.Length; i ++) {
				if (instance.items [i].type == IapType.bundle && instance.items [i].state == IapState.available) {
					TimeSpan timeLeft = instance.items [i].GetTimeLeft (DateTime.Now - instance.timeFirstStart);
					// Only a time left strictly between MinValue and MaxValue qualifies.
					if (timeLeft > TimeSpan.MinValue && timeLeft < TimeSpan.MaxValue) {
						if (instance.items [i].id.Equals(_sortID)) {
							special = instance.items [i];
						}
					}
				}
			}
			IngameStoreUI.ClearList ();

			if (special != null) {
				IngameStoreUI.SetSpecialEntry (special.id, special.banner, special.price, special.description, special.amount > 0);
				// return true, if list has only specials shown
				return true;
			} else if (string.IsNullOrEmpty(_sortID)) {		// we don't sort the list
				// Hidden items are skipped; available entries are listed first, then purchased
				// ones, and other states are not listed.
				List<IapItem> normalIAPs = new List<IapItem> ();
				for (int i = 0; i < instance.items.Length; i ++) {
					if (instance.items[i].state == IapState.hidden)
						continue;
					normalIAPs.Add (instance.items [i]);
				}
				normalIAPs.Sort (IapItem.Compare);
				for (int i = 0; i < normalIAPs.Count; i ++) {
					if (normalIAPs [i].state == IapState.available) {
						IngameStoreUI.AddEntry (normalIAPs [i].id, normalIAPs [i].icon, normalIAPs [i].price, normalIAPs [i].coins, normalIAPs [i].description, normalIAPs [i].amount > 0);
					}
				}
				for (int i = 0; i < normalIAPs.Count; i ++) {
					if (normalIAPs [i].state == IapState.purchased) {
						IngameStoreUI.AddEntry (normalIAPs [i].id, normalIAPs [i].icon, normalIAPs [i].price, normalIAPs [i].coins, normalIAPs [i].description, normalIAPs [i].amount > 0);
					}
				}
			} else {									// we sort the list so the for _sortID selected item is first
				List<IapItem> hasCoins = new List<IapItem> ();
				List<IapItem> hasID = new List<IapItem> ();
				List<IapItem> normalIAPs = new List<IapItem> ();
				List<IapItem> alreadyBoughtIAPs = new List<IapItem> ();
				// Buckets in display order: exact id, items containing _sortID, the rest, then
				// bought. Any non-hidden state is listed here.
				for (int i = 0; i < instance.items.Length; i ++) {
					if (instance.items[i].state == IapState.hidden)
						continue;
					
					if (instance.items [i].amount > 0) {
						alreadyBoughtIAPs.Add (instance.items [i]);
					} else if (instance.items [i].id.Equals (_sortID)) {
						hasID.Add (instance.items [i]);
					} else if (instance.items [i].Contains (_sortID)) {
						hasCoins.Add (instance.items [i]);
					} else {
						normalIAPs.Add (instance.items [i]);
					}
				}
				// sort on coin cost, high to low
				hasID.Sort (IapItem.Compare);
				hasCoins.Sort (IapItem.Compare);
				normalIAPs.Sort (IapItem.Compare);

				// display the sorted list
				for (int i = 0; i < hasID.Count; i ++) {
					IngameStoreUI.AddEntry (hasID [i].id, hasID [i].icon, hasID [i].price, hasID [i].coins, hasID [i].description, hasID [i].amount > 0);
				}
				for (int i = 0; i < hasCoins.Count; i ++) {
					IngameStoreUI.AddEntry (hasCoins [i].id, hasCoins [i].icon, hasCoins [i].price, hasCoins [i].coins, hasCoins [i].description, hasCoins [i].amount > 0);
				}
				for (int i = 0; i < normalIAPs.Count; i ++) {
					IngameStoreUI.AddEntry (normalIAPs [i].id, normalIAPs [i].icon, normalIAPs [i].price, normalIAPs [i].coins, normalIAPs [i].description, normalIAPs [i].amount > 0);
				}
				// add already bought as last entry (always)
				for (int i = 0; i < alreadyBoughtIAPs.Count; i ++) {
					IngameStoreUI.AddEntry (alreadyBoughtIAPs [i].id, alreadyBoughtIAPs [i].icon, alreadyBoughtIAPs [i].price, alreadyBoughtIAPs [i].coins, alreadyBoughtIAPs [i].description, alreadyBoughtIAPs [i].amount > 0);
				}
			}
			// return false, if list is filled with normal and/or special but not only specials
			return false;
		}

		/// <summary>
		/// Buys the item with coins, if player has enough coins (otherwise we fail).
		/// </summary>
		private bool BuyPerCoins (IapItem _item) {
			if (IngameStore.coins < _item.coins)
				return false;
			
			// The item is marked bought before the callback, so IsPurchased already returns true
			// inside it.
			_item.amount = 1;

			if (buyWithCoinsCallback != null) {
				buyWithCoinsCallback (_item.id);
			}

			// check for bundles
			if (_item.bundleContent != null && _item.bundleContent.Length > 0) {
				for (int i = 0; i < _item.bundleContent.Length; i ++) {
					SetAmount (_item.bundleContent [i], 1);
				}
			}

			this.TrackPurchaseAdjust (_item, true);

			// This cannot fail because coins were checked above. AddCoins saves too, and Save
			// below repeats it with the final states.
			IngameStore.AddCoins (-_item.coins);
			this.CountNewItems (true);
			UpdateBundles (string.Empty);
			IngameStore.NotifyIAPs (false);
			this.Save ();
			// No busy was set for coins; clearing here only unlocks buttons left busy by other
			// calls.
			IngameStore.busy = false;
			return true;
		}

		/// <summary>
		/// Set the bought status for an IAP.
		/// </summary>
		/// <param name="_id">IAP id.</param>
		/// <param name="_amount">Amount (should be 0 or 1).</param>
		private void SetAmount(string _id, int _amount) {
			for (int i = 0; i < items.Length; i++) {
				// No break: every item whose id or SKU matches is set.
				bool found = _id.Equals (items[i].id);
				if (!found) {
					found = _id.Equals (items[i].skuGoogle);
				}
				if (found) {
					items [i].amount = _amount;
				}
			}
		}

		/// <summary>
		/// Called when the store is about to fade out.
		/// </summary>
		public void OnFadeOut() {
		}

		/// <summary>
		/// Called when the store is fully faded in, can be used after opening the store.
		/// </summary>
		public void OnFadeIn() {
			IngameStoreUI.DeactivateAnimator ();
		}

		/// <summary>
		/// Changes the coin amount by the given value.
		/// </summary>
		/// <param name="_value">negative value to have coins deducted.</param>
		public static bool AddCoins(int _value) {
			// A spend is refused if it would go below zero: with 50 coins, -80 fails because -50 >
			// -80, while -50 succeeds.
			if (_value < 0 && -IngameStore.coins > _value) {
				return false;
			}
			IngameStore.coins += _value;
			if (IngameStore.coins < 0) {
				// shouldn't happen ideally, but if it does, we don't want to carry debt over
				IngameStore.coins = 0;
			}
			IngameStoreUI.UpdateCoins ();
			instance.Save ();
			return true;
		}

		/// <summary>
		/// converts returned value of queryInventory() to array
		/// </summary>
		/// <returns>The details.</returns>
		public static SkuDetails[] GenerateDetails(ProductCollection _products) {
			// Same state rules as OnInitialized.
			SkuDetails[] details = new SkuDetails[_products.all.Length];
			for (int i = 0; i < details.Length; i++) {
				IapState state = IapState.undef;
				if (storeController.products.all [i].receipt != null)
					state = IapState.purchased;
				else if (storeController.products.all[i].availableToPurchase)
					state = IapState.available;

				details [i] = new SkuDetails (
					storeController.products.all [i].definition.id,
					storeController.products.all [i].metadata.localizedTitle,
					storeController.products.all [i].metadata.localizedDescription,
					storeController.products.all [i].metadata.localizedPriceString,
					storeController.products.all [i].metadata.localizedPrice,
					state);
			}
			return details;
		}

		#region adjust
		private void TrackPurchaseAdjust (IapItem _item, bool _payedWithCoins) {
			// The tracking token depends on whether coins or money paid.
			RenvefenAdjustIo.LogEvent(_payedWithCoins ? _item.trackingGoogleCoins : _item.trackingGoogle);
		}
		#endregion

		/// <summary>
		/// Time left of the first non-hidden item with a limited offer, or MinValue if none.
		/// </summary>
		public static TimeSpan GetSpecialOfferTime() {
			if (instance == null)
				return TimeSpan.MinValue;
			
			TimeSpan timeFromFirstStart = DateTime.Now - instance.timeFirstStart; 
			for (int i = 0; i < instance.items.Length; i ++) {
				if (instance.items [i].state == IapState.hidden)
					continue;
				TimeSpan timeLeft = instance.items [i].GetTimeLeft (timeFromFirstStart);
				if (timeLeft > TimeSpan.MinValue && timeLeft < TimeSpan.MaxValue) {
					return timeLeft;
				}
			}

			return TimeSpan.MinValue;
		}

		public static void StartSpecialOfferTimer() {
			// Only the first call starts the timer; it is persisted, so the window spans sessions.
			if (instance.timeFirstStart == DateTime.MinValue) {
				instance.timeFirstStart = DateTime.Now;
				PlayerPrefs.SetString (instance.savekeyFirstStart, instance.timeFirstStart.ToString("yyyy-MM-dd HH:mm:ss"));
			}
			// Recounted because special visibility depends on the elapsed time.
			instance.CountNewItems (true);
		}

		/// <summary>
		/// Marks an item and its bundle contents bought, and hides available specials that contain
		/// it and hide when content is bought.
		/// </summary>
		private static void SetBought(IapItem _item) {
			_item.amount = 1;

			if (_item.bundleContent != null && _item.bundleContent.Length > 0) {
				for (int i = 0; i < _item.bundleContent.Length; i ++) {
					for (int k = 0; k < instance.items.Length; k ++) {
						// Bundle contents match on id only, unlike SetAmount.
						if (instance.items [k].id.Equals (_item.bundleContent [i])) {
							instance.items [k].amount = 1;
						}
					}
				}
			}

			// now all the specials that are hidden if bundle/set is bought
			for (int i = 0; i < instance.items.Length; i ++) {
				if (instance.items [i].hideIfContentBought && instance.items [i].state == IapState.available && 
					instance.items [i].bundleContent != null && instance.items [i].bundleContent.Length > 0) {
					if (instance.items [i].Contains (_item.id)) {
						instance.items [i].state = IapState.hidden;
					}
				}
			}
		}
		#endregion
	}
}
