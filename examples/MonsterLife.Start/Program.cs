// Starts the game as the player would: the game server and asset host stand-ins on 127.0.0.1, the scenes, then frames
// at 30 per second until the given seconds have passed (default 20), printing each scene change and each call to
// the servers. On the title screen it taps start and, for a new user, the language (--english for English); --test
// stage|catalog|deck opens that test screen once the City is entered.
using System;
using System.Linq;
using System.Threading;
using MonsterLife.Stubs;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MonsterLife.Start
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			float seconds = args.Length > 0 && float.TryParse(args[0], out float given) ? given : 20f;
			// --test stage|catalog|deck: a test screen opens once the City is entered, as the editor plays one.
			string testScreen = args.SkipWhile(a => a != "--test").Skip(1).FirstOrDefault();
			if (args.Contains("--test") && !new[] { "stage", "catalog", "deck" }.Contains(testScreen)) { Console.Error.WriteLine("--test takes stage, catalog or deck"); return 2; }
			using (GameServer server = new GameServer())
			using (AssetServer assets = new AssetServer())
			using (PurchaseServer purchases = new PurchaseServer(server))
			{
				if (Environment.GetEnvironmentVariable("MONSTERLIFE_SERVER") == null) Environment.SetEnvironmentVariable("MONSTERLIFE_SERVER", server.Url);
				if (Environment.GetEnvironmentVariable("MONSTERLIFE_ASSETS") == null) Environment.SetEnvironmentVariable("MONSTERLIFE_ASSETS", assets.Url);
				if (Environment.GetEnvironmentVariable("MONSTERLIFE_PURCHASE_SERVER") == null) Environment.SetEnvironmentVariable("MONSTERLIFE_PURCHASE_SERVER", purchases.Url);
				// The server stand-in keeps its users in memory only: unless told otherwise, each start is a new device.
				if (Environment.GetEnvironmentVariable("MONSTERLIFE_DATA") == null) Environment.SetEnvironmentVariable("MONSTERLIFE_DATA", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "monsterlife-" + Guid.NewGuid().ToString("N")));
				GameHost.Setup();
				Engine.Start();
				string shown = null;
				int calls = 0, bundles = 0;
				for (int frame = 0; frame < seconds * 30 && !Engine.QuitRequested; frame++)
				{
					Engine.Frame();
					string scenes = string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
					if (scenes != shown) Console.WriteLine("[" + Time.time.ToString("0.0") + "s] scenes: " + scenes);
					shown = scenes;
					foreach (string call in server.Calls.Skip(calls).ToArray()) Console.WriteLine("[" + Time.time.ToString("0.0") + "s] server: " + call);
					calls = server.Calls.Count;
					foreach (string bundle in assets.Calls.Skip(bundles).ToArray()) Console.WriteLine("[" + Time.time.ToString("0.0") + "s] asset bundle: " + bundle);
					bundles = assets.Calls.Count;
					TapTitle(args.Contains("--english") ? "English" : "Japanese");
					if (testScreen != null && SceneManager.GetSceneByName("City").isLoaded && UnityEngine.Object.FindObjectOfType<CityDataManager>() != null)
					{
						Console.WriteLine("[" + Time.time.ToString("0.0") + "s] test screen: " + testScreen);
						GameHost.OpenTestScreen(testScreen);
						testScreen = null;
					}
					if (args.Contains("--realtime")) Thread.Sleep(33);
				}
				Engine.Quit();
			}
			return 0;
		}

		/// <summary>The player's taps on the title screen: start, then (a new user) the language.</summary>
		private static void TapTitle(string language)
		{
			TitleManager title = UnityEngine.Object.FindObjectOfType<TitleManager>();
			if (title == null || TitleManager.Inatance != title) return;
			GameObject startView = GameHost.Get<GameObject>(title, "_startView");
			GameObject languageView = GameHost.Get<GameObject>(title, "_languageView");
			if (startView.activeInHierarchy) startView.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			else if (languageView.activeInHierarchy) languageView.transform.Find(language).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		}
	}
}
