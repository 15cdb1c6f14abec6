namespace Store
{
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// IngameStoreEntry for list of IAPs.
	/// </summary>
	public class IngameStoreEntry : MonoBehaviour {
		/// <summary> Image for IAP. </summary>
		public Image picture;

		/// <summary> Text for IAP. </summary>
		public Text description;

		/// <summary> Buy button for IAP. </summary>
		public IngameStoreButton button;

		/// <summary> Buy coins button for IAP. </summary>
		public IngameStoreButton btnCoins;

		/// <summary> Check mark. </summary>
		public Image check;

		#region Unity
		private void Start() {
		}

		private void Update() {
		}
		#endregion

		#region public methods
		/// <summary>
		/// Initialization for the entry.
		/// Overwrites picture even if _icon is null.
		/// </summary>
		/// <param name="_id">Id.</param>
		/// <param name="_icon">Icon.</param>
		/// <param name="_price">Price.</param>
		/// <param name="_coins">Costs in coins.</param>
		/// <param name="_description">Description.</param>
		/// <param name="_bought">If set to <c>true</c> has bought flag.</param>
		public void Init(string _id, Sprite _icon, string _price, int _coins, string _description, bool _bought) {
			this.picture.sprite = _icon;
			this.description.text = _description;
			if (this.button != null)
				this.button.gameObject.SetActive (!_bought);
			if (this.btnCoins != null)
				this.btnCoins.gameObject.SetActive (!_bought);
			if (this.check != null)
				this.check.gameObject.SetActive (_bought);
			// Buttons of a bought entry are not re-initialized and keep their previous id and
			// label.
			if (!_bought) {
				if (this.button != null)
					this.button.Init (_id, _price, 0);
				if (this.btnCoins != null)
					this.btnCoins.Init (_id, _price, _coins);
			}
		}

		/// <summary> Public getter/setter for IAP id. </summary>
		public string id { get { return this.button != null ? this.button.GetComponent<IngameStoreButton> ().id : string.Empty; } set { if (this.button != null) this.button.GetComponent<IngameStoreButton> ().id = value; } }
		#endregion
	}
}
