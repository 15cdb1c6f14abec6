namespace Store
{
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// The store screen: coins, number of new items, the list of IAPs and the special entry.
	/// </summary>
	public class IngameStoreUI : MonoBehaviour {
		/// <summary> Text for the player's coins. </summary>
		public Text coinsText;

		/// <summary> Text for the number of new items. </summary>
		public Text numNewItemsText;

		/// <summary> List entries, hidden until filled. </summary>
		public IngameStoreEntry[] entries;

		/// <summary> Entry for a special offer shown alone. </summary>
		public IngameStoreEntry specialEntry;

		/// <summary> Animator for fading the store. </summary>
		public Animator animator;

		/// <summary> CTA text while the store is busy. </summary>
		public string busyText = "...";

		/// <summary> CTA text without internet. </summary>
		public string offlineText = "offline";

		/// <summary> Singleton instance var. </summary>
		private static IngameStoreUI instance;

		/// <summary> Number of entries filled. </summary>
		private int numEntries;

		#region Unity
		/// <summary> The store may have loaded before the UI woke. </summary>
		private void Awake() {
			instance = this;
			UpdateCoins ();
		}
		#endregion

		#region public methods
		public static void UpdateCoins() {
			if (instance != null)
				instance.coinsText.text = IngameStore.coins.ToString ();
		}

		public static void SetNumNewItems(int _num) {
			instance.numNewItemsText.text = _num.ToString ();
		}

		/// <summary> Hides all entries. </summary>
		public static void ClearList() {
			for (int i = 0; i < instance.entries.Length; i++) {
				instance.entries [i].gameObject.SetActive (false);
			}
			instance.specialEntry.gameObject.SetActive (false);
			instance.numEntries = 0;
		}

		/// <summary> Fills and shows the next entry of the list. </summary>
		public static void AddEntry(string _id, Sprite _icon, string _price, int _coins, string _description, bool _bought) {
			if (instance.numEntries >= instance.entries.Length) {
				Debug.LogError ("IngameStoreUI: no entry left for " + _id);
				return;
			}
			IngameStoreEntry entry = instance.entries [instance.numEntries++];
			entry.gameObject.SetActive (true);
			entry.Init (_id, _icon, _price, _coins, _description, _bought);
		}

		/// <summary> Fills and shows the special entry. </summary>
		public static void SetSpecialEntry(string _id, Sprite _banner, string _price, string _description, bool _bought) {
			instance.specialEntry.gameObject.SetActive (true);
			instance.specialEntry.Init (_id, _banner, _price, 0, _description, _bought);
		}

		public static void DeactivateAnimator() {
			instance.animator.enabled = false;
		}

		public static string GetBusyString() {
			return instance.busyText;
		}

		public static string GetOfflineString() {
			return instance.offlineText;
		}
		#endregion
	}
}
