using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.IO;
using JALNEDOR;
using MonsterLife.Start;
using MonsterLife.Stubs;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MonsterLife.Tests
{
	/// <summary>Each test starts from a clean engine, a fresh data folder and fresh game and asset servers on 127.0.0.1.</summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly GameServer Server;
		protected readonly AssetServer Assets = new AssetServer();
		/// <summary>
		/// Format "N" gives 32 hex digits without hyphens. Each test gets a folder of its own,
		/// which Dispose deletes.
		/// </summary>
		private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "monsterlife-test-" + Guid.NewGuid().ToString("N"));

		/// <summary>The tables of the user EnterCity registered, as the server keeps them.</summary>
		protected JObject User;

		protected GameTest()
		{
			// The engine is reset before the game's statics are touched and before the servers or
			// GameHost start.
			Engine.Reset();
			// A new start of the app: the game's statics that outlive scenes begin as a fresh process has them.
			CityDataManager.open = CityDataManager.Open.None;
			CityDataManager.tblDeck = null;
			CityDataManager.tblHor = null;
			HorSearchDialog.horDeckDtoList = null;
			TutorialManagerBase.isTutorial = false;
			ShopUpdateFlag._mstShop = null;
			// These private statics are reached by name. If a field is renamed, GetField answers
			// null and SetValue throws, failing every test in the constructor.
			typeof(ShopUpdateFlag).GetField("initialze", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			// This is a fresh array of seven false flags, so no tab counts as opened.
			typeof(ShopUpdateFlag).GetField("tabOpend", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new bool[7]);
			typeof(AchieveDialog).GetField("Load", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			// The data folder is set before the game server is made, and the server's URL is known
			// only once it exists, so these three steps keep this order ahead of GameHost.Setup.
			Environment.SetEnvironmentVariable("MONSTERLIFE_DATA", dataFolder);
			Server = new GameServer();
			Environment.SetEnvironmentVariable("MONSTERLIFE_SERVER", Server.Url);
			Environment.SetEnvironmentVariable("MONSTERLIFE_ASSETS", Assets.Url);
			// The engine logs an exception the game's code throws in a frame and goes on, as Unity does: the test keeps the log.
			Debug.logToConsole = true;
			// Ordinary console output is dropped. Errors go to the log that Dispose searches for
			// "Exception: ".
			Console.SetOut(TextWriter.Null);
			Console.SetError(log);
			GameHost.Setup();
		}

		/// <summary>
		/// Field initializers run before the constructor body, so log already exists when
		/// Console.SetError receives it.
		/// </summary>
		private readonly StringWriter log = new StringWriter();

		public void Dispose()
		{
			// Quit runs frames while both servers are still up, so a call in flight can still be
			// answered before they close.
			Quit();
			Server.Dispose();
			Assets.Dispose();
			// The folder may never have been made if the game wrote nothing.
			if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
			// No job may throw on its way, even where the frame loop goes on.
			Assert.False(log.ToString().Contains("Exception: "), log.ToString());
		}

		/// <summary>Ends the app: every object goes, and the game's static queues are left empty as a new process finds them.</summary>
		private static void Quit()
		{
			// The game keeps its scene queue in a static list: let the loader finish so the next start is clean.
			IList sceneStack = (IList)typeof(MainManager).GetField("_sceneStackList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			// This waits at most 600 frames and ignores the result. Clear then empties the list
			// either way.
			Engine.RunUntil(() => sceneStack.Count == 0, 600);
			sceneStack.Clear();
			// Likewise the server-call queue: a request left failed would hold up the next one.
			ServiceQueue.Clear();
			Engine.Reset();
		}

		private static IList ServiceQueue
		{
			// This is the game's private static queue of server calls. It counts 0 once every call
			// has been answered.
			get { return (IList)typeof(Service).GetField("_stackList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
		}

		/// <summary>
		/// Registers a user through UserService; prepare may change its server tables, in which the user stands past the
		/// tutorial (tutorialProgress 11) unless prepare says otherwise. Answers its generateId.
		/// </summary>
		protected string Register(Action<JObject> prepare = null)
		{
			string id = null;
			UserService.RegisterUser(u => id = u.generateId, null);
			// The callback sets id only when the server answers, so id stays null until then.
			Assert.True(Engine.RunUntil(() => id != null, 300));
			JObject tables = Server.UserTables(id);
			// Progress 11 is written before prepare runs, so prepare can set a lower step.
			tables["tblUser"]["tutorialProgress"] = 11;
			prepare?.Invoke(tables);
			return id;
		}

		/// <summary>
		/// Registers a user (see Register), then starts the game as that returning user: the title logs in on its tap,
		/// downloads every table and loads the City scene, whose calls on entering are answered.
		/// </summary>
		protected void EnterCity(Action<JObject> prepare = null)
		{
			UserStatus.GenerateId = Register(prepare);
			// The tests read this object for the server's state after each call, and some write
			// into it before a call.
			User = Server.UserTables(UserStatus.GenerateId);
			StartGame();
		}

		/// <summary>Starts the app again on the same device as the same user, and enters the city.</summary>
		protected void RestartIntoCity()
		{
			Quit();
			GameHost.Setup();
			StartGame();
		}

		private void StartGame()
		{
			Engine.Start();
			// The static instance must be set and must also be the TitleManager found in the
			// scene.
			Assert.True(Engine.RunUntil(() => TitleManager.Inatance != null && UnityEngine.Object.FindObjectOfType<TitleManager>() == TitleManager.Inatance, 300));
			Tap(GameHost.Get<GameObject>(TitleManager.Inatance, "_startView").GetComponent<UnityEngine.UI.Button>());
			// On failure, the message lists every server call made so far.
			Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("City").isLoaded && UnityEngine.Object.FindObjectOfType<CityDataManager>() != null, 3000), string.Join(" ", Server.Calls));
			// The calls the city makes on entering (login rewards, badges) are answered.
			Assert.True(Engine.RunUntil(() => ServiceQueue.Count == 0, 300));
			// One more frame lets the game act on the last answer.
			Engine.Frame();
		}

		/// <summary>Taps (calls tap), then runs frames until the server has answered the product and the game has taken the answer in.</summary>
		protected void Call(string product, Action tap)
		{
			// Earlier answers to the same product are counted first, so only a new one ends the
			// wait.
			int before = Server.Calls.Count(c => c.EndsWith("/" + product));
			tap();
			Assert.True(Engine.RunUntil(() => Server.Calls.Count(c => c.EndsWith("/" + product)) > before
				&& (ServiceQueue.Count == 0 || UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>() != null), 300), product + " not answered");
			// A fifth of a second more lets the game apply the answer to its own state and
			// dialogs.
			Engine.Run(0.2f);
		}

		/// <summary>The City scene's object of type T, open or closed (one the canvas holds itself before one a dialog holds).</summary>
		protected static T InCity<T>() where T : Component
		{
			Transform canvas = GameObject.Find("CityCanvas").transform;
			// OrderBy is stable, so direct children of the canvas come first in scene order. First
			// throws when the scene holds no T.
			return canvas.GetComponentsInChildren<T>(true).OrderBy(c => c.transform.parent == canvas ? 0 : 1).First();
		}

		/// <summary>A player's tap on a button: shown and taking taps, it calls what it is for.</summary>
		protected static void Tap(UnityEngine.UI.Button button)
		{
			Assert.True(button.gameObject.activeInHierarchy && button.interactable, button.name + " cannot be tapped");
			// The click is called with no event data, as the game's handlers are reached the same
			// way from a real tap.
			button.OnPointerClick(null);
		}

		/// <summary>Taps the button that holder holds in its field of that name, or else the button of that name on holder's object.</summary>
		protected static void Tap(Component holder, string button)
		{
			Tap(Button(holder, button));
		}

		/// <summary>The button that holder holds in its field of that name, or else the button of that name on holder's object.</summary>
		protected static UnityEngine.UI.Button Button(Component holder, string name)
		{
			// A child object of that name wins over a field of that name.
			Transform made = holder.transform.Find(name);
			return made != null ? made.GetComponent<UnityEngine.UI.Button>() : GameHost.Get<UnityEngine.UI.Button>(holder, name);
		}

		/// <summary>The unit's page as a player opens it: the home menu's Unit, then the unit's icon in the catalog.</summary>
		protected static UnitDetailDialog UnitPage(int unitId)
		{
			Tap(MenuButton("Unit"));
			UnitCatalogDialog catalog = InCity<UnitCatalogDialog>();
			GameHost.Get<CityMonsterIcon[]>(catalog, "cmis").First(i => i.ActiveSelf() && i.unitId == unitId).OnPointerClick(null);
			UnitDetailDialog udd = GameHost.Get<UnitDetailDialog>(catalog, "udd");
			Assert.True(udd.gameObject.activeSelf);
			return udd;
		}

		/// <summary>A button of the City's home menu.</summary>
		protected static UnityEngine.UI.Button MenuButton(string name)
		{
			return InCity<MenuAnimation>().GetComponentsInChildren<UnityEngine.UI.Button>(true).Single(b => b.name == name);
		}

		/// <summary>
		/// The file is read once per test process, from the folder the tests run in.
		/// </summary>
		private static readonly JObject data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameServerData.json")));

		/// <summary>A master table of the server's data file.</summary>
		protected static JArray Master(string table)
		{
			return (JArray)data["master"][table];
		}
	}
}
