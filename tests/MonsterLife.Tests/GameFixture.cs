using System;
using System.Collections;
using System.Reflection;
using System.IO;
using MonsterLife.Start;
using MonsterLife.Stubs;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MonsterLife.Tests
{
	/// <summary>Each test starts from a clean engine, a fresh data folder and fresh game and asset servers on 127.0.0.1.</summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly GameServer Server;
		protected readonly AssetServer Assets = new AssetServer();
		private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "monsterlife-test-" + Guid.NewGuid().ToString("N"));

		protected GameTest()
		{
			Engine.Reset();
			// A new start of the app: the game's statics that outlive scenes begin as a fresh process has them.
			CityDataManager.open = CityDataManager.Open.None;
			TutorialManagerBase.isTutorial = false;
			Environment.SetEnvironmentVariable("MONSTERLIFE_DATA", dataFolder);
			Server = new GameServer();
			Environment.SetEnvironmentVariable("MONSTERLIFE_SERVER", Server.Url);
			Environment.SetEnvironmentVariable("MONSTERLIFE_ASSETS", Assets.Url);
			Debug.logToConsole = false;
			GameHost.Setup();
		}

		public void Dispose()
		{
			// The game keeps its scene queue in a static list: let the loader finish so the next test starts clean.
			IList sceneStack = (IList)typeof(MainManager).GetField("_sceneStackList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			Engine.RunUntil(() => sceneStack.Count == 0, 600);
			sceneStack.Clear();
			// Likewise the server-call queue: a request left failed would hold up the next test's.
			((IList)typeof(Service).GetField("_stackList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			Engine.Reset();
			Server.Dispose();
			Assets.Dispose();
			if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
		}
	}
}
