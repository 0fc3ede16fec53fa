// Stand-in for the purchase check server (PurchaseManager.CheckPurchaseUrl; a billing back end is not rebuilt): a plain
// HTTP server on 127.0.0.1 that takes the receipt form JALNEDOR.PurchaseJsonController posts after a paid purchase
// (generateId, productId, orderId, purchaseToken, ...), has the game server stand-in credit the product's jewels to the
// user, and answers {"status": true} or {"status": false} (unknown user or product, no order id, or an order already counted).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MonsterLife.Stubs
{
	public sealed class PurchaseServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly GameServer gameServer;

		/// <summary>The check URL to give the client (the MONSTERLIFE_PURCHASE_SERVER setting).</summary>
		public string Url { get; private set; }

		/// <summary>The receipt forms received, in order.</summary>
		public List<Dictionary<string, string>> Receipts { get; } = new List<Dictionary<string, string>>();

		public PurchaseServer(GameServer gameServer)
		{
			this.gameServer = gameServer;
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			Url = "http://127.0.0.1:" + port + "/MonsterLifePurchaseWeb/rest/PurchaseServer/purchase";
			listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "PurchaseServer" }.Start();
		}

		public void Dispose()
		{
			listener.Close();
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		private void Answer(HttpListenerContext context)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			string text;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();
			foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				form[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			lock (Receipts) Receipts.Add(form);
			form.TryGetValue("generateId", out string generateId);
			form.TryGetValue("productId", out string productId);
			form.TryGetValue("orderId", out string orderId);
			bool credited = gameServer.CreditPurchase(generateId, productId, orderId);
			byte[] bytes = Encoding.UTF8.GetBytes("{\"status\":" + (credited ? "true" : "false") + "}");
			context.Response.ContentType = "application/json; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}
}
