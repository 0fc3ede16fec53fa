using UnityEngine;
using UnityEngine.Purchasing;

namespace JALNEDOR
{
    /// <summary>
    /// 商品
    /// </summary>
    public class PurchaseProductParameter
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PurchaseProductParameter(string name, ProductType productType, IDs ids)
		{
			Name = name;
			ProductType = productType;
			IDs = ids;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PurchaseProductParameter(string name, ProductType productType, params string[] productId)
		{
			Name = name;
			ProductType = productType;
			IDs = new IDs();

			var storeName = string.Empty;
            storeName = "GooglePlay";
			
			for (int i = 0, imax = productId.Length; i < imax; i++)
			{
				IDs.Add(productId[i], new string[] { storeName });
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PurchaseProductParameter(string productId, ProductType productType)
		{
			Name = productId;
			ProductType = productType;
			IDs = new IDs();

			var storeName = string.Empty;

            storeName = "GooglePlay";
            
			var ids = new IDs();
			ids.Add(productId, new string[] { storeName });

			IDs = ids;
		}

		/// <summary>
		/// 商品の名前
		/// </summary>
		public string Name { get; private set; }
		/// <summary>
		/// 商品タイプ
		/// </summary>
		public ProductType ProductType { get; private set; }
		/// <summary>
		/// Product
		/// </summary>
		public IDs IDs { get; private set; }
	}
}
