// Stand-in for Unity IAP (UnityEngine.Purchasing): answers unpaid. Initialization hands back the configured products, every purchase fails with PurchasingUnavailable; only a test's own TestApprovePurchase call delivers one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum AppStore { NotSpecified, GooglePlay }
	public enum ProductType { Consumable }
	public enum InitializationFailureReason { PurchasingUnavailable }
	public enum PurchaseFailureReason { PurchasingUnavailable, SignatureInvalid }
	public enum PurchaseProcessingResult { Complete }

	public interface IPurchasingModule { }
	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() { return _instance; }

		// No store is reachable here.
		public AppStore appStore { get { return AppStore.NotSpecified; } }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

		/// <summary>
		/// The modules are ignored here; Unity IAP uses them to pick the store that serves the
		/// products.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		/// <summary>
		/// The product type is not stored here; Unity IAP keeps it with the definition.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			definitions.RemoveAll(d => d.id == id);
			definitions.Add(new ProductDefinition(id));
			return this;
		}
	}

	public class ProductDefinition
	{
		internal ProductDefinition(string id) { this.id = id; storeSpecificId = id; }

		public string id { get; }
		public string storeSpecificId { get; }
	}

	// Nothing is known from a store: no price, no texts.
	public class ProductMetadata
	{
		public decimal localizedPrice { get { return 0m; } }
		public string localizedPriceString { get { return ""; } }
		public string localizedTitle { get { return ""; } }
		public string localizedDescription { get { return ""; } }
		public string isoCurrencyCode { get { return ""; } }
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata(); }

		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		// Offered, so that a purchase attempt reaches the store and is refused there.
		public bool availableToPurchase { get { return true; } }
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		readonly Product[] _all;

		internal ProductCollection(IEnumerable<ProductDefinition> definitions) { _all = definitions.Select(d => new Product(d)).ToArray(); }

		public Product[] all { get { return _all; } }

		public Product WithID(string id) { return _all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

		public Product purchasedProduct { get; }
	}

	public abstract class UnityPurchasing
	{
		static IStoreListener _listener;
		static OfflineStore _store;
		static int _testPurchases;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			_listener = listener;
			_store = new OfflineStore(listener, new ProductCollection(builder.definitions));
			// OnInitialized runs inside Initialize, before it returns; Unity IAP calls it later,
			// once the store has answered.
			listener.OnInitialized(_store, _store);
		}

		// Test hook only (nothing in the game or host calls it): delivers a purchase of the product to the
		// listener with a receipt no store signed, so the game's own receipt check still decides.
		public static PurchaseProcessingResult? TestApprovePurchase(string productId)
		{
			var product = _store == null ? null : _store.products.WithID(productId);
			if (product == null)
				return null;
			product.receipt = "{\"Store\":\"TestStore\",\"TransactionID\":\"test-" + (++_testPurchases) + "\",\"Payload\":\"\"}";
			return _listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		class OfflineStore : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener _listener;

			public OfflineStore(IStoreListener listener, ProductCollection products) { _listener = listener; this.products = products; }

			public ProductCollection products { get; }

			public void InitiatePurchase(Product product)
			{
				_listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
			}

			public void InitiatePurchase(string productId)
			{
				var product = products.WithID(productId);
				if (product != null)
					InitiatePurchase(product);
			}

			/// <summary>
			/// This does nothing here; in Unity IAP this call finishes a purchase left pending.
			/// </summary>
			public void ConfirmPendingPurchase(Product product) { }

			public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }

			/// <summary>
			/// This reports failure at once, where Unity IAP first asks the Apple store to restore
			/// earlier purchases.
			/// </summary>
			public void RestoreTransactions(Action<bool> callback) { if (callback != null) callback(false); }
		}
	}
}
