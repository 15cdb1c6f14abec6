// Stand-in for the Google Mobile Ads SDK (not Google's): the two interfaces of its in-app purchase flow. The SDK
// calls the handler with a result; the example or a test does so here.
namespace GoogleMobileAds.Api {
	public interface IInAppPurchaseResult {
		string ProductId { get; }
		void FinishPurchase();
	}

	public interface IInAppPurchaseHandler {
		string AndroidPublicKey { get; }
		void OnInAppPurchaseFinished(IInAppPurchaseResult _result);
		bool IsValidPurchase(string _sku);
	}
}
