// Stand-in for Unity IAP 1.x (UnityEngine.Purchasing): the store module and the configuration built before
// UnityPurchasing.Initialize - StandardPurchasingModule, IStoreConfiguration, IGooglePlayConfiguration, ConfigurationBuilder.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public interface IStoreConfiguration { }

	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		// The app's licence key (base64 RSA public key) that purchase signatures are checked against.
		void SetPublicKey(string key);
	}

	// The platform's store: this stand-in always stands for Google Play.
	public class StandardPurchasingModule
	{
		private class GooglePlayConfiguration : IGooglePlayConfiguration
		{
			internal string publicKey;

			public void SetPublicKey(string key) { publicKey = key; }
		}

		// The store name that IDs map product ids to.
		internal const string StoreName = "GooglePlay";

		private readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();

		private StandardPurchasingModule() { }

		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}

		internal T Configuration<T>() where T : IStoreConfiguration
		{
			if (googlePlay is T found) return found;
			throw new ArgumentException("Unknown store configuration: " + typeof(T).Name);
		}
	}

	public class ConfigurationBuilder
	{
		private readonly StandardPurchasingModule module;

		private ConfigurationBuilder(StandardPurchasingModule module)
		{
			this.module = module;
		}

		// The products added so far.
		internal List<ProductDefinition> products { get; } = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder(module);
		}

		public T Configure<T>() where T : IStoreConfiguration
		{
			return module.Configuration<T>();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string storeSpecificId = storeIDs != null ? storeIDs.IdFor(StandardPurchasingModule.StoreName) : null;
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id, storeSpecificId ?? id, type));
			return this;
		}
	}
}
