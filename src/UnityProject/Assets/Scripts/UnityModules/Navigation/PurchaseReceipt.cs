using UnityEngine;
using System;

namespace JALNEDOR
{
    [Serializable]
	public class PurchaseReceipt
	{
		public string Store;
		public string TransactionID;
		public string Payload;

		public PurchaseReceipt(string receipt)
		{
			Receipt = receipt;

            var receiptDeserialize = JsonUtility.FromJson<PurchaseReceipt>(Receipt);

			Store = receiptDeserialize.Store;
			TransactionID = receiptDeserialize.TransactionID;
			Payload = receiptDeserialize.Payload;
            PayloadDeserialize = JsonUtility.FromJson<PurchasePayload>(Payload);
		}

		public string Receipt { get; private set; }

		public PurchasePayload PayloadDeserialize { get; private set; }
	}
}
