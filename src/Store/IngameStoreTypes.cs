namespace Store
{
	/// <summary> State of an IAP in the store. </summary>
	public enum IapState { undef, available, purchased, hidden }

	/// <summary> Normal IAP or bundle/special offer. </summary>
	public enum IapType { iap, bundle }

	/// <summary> Store used in the editor. </summary>
	public enum IapEditorPlatform { google }

	/// <summary> Fired with the IAP id when the player has received an IAP. </summary>
	public delegate void IngameStorePurchaseDelegate(string _id);

	/// <summary> Locks (true) or unlocks the game's input. </summary>
	public delegate void IngameStoreLockFocusDelegate(bool _lock);

	/// <summary> Shows (true) or hides the store. </summary>
	public delegate void IngameStoreVisibilityDelegate(bool _visible);

	/// <summary> Returns the game's text for a localization id. </summary>
	public delegate string LocaDelegate(string _id);

	/// <summary>
	/// Details of a product as the billing service reports them.
	/// </summary>
	public class SkuDetails {
		public string id;
		public string title;
		public string description;
		public string price;
		public decimal priceValue;
		public IapState state;

		public SkuDetails(string _id, string _title, string _description, string _price, decimal _priceValue, IapState _state) {
			this.id = _id;
			this.title = _title;
			this.description = _description;
			this.price = _price;
			this.priceValue = _priceValue;
			this.state = _state;
		}
	}
}
