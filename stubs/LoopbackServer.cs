// What the server stand-ins (game, asset host, purchase check) share: an HTTP listener on a free port of 127.0.0.1,
// each request answered on the thread pool by the server's Answer, a form body read into its fields, and an answer
// written whole (one that finds the server stopped is dropped: nobody is left to read it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MonsterLife.Stubs
{
	public abstract class LoopbackServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();

		/// <summary>"http://127.0.0.1:port/", the root the server answers under.</summary>
		protected string Root { get; private set; }

		protected LoopbackServer(string name)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Root = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Root);
			listener.Start();
			new Thread(Serve) { IsBackground = true, Name = name }.Start();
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
				ThreadPool.QueueUserWorkItem(_ =>
				{
					try { Answer(context); }
					catch (Exception) when (!listener.IsListening) { }
				});
			}
		}

		protected abstract void Answer(HttpListenerContext context);

		protected static Dictionary<string, string> ReadForm(HttpListenerRequest request)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			string text;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();
			foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				form[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			return form;
		}

		protected void Reply(HttpListenerContext context, int code, string contentType, string body)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			try
			{
				context.Response.StatusCode = code;
				context.Response.ContentType = contentType;
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception) when (!listener.IsListening)
			{
			}
		}
	}
}
