namespace Store
{
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Buy button for one item, either real-money or coins, depending on coinButton.
	/// </summary>
	public class IngameStoreButton : MonoBehaviour {

		/// <summary> Normal CTA button text. </summary>
		public Text text;

		/// <summary> Button for CTA. </summary>
		public Button button;

		/// <summary> IAP or coins button (deprecated if using only coins for the store). </summary>
		public bool coinButton;

		/// <summary> IAP id. </summary>
		[HideInInspector]
		public string id;

		/// <summary> Price as string (only for CTA button). </summary>
		private string price;

		/// <summary> Costs in coins (only for coins button). </summary>
		private int coins;


		#region Unity
		/// <summary> Setup references and variables. </summary>
		private void Awake() {
			this.button.onClick.AddListener (this.OnClick);
		}

		private void OnDestroy () {
			// Removes the listener added in Awake.
			this.button.onClick.RemoveListener (this.OnClick);
		}

		/// <summary> Sends the buy request for this button's IAP. </summary>
		private void OnClick() {
			IngameStore.OnBuy (this.id, this.coinButton);
		}

		private void Update() {
			// visibility of buttons
			if (IngameStore.busy) {
				this.button.interactable = false;
				this.text.text = IngameStoreUI.GetBusyString ();
			} else if (!OnlineTester.online && !this.coinButton) {
				this.button.interactable = false;
				this.text.text = IngameStoreUI.GetOfflineString ();
			} else if (this.coinButton) {
				// A coin button is enabled only while the player can afford it.
				this.button.interactable = IngameStore.coins >= this.coins;
				this.text.text = this.price;
			} else {
				this.button.interactable = true;
				this.text.text = this.price;
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// Initialization for the button.
		/// </summary>
		/// <param name="_id">Id.</param>
		/// <param name="_price">costs.</param>
		public void Init(string _id, string _price, int _coins) {
			this.id = _id;
			this.coins = _coins;
			// A coin button's label is the coin cost, not the price string.
			this.price = coinButton ? _coins.ToString () : _price;
			this.text.text = this.price;
			// A coin button is hidden for items that cost 0 coins.
			this.gameObject.SetActive (!coinButton || coins > 0);
		}

		#endregion
	}
}
