using UnityEngine;
using System;

namespace JALNEDOR
{
	/// <summary>
	/// kvp["Payload"]をシリアライズしたやつだー
	/// </summary>
	[Serializable]
	public class PurchasePayload
	{
		public string json;
		public string signature;

		/// <summary>
		/// Json
		/// </summary>
		public PurchasePayloadJson JsonDeserialize
		{
			get
			{
				if (_purchasePayloadJson == null)
				{
                    _purchasePayloadJson = JsonUtility.FromJson<PurchasePayloadJson>(json);
				}
				return _purchasePayloadJson;
			}
		}
		private PurchasePayloadJson _purchasePayloadJson;
	}
}
