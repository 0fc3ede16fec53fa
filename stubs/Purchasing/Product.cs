// Stand-in for Unity IAP 1.x (UnityEngine.Purchasing): the product types - ProductType, IDs, ProductDefinition,
// ProductMetadata, Product, ProductCollection.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription,
	}

	// A product's id in each store: store name -> store-specific id.
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		private readonly Dictionary<string, string> storeIds = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores) storeIds[store] = id;
		}

		internal string IdFor(string store)
		{
			string id;
			return storeIds.TryGetValue(store, out id) ? id : null;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return storeIds.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}

		// The id the game uses for the product.
		public string id { get; private set; }

		// The id the store uses for the product.
		public string storeSpecificId { get; private set; }

		public ProductType type { get; private set; }
	}

	// What the store says about a product. The stand-in store has no price list: price 0, description the product id.
	public class ProductMetadata
	{
		public ProductMetadata(string priceString, string description, decimal price)
		{
			localizedPriceString = priceString;
			localizedDescription = description;
			localizedPrice = price;
		}

		public string localizedPriceString { get; private set; }

		public string localizedDescription { get; private set; }

		public decimal localizedPrice { get; private set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
			availableToPurchase = true;
		}

		public ProductDefinition definition { get; private set; }

		public ProductMetadata metadata { get; private set; }

		public bool availableToPurchase { get; private set; }

		// The store's receipt (JSON) of the last purchase of this product; null before one.
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] products)
		{
			all = products;
		}

		public Product[] all { get; private set; }

		// The product with this id or store-specific id, or null.
		public Product WithID(string id)
		{
			foreach (Product product in all)
			{
				if (product.definition.id == id || product.definition.storeSpecificId == id) return product;
			}
			return null;
		}
	}
}
