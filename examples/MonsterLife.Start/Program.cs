// Starts the game as the player would: the game server stand-in on 127.0.0.1, the scenes, then frames
// at 30 per second until the given seconds have passed (default 20), printing each scene change.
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
			float seconds = args.Length > 0 ? float.Parse(args[0]) : 20f;
			using (GameServer server = new GameServer())
			{
				if (Environment.GetEnvironmentVariable("MONSTERLIFE_SERVER") == null) Environment.SetEnvironmentVariable("MONSTERLIFE_SERVER", server.Url);
				GameHost.Setup();
				Engine.Start();
				string shown = null;
				for (int frame = 0; frame < seconds * 30 && !Engine.QuitRequested; frame++)
				{
					Engine.Frame();
					string scenes = string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
					if (scenes != shown) Console.WriteLine("[" + Time.time.ToString("0.0") + "s] scenes: " + scenes);
					shown = scenes;
					if (args.Contains("--realtime")) Thread.Sleep(33);
				}
				Engine.Quit();
			}
			return 0;
		}
	}
}
