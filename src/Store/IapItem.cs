namespace Store
{
	using System;
	using UnityEngine;

	/// <summary>
	/// One IAP of the store, set up in the inspector.
	/// </summary>
	[Serializable]
	public class IapItem {
		/// <summary> Store's own id (e.g. getset1). </summary>
		public string id;

		/// <summary> Sku for Google. </summary>
		public string skuGoogle;

		/// <summary> Sku for Windows. </summary>
		public string skuWindows;

		/// <summary> Normal IAP or bundle. </summary>
		public IapType type;

		/// <summary> Current state in the store; an IAP not bought stays available. </summary>
		[HideInInspector]
		public IapState state = IapState.available;

		/// <summary> Bought amount (0 or 1). </summary>
		[HideInInspector]
		public int amount;

		/// <summary> Title, from the billing service or the localization. </summary>
		public string title;

		/// <summary> Price as string, from the billing service. </summary>
		public string price;

		/// <summary> Price as value, from the billing service. </summary>
		public decimal priceValue;

		/// <summary> Description text. </summary>
		public string description;

		/// <summary> Localization id for the title. </summary>
		public string locaIdTitle;

		/// <summary> Localization id for the description. </summary>
		public string locaIdDescription;

		/// <summary> Icon for the list. </summary>
		public Sprite icon;

		/// <summary> Banner for the special entry. </summary>
		public Sprite banner;

		/// <summary> Costs in coins (0: not for coins). </summary>
		public int coins;

		/// <summary> Ids of the IAPs a bundle contains. </summary>
		public string[] bundleContent;

		/// <summary> Already sent out to the game. </summary>
		[HideInInspector]
		public bool notified;

		/// <summary> Hide a bundle as soon as one of its contents is bought. </summary>
		public bool hideIfContentBought;

		/// <summary> Adjust token for a purchase. </summary>
		public string trackingGoogle;

		/// <summary> Adjust token for a purchase with coins. </summary>
		public string trackingGoogleCoins;

		/// <summary> Hours after the first start when the offer shows. </summary>
		public float offerStartHours;

		/// <summary> Hours the offer shows (0: not timed). </summary>
		public float offerDurationHours;

		/// <summary>
		/// Time left for a timed offer.
		/// </summary>
		/// <param name="_time">Time since the first start.</param>
		/// <returns>MinValue when not (or no longer) shown, MaxValue when not timed.</returns>
		public TimeSpan GetTimeLeft(TimeSpan _time) {
			if (this.offerDurationHours <= 0)
				return TimeSpan.MaxValue;
			TimeSpan timeLeft = TimeSpan.FromHours (this.offerStartHours + this.offerDurationHours) - _time;
			if (_time < TimeSpan.FromHours (this.offerStartHours) || timeLeft <= TimeSpan.Zero)
				return TimeSpan.MinValue;
			return timeLeft;
		}

		/// <summary> True if the bundle contains the IAP. </summary>
		public bool Contains(string _id) {
			return this.bundleContent != null && Array.IndexOf (this.bundleContent, _id) >= 0;
		}

		public bool HasIdOrSku(string _id) {
			return this.id == _id || this.skuGoogle == _id;
		}

		/// <summary> Sorts on coin cost, high to low. </summary>
		public static int Compare(IapItem _a, IapItem _b) {
			return _b.coins.CompareTo (_a.coins);
		}
	}
}
