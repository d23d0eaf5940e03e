/*
 * Wraps Unity IAP for one non-consumable product that turns off ads. Initialize registers the
 * product and starts UnityPurchasing with this object as the listener. OnInitialized checks for a
 * receipt, and both it and OnInitializeFailed pass the result to SetupDataManager, which stores
 * HasPro, loads ads when it is false and raises onProInfo. ProcessPurchase does the same for a new
 * purchase, destroying the ads first.
 */
using System;

using UnityEngine;
using UnityEngine.Purchasing;

using GoogleMobileAds;

public class IABHandler : Singleton<IABHandler>, IStoreListener {
	public static string kProductIDPro = "pro_pack1";

	private bool initialized;
	public bool Initialized {
		get {
			return initialized;
		}
	}

	/// <summary>
	/// Static, so the controller and extensions set in OnInitialized are shared by every IABHandler
	/// instance.
	/// </summary>
	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;


	public event Action<bool> onSubscriptionPurchase;

	public event Action<bool> onProInfo;

	public void Initialize() {
		// After a successful start, repeat calls only re-send the current pro state and do not
		// start the store again.
		if (this.Initialized) {
			if (this.onProInfo != null) {
				this.onProInfo(DataManager.Instance.HasPro);
			}
			return;
		}
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		builder.AddProduct(IABHandler.kProductIDPro, ProductType.NonConsumable);


		UnityPurchasing.Initialize(this, builder);
	}

	public void BuyPro() {
		BuyProductID(kProductIDPro);
	}

	private void BuyProductID(string productId) {
		if (this.Initialized) {
			Product product = m_StoreController.products.WithID(productId);

			if (product != null && product.availableToPurchase) {
				m_StoreController.InitiatePurchase(product);
			} else {
			}

		} else {
		}
	}

	public void RestorePurchases() {
		if (!this.Initialized) {
			return;
		}

		// Restore runs only on Apple platforms, and restored products reach the app through
		// ProcessPurchase.
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.OSXPlayer) {
			IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions((bool result) => {
				});
		} else {
		}
	}

	#region IStoreListener implementation
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;

		Product productPro = m_StoreController.products.WithID (kProductIDPro);

		bool purchasedPro = productPro != null && productPro.hasReceipt;

		SetupDataManager (purchasedPro);

		// Initialized becomes true only here, so BuyPro and RestorePurchases do nothing until the
		// store has started.
		if (m_StoreController != null && m_StoreExtensionProvider != null) {
			initialized = true;
		}
	}

	public void OnInitializeFailed(InitializationFailureReason error) {
		this.SetupDataManager (false);
	}

	public void SetupDataManager(bool hasPro) {
		DataManager.Instance.HasPro = hasPro;
		if (!DataManager.Instance.HasPro)  {
			AdManager.Instance.LoadAds();
		}
		if (this.onProInfo != null) {
			this.onProInfo(DataManager.Instance.HasPro);
		}
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
		bool isPro = String.Equals(args.purchasedProduct.definition.id, kProductIDPro, StringComparison.Ordinal);

		if (isPro) {
			AdManager.Instance.clearAllAds ();
		}

			if (isPro) {
				if (!DataManager.Instance.HasPro) {
					DataManager.Instance.HasPro = true;
				}

				if (this.onProInfo != null) {
					this.onProInfo(DataManager.Instance.HasPro);
				}
			}

		// Complete tells the store the purchase is finished, so it is not delivered again.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
	}

    public void CheckShowInterstitial()
    {
        if (!DataManager.Instance.HasPro)
        {
            AdManager.Instance.ShowInterstitial();
        }
    }
    #endregion
}
