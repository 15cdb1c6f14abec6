// Stand-in for Unity IAP, the billing service (not Unity's): it initializes on the next frame with the products the
// builder added and the catalog its caller set (BillingHost.SetProduct), answers every purchase unpaid and owns
// nothing, unless a test's own call (BillingHost.Pay, BillingHost.Own) makes it pay or hold a receipt; restore reports
// what it holds. BillingHost.failInitialization makes initialization fail.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
	public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }

	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public interface IPurchasingModule {
	}

	public interface IStoreExtension {
	}

	public interface IStoreConfiguration {
	}

	public interface IGooglePlayConfiguration : IStoreConfiguration {
		void SetPublicKey(string _key);
	}

	public interface IAppleExtensions : IStoreExtension {
		void RegisterPurchaseDeferredListener(Action<Product> _callback);
		void RestoreTransactions(Action<bool> _callback);
	}

	public interface IExtensionProvider {
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(string _productId);
	}

	public interface IStoreListener {
		void OnInitialized(IStoreController _controller, IExtensionProvider _extensions);
		void OnInitializeFailed(InitializationFailureReason _error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _e);
		void OnPurchaseFailed(Product _item, PurchaseFailureReason _reason);
	}

	public class StandardPurchasingModule : IPurchasingModule {
		private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public FakeStoreUIMode useFakeStoreUIMode { get; set; }

		public static StandardPurchasingModule Instance() {
			return instance;
		}
	}

	/// <summary> The product's id in each store. </summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>> {
		private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

		public void Add(string _id, params string[] _stores) {
			foreach (string store in _stores) {
				ids[store] = _id;
			}
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() {
			return ids.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return ids.GetEnumerator();
		}
	}

	public class ConfigurationBuilder : IGooglePlayConfiguration {
		internal readonly List<string> productIds = new List<string>();

		public static ConfigurationBuilder Instance(IPurchasingModule _module) {
			return new ConfigurationBuilder();
		}

		public T Configure<T>() where T : IStoreConfiguration {
			return (T)(object)this;
		}

		void IGooglePlayConfiguration.SetPublicKey(string _key) {
		}

		/// <summary>
		/// The product type and store IDs are dropped in this stub; Unity IAP keeps them in the
		/// product's definition.
		/// </summary>
		public ConfigurationBuilder AddProduct(string _id, ProductType _type, IDs _storeIDs) {
			productIds.Add(_id);
			return this;
		}
	}

	public class ProductDefinition {
		public string id { get; internal set; }
	}

	public class ProductMetadata {
		public string localizedPriceString { get; internal set; }
		public string localizedTitle { get; internal set; }
		public string localizedDescription { get; internal set; }
		public decimal localizedPrice { get; internal set; }
	}

	public class Product {
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		public bool availableToPurchase { get; internal set; }
		public string receipt { get; internal set; }
	}

	public class ProductCollection {
		public Product[] all { get; internal set; }
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct { get; internal set; }
	}

	public static class UnityPurchasing {
		public static void Initialize(IStoreListener _listener, ConfigurationBuilder _builder) {
			EngineHost.Later(delegate {
				if (BillingHost.failInitialization.HasValue) {
					_listener.OnInitializeFailed(BillingHost.failInitialization.Value);
				} else {
					BillingStore store = new BillingStore(_listener, _builder.productIds);
					_listener.OnInitialized(store, store);
				}
			});
		}
	}

	internal class BillingStore : IStoreController, IExtensionProvider, IAppleExtensions {
		private readonly IStoreListener listener;

		public ProductCollection products { get; private set; }

		internal BillingStore(IStoreListener _listener, List<string> _ids) {
			listener = _listener;
			products = new ProductCollection { all = _ids.ConvertAll(delegate (string id) {
				ProductMetadata metadata;
				bool listed = BillingHost.catalog.TryGetValue(id, out metadata);
				return new Product { definition = new ProductDefinition { id = id }, metadata = listed ? metadata : new ProductMetadata(), availableToPurchase = listed };
			}).ToArray() };
			RestoreReceipts();
		}

		private void RestoreReceipts() {
			foreach (Product product in products.all) {
				product.receipt = BillingHost.owned.Contains(product.definition.id) ? "stand-in receipt: " + product.definition.id : null;
			}
		}

		public void InitiatePurchase(string _productId) {
			Product product = Array.Find(products.all, p => p.definition.id == _productId);
			EngineHost.Later(delegate {
				if (BillingHost.paid.Remove(_productId)) {
					BillingHost.owned.Add(_productId);
					RestoreReceipts();
					// The Complete or Pending result is ignored in this stub; Unity IAP keeps a
					// Pending purchase open and delivers it again until it is confirmed.
					listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				} else {
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				}
			});
		}

		public T GetExtension<T>() where T : IStoreExtension {
			return this is T ? (T)(object)this : default(T);
		}

		/// <summary>
		/// Empty in this stub, so the callback is never called; Unity IAP calls it when an Apple
		/// purchase is deferred for approval.
		/// </summary>
		public void RegisterPurchaseDeferredListener(Action<Product> _callback) {
		}

		public void RestoreTransactions(Action<bool> _callback) {
			EngineHost.Later(delegate {
				// This stub only refreshes receipts and reports success; Unity IAP on Apple also
				// sends each restored purchase through ProcessPurchase.
				RestoreReceipts();
				_callback(true);
			});
		}
	}

	/// <summary> Host-only: the catalog, and what a test's own call makes the billing service pay or hold. </summary>
	public static class BillingHost {
		internal static readonly Dictionary<string, ProductMetadata> catalog = new Dictionary<string, ProductMetadata>();
		internal static readonly HashSet<string> owned = new HashSet<string>();
		internal static readonly HashSet<string> paid = new HashSet<string>();

		public static InitializationFailureReason? failInitialization;

		public static void SetProduct(string _id, string _title, string _description, string _priceString, decimal _price) {
			catalog[_id] = new ProductMetadata { localizedTitle = _title, localizedDescription = _description, localizedPriceString = _priceString, localizedPrice = _price };
		}

		/// <summary> Test only: the next purchase of the product is paid. </summary>
		public static void Pay(string _id) {
			paid.Add(_id);
		}

		/// <summary> Test only: the billing service holds a receipt for the product. </summary>
		public static void Own(string _id) {
			owned.Add(_id);
		}

		internal static void Reset() {
			catalog.Clear();
			owned.Clear();
			paid.Clear();
			failInitialization = null;
		}
	}
}
