// Stand-in for Unity IAP 1.x (UnityEngine.Purchasing): UnityPurchasing.Initialize, the listener and controller interfaces,
// the purchase results and reasons, and the stand-in store controller. No billing service is reached: initialization
// answers on the next frame with the configured products; a purchase is answered at once, unpaid (OnPurchaseFailed with
// UserCancelled).
//
// TEST-ONLY: StandInStoreController.AnswersPaid (default false) makes InitiatePurchase answer paid instead: ProcessPurchase
// is called with a Google Play shaped receipt. Only a test's own code may set it; nothing in the game or the stubs does.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
	public enum InitializationFailureReason
	{
		NoProductsAvailable,
	}

	public enum PurchaseFailureReason
	{
		ProductUnavailable,
		ExistingPurchasePending,
		UserCancelled,
		DuplicateTransaction,
	}

	public enum PurchaseProcessingResult
	{
		// The purchase is finished: the store may forget it.
		Complete,
		// The purchase waits for IStoreController.ConfirmPendingPurchase.
		Pending,
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}

		public Product purchasedProduct { get; private set; }
	}

	public interface IExtensionProvider { }

	public interface IStoreController
	{
		ProductCollection products { get; }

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

	public static class UnityPurchasing
	{
		// Sets up the store with the configured products and tells the listener on a later frame (as the store answers
		// asynchronously) that it is ready.
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			List<ProductDefinition> definitions = new List<ProductDefinition>(builder.products);
			GameObject connection = new GameObject("IAPStoreConnection");
			Object.DontDestroyOnLoad(connection);
			connection.AddComponent<StoreConnection>().answer = () =>
			{
				if (definitions.Count == 0)
				{
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
					return;
				}
				List<Product> products = new List<Product>();
				foreach (ProductDefinition definition in definitions)
				{
					// The metadata is fixed here, while Unity IAP fills it from the store's
					// product details.
					products.Add(new Product(definition, new ProductMetadata("0", definition.id, 0m)));
				}
				listener.OnInitialized(new StandInStoreController(listener, new ProductCollection(products.ToArray())), new StandInExtensionProvider());
			};
		}
	}

	// The store's answer waiting for the next frame; gone once it has answered.
	internal class StoreConnection : MonoBehaviour
	{
		internal Action answer;

		private void Update()
		{
			Action call = answer;
			answer = null;
			Destroy(gameObject);
			if (call != null) call();
		}
	}

	public class StandInExtensionProvider : IExtensionProvider { }

	public class StandInStoreController : IStoreController
	{
		// TEST-ONLY switch (see the top of this file): false answers every purchase unpaid. Only a test sets it.
		public static bool AnswersPaid { get; set; }

		private static int orderCount;

		private readonly IStoreListener listener;

		// Purchases handed to ProcessPurchase that were answered Pending and not yet confirmed.
		private readonly HashSet<Product> pending = new HashSet<Product>();

		internal StandInStoreController(IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			this.products = products;
		}

		public ProductCollection products { get; private set; }

		public void InitiatePurchase(string productId)
		{
			Product product = products.WithID(productId);
			if (product == null)
			{
				listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
				return;
			}
			if (pending.Contains(product))
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
				return;
			}
			if (!AnswersPaid)
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
				return;
			}
			product.receipt = Receipt(product);
			pending.Add(product);
			if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
			{
				pending.Remove(product);
			}
		}

		public void ConfirmPendingPurchase(Product product)
		{
			pending.Remove(product);
		}

		// The receipt as the store gives it for Google Play: {Store, TransactionID, Payload}, the payload holding the
		// purchase data json (purchaseTime in seconds since 1970) and its signature (empty: the stand-in signs nothing).
		private static string Receipt(Product product)
		{
			orderCount++;
			string token = Guid.NewGuid().ToString("N");
			string json = JsonConvert.SerializeObject(new Dictionary<string, object>
			{
				{ "orderId", "GPA.STANDIN-" + orderCount.ToString("D4") + "-" + token.Substring(0, 8) },
				{ "packageName", Application.identifier },
				{ "productId", product.definition.storeSpecificId },
				{ "purchaseTime", (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() },
				{ "purchaseState", 0 },
				{ "purchaseToken", token },
			});
			string payload = JsonConvert.SerializeObject(new Dictionary<string, string> { { "json", json }, { "signature", string.Empty } });
			return JsonConvert.SerializeObject(new Dictionary<string, string>
			{
				{ "Store", StandardPurchasingModule.StoreName },
				{ "TransactionID", token },
				{ "Payload", payload },
			});
		}
	}
}
