/*
 * Routes in-app purchase callbacks to the in-game store, which supplies the public key, credits
 * finished purchases and accepts only known items whose amount is zero.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class AdmobPurchaseHandler : IInAppPurchaseHandler {
	public string AndroidPublicKey {
		get {
			return Store.IngameStore.PublicKey;
		}
	}

	public void OnInAppPurchaseFinished(IInAppPurchaseResult result) {
		Store.IngameStore.OnBuy(result.ProductId);
		
		result.FinishPurchase();
	}
	
	public bool IsValidPurchase(string sku) {
		Store.IapItem item = Store.IngameStore.GetItem(sku);
		return item != null && item.amount == 0;
	}
}
