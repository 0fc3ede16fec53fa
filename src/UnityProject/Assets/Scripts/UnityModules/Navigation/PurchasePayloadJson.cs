using UnityEngine;
using System;

namespace JALNEDOR
{
	/// <summary>
	/// json
	/// </summary>
	[Serializable]
	public class PurchasePayloadJson
	{
		/// <summary>
		/// 購入id
		/// </summary>
		public string orderId;

		/// <summary>
		/// パッケージ名
		/// </summary>
		public string packageName;

		/// <summary>
		/// プロダクトid
		/// </summary>
		public string productId;

		/// <summary>
		/// 購入時刻
		/// </summary>
		public int purchaseTime;

		/// <summary>
		/// Kept as a raw int with no named states in this class; it is 0 until assigned.
		/// </summary>
		public int purchaseState;

		/// <summary>
		/// トークン
		/// </summary>
		public string purchaseToken;
	}
}
