// Stand-in for Unity IAP: a store that initializes at once and never takes a payment; only a test may approve a purchase.
using System;
using System.Collections.Generic;

using UnityEngine;

namespace UnityEngine.Purchasing {
	public enum ProductType {
		NonConsumable
	}

	public enum PurchaseProcessingResult {
		Complete
	}

	public enum InitializationFailureReason {
		PurchasingUnavailable
	}

	public enum PurchaseFailureReason {
		PaymentDeclined
	}

	public interface IPurchasingModule {
	}

	public class StandardPurchasingModule : IPurchasingModule {
		private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		private StandardPurchasingModule() { }

		public static StandardPurchasingModule Instance() {
			return instance;
		}
	}

	public class ConfigurationBuilder {
		internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

		private ConfigurationBuilder() { }

		public static ConfigurationBuilder Instance(IPurchasingModule module) {
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type) {
			Products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition {
		public string id { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, ProductType type) {
			this.id = id;
			this.type = type;
		}
	}

	public class Product {
		public ProductDefinition definition { get; private set; }
		public bool availableToPurchase { get; private set; }
		public string receipt { get; internal set; }

		public bool hasReceipt {
			get {
				return !string.IsNullOrEmpty(receipt);
			}
		}

		internal Product(ProductDefinition definition) {
			this.definition = definition;
			// Every product is available here, with no receipt until a test approves it; Unity IAP
			// takes both from the store.
			availableToPurchase = true;
		}
	}

	public class ProductCollection {
		public Product[] all { get; private set; }

		internal ProductCollection(Product[] all) {
			this.all = all;
		}

		public Product WithID(string id) {
			foreach (Product product in all) {
				if (product.definition.id == id) {
					return product;
				}
			}
			return null;
		}
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product purchasedProduct) {
			this.purchasedProduct = purchasedProduct;
		}
	}

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension {
	}

	public interface IAppleExtensions : IStoreExtension {
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider {
		T GetExtension<T>() where T : IStoreExtension;
	}

	public static class UnityPurchasing {
		private static UnpaidStore lastStore;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			List<Product> products = new List<Product>();
			List<string> ids = new List<string>();
			foreach (ProductDefinition definition in builder.Products) {
				products.Add(new Product(definition));
				ids.Add(definition.id);
			}
			lastStore = new UnpaidStore(listener, new ProductCollection(products.ToArray()));
			Driver.Print("[store] initialized: " + string.Join(", ", ids));
			// Calls OnInitialized before Initialize returns and never OnInitializeFailed; Unity
			// IAP initializes asynchronously and can fail.
			listener.OnInitialized(lastStore, lastStore);
		}

		// Test hook: the only way this store ever accepts a purchase.
		public static void ApprovePurchaseForTest(string productId) {
			Product product = lastStore == null ? null : lastStore.products.WithID(productId);
			if (product == null) {
				throw new InvalidOperationException("[store] no initialized product " + productId);
			}
			product.receipt = "test-receipt:" + productId;
			Driver.Print("[store] purchase of " + productId + ": accepted (test)");
			lastStore.Listener.ProcessPurchase(new PurchaseEventArgs(product));
		}
	}

	// Controller, extension provider and Apple extensions in one: nothing is ever paid.
	internal class UnpaidStore : IStoreController, IExtensionProvider, IAppleExtensions {
		internal readonly IStoreListener Listener;

		public ProductCollection products { get; private set; }

		internal UnpaidStore(IStoreListener listener, ProductCollection products) {
			Listener = listener;
			this.products = products;
		}

		public void InitiatePurchase(Product product) {
			Driver.Print("[store] purchase of " + product.definition.id + ": not paid");
			// Every purchase is declined here with no store shown; Unity IAP opens the store's
			// payment flow and reports its outcome.
			Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
		}

		public T GetExtension<T>() where T : IStoreExtension {
			if (this is T) {
				return (T)(object)this;
			}
			return default(T);
		}

		public void RestoreTransactions(Action<bool> callback) {
			Driver.Print("[store] restore: nothing to restore");
			if (callback != null) {
				// Always reports false here; in Unity IAP the flag tells whether the restore
				// request succeeded.
				callback(false);
			}
		}
	}
}
