/*
 * Counts available products whose stored amount is zero, and while enabled calls the inherited
 * counter update every two seconds.
 */
using UnityEngine;
using System.Collections;

public class ShopReadCounter : ReadCounter {
	
	void OnEnable () {
		// Stopping first keeps a repeated enable from running two refresh loops at once.
		StopAllCoroutines ();
		StartCoroutine (SelfUpdate ());
	}
	
	void OnDisable () {
		StopAllCoroutines ();
	}
	
	protected override int GetCount () {
		int count = 0;
		ItemStore store = (ItemStore)FindObjectOfType (typeof(ItemStore));
		var products = store.GetAvailableProductsWithoutValidation ();
		for (int i = 0; i < products.Count; i++) {
			int amount = store.GetProductAmount (products [i].ProductId);
			if (amount == 0) {
				count++;
			}
		}
		return count;
	}
	
	IEnumerator SelfUpdate () {
		while (true) {
			UpdateCounterValue ();
			yield return new WaitForSeconds (2.0f);
		}
	}
}
