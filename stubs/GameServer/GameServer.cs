// Stand-in for the game's server (a game server is not rebuilt): a plain HTTP server on 127.0.0.1 that keeps
// the game's tables in memory, seeded from GameServerData.json beside it, and answers each product the client
// posts to <base>/MonsterLifeWeb/rest/server/main/<author>/<product> (form fields generateId, int01.., string01..,
// double01..) with the JSON the client reads: status, serverDatetime, the user's tblUserDto, and the product's data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MonsterLife.Stubs
{
	public sealed partial class GameServer : LoopbackServer
	{
		private readonly JObject master;
		private readonly JObject newUser;
		private readonly Dictionary<string, JObject> users = new Dictionary<string, JObject>();
		private readonly Dictionary<string, Func<Request, JObject>> products = new Dictionary<string, Func<Request, JObject>>();
		private readonly Random random = new Random();

		/// <summary>The base URL to give the client (the MONSTERLIFE_SERVER setting).</summary>
		public string Url { get { return Root; } }

		/// <summary>The products asked for, in order, as "Author/Product".</summary>
		public List<string> Calls { get; } = new List<string>();

		/// <summary>The clock the server answers with; now unless a test sets it.</summary>
		public Func<DateTime> Now = () => DateTime.Now;

		/// <summary>Products named here answer with an HTTP error (a test's way to make a call fail).</summary>
		public HashSet<string> Failing { get; } = new HashSet<string>();

		public GameServer(string dataFile = null) : base("GameServer")
		{
			JObject data = JObject.Parse(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "GameServerData.json")));
			master = (JObject)data["master"];
			newUser = (JObject)data["newUser"];
			RegisterProducts();
		}

		// Each area of the game registers its products in its own GameServer.<Area>.cs.
		partial void RegisterMasterProducts();
		partial void RegisterCityProducts();
		partial void RegisterHomeProducts();
		partial void RegisterUnitProducts();
		partial void RegisterShopProducts();
		partial void RegisterQuestProducts();
		partial void RegisterHorPvpProducts();

		private void RegisterProducts()
		{
			RegisterUserProducts();
			RegisterMasterProducts();
			RegisterCityProducts();
			RegisterHomeProducts();
			RegisterUnitProducts();
			RegisterShopProducts();
			RegisterQuestProducts();
			RegisterHorPvpProducts();
		}

		protected override void Answer(HttpListenerContext context)
		{
			string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
			string product = path[path.Length - 1];
			string call = path.Length > 1 ? path[path.Length - 2] + "/" + product : product;
			Request request = new Request(ReadForm(context.Request));
			int code = 200;
			string body;
			lock (this)
			{
				Calls.Add(call);
				if (Failing.Contains(product) || Failing.Contains(call) || !products.TryGetValue(product, out Func<Request, JObject> handler))
				{
					code = Failing.Contains(product) || Failing.Contains(call) ? 500 : 404;
					body = "{}";
				}
				else
				{
					JObject result;
					try
					{
						request.User = request.GenerateId != null && users.TryGetValue(request.GenerateId, out JObject user) ? user : null;
						result = handler(request) ?? new JObject();
						if (result["status"] == null) result["status"] = true;
						TutorialStep(request.User, product, result);
					}
					catch (RefusedException e)
					{
						result = new JObject { ["status"] = false, ["errorId"] = e.ErrorId, ["errorText"] = e.Message };
					}
					catch (Exception e)
					{
						// A fault of the stand-in answers as a server error does, so the client shows its failure at once.
						Console.Error.WriteLine("GameServer " + call + ": " + e);
						result = new JObject { ["status"] = false, ["errorId"] = "E500", ["errorText"] = e.Message };
					}
					result["eof"] = true;
					result["serverDatetime"] = Now();
					if (request.User != null && result["tblUserDto"] == null) result["tblUserDto"] = request.User["tblUser"].DeepClone();
					if (result["mstFlagDto"] == null && MstFlag() != null) result["mstFlagDto"] = MstFlag();
					body = result.ToString(Formatting.None);
				}
			}
			Reply(context, code, "application/json; charset=utf-8", body);
		}

		/// <summary>A user's tables (a test may read or change them).</summary>
		public JObject UserTables(string generateId)
		{
			lock (this) return users.TryGetValue(generateId, out JObject user) ? user : null;
		}

		/// <summary>A master table by name (for example "mstUser").</summary>
		private JArray Master(string name) { return (JArray)master[name]; }

		/// <summary>One product's request: the form fields the client sent and the user they belong to.</summary>
		public sealed class Request
		{
			private readonly Dictionary<string, string> form;

			internal Request(Dictionary<string, string> form) { this.form = form; }

			public string GenerateId { get { return form.TryGetValue("generateId", out string id) && id.Length > 0 ? id : null; } }

			public JObject User { get; internal set; }

			public int? Int(int number) { return form.TryGetValue("int" + number.ToString("00"), out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : null; }

			public string String(int number) { return form.TryGetValue("string" + number.ToString("00"), out string v) ? v : null; }

			public double? Double(int number) { return form.TryGetValue("double" + number.ToString("00"), out string v) ? double.Parse(v, CultureInfo.InvariantCulture) : null; }
		}

		/// <summary>Thrown by a product to answer status false (the client shows its failure).</summary>
		public sealed class RefusedException : Exception
		{
			public RefusedException(string errorId, string message) : base(message) { ErrorId = errorId; }
			public string ErrorId { get; private set; }
		}

		private static JObject UserOf(Request request)
		{
			if (request.User == null) throw new RefusedException("E001", "unknown user");
			return request.User;
		}
	}
}
