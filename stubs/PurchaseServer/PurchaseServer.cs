// Stand-in for the purchase check server (PurchaseManager.CheckPurchaseUrl; a billing back end is not rebuilt): a plain
// HTTP server on 127.0.0.1 that takes the receipt form JALNEDOR.PurchaseJsonController posts after a paid purchase
// (generateId, productId, orderId, purchaseToken, ...), has the game server stand-in credit the product's jewels to the
// user, and answers {"status": true} or {"status": false} (unknown user or product, no order id, or an order already counted).
using System;
using System.Collections.Generic;
using System.Net;

namespace MonsterLife.Stubs
{
	public sealed class PurchaseServer : LoopbackServer
	{
		private readonly GameServer gameServer;

		/// <summary>The check URL to give the client (the MONSTERLIFE_PURCHASE_SERVER setting).</summary>
		public string Url { get { return Root + "MonsterLifePurchaseWeb/rest/PurchaseServer/purchase"; } }

		/// <summary>The receipt forms received, in order.</summary>
		public List<Dictionary<string, string>> Receipts { get; } = new List<Dictionary<string, string>>();

		public PurchaseServer(GameServer gameServer) : base("PurchaseServer")
		{
			this.gameServer = gameServer;
		}

		protected override void Answer(HttpListenerContext context)
		{
			Dictionary<string, string> form = ReadForm(context.Request);
			lock (Receipts) Receipts.Add(form);
			form.TryGetValue("generateId", out string generateId);
			form.TryGetValue("productId", out string productId);
			form.TryGetValue("orderId", out string orderId);
			bool credited = gameServer.CreditPurchase(generateId, productId, orderId);
			Reply(context, 200, "application/json; charset=utf-8", "{\"status\":" + (credited ? "true" : "false") + "}");
		}
	}
}
