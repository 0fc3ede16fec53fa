// Stand-in for the Unity engine: UnityEngine.SceneManagement. Scenes are loaded and unloaded by name or build
// index; a scene's content is what the host registered for it with Engine.AddScene (no scene files exist).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int handle;

		public string name { get { return SceneManager.Data(handle)?.name; } }
		public int buildIndex { get { return SceneManager.Data(handle)?.buildIndex ?? -1; } }
		public bool isLoaded { get { return SceneManager.Data(handle)?.loaded ?? false; } }
		public GameObject[] GetRootGameObjects() { return Engine.Roots(handle).ToArray(); }
	}

	public static class SceneManager
	{
		internal class SceneData
		{
			internal int handle;
			internal string name;
			internal int buildIndex;
			internal bool loaded;
		}

		private static readonly List<KeyValuePair<string, Action>> build = new List<KeyValuePair<string, Action>>();
		private static readonly List<SceneData> scenes = new List<SceneData>();
		private static readonly List<KeyValuePair<AsyncOperation, Action>> pending = new List<KeyValuePair<AsyncOperation, Action>>();
		private static int nextHandle = 1;
		private static int loadingHandle;
		private static int activeHandle;

		internal static void AddToBuild(string name, Action content) { build.Add(new KeyValuePair<string, Action>(name, content)); }

		internal static void Clear()
		{
			build.Clear();
			scenes.Clear();
			pending.Clear();
			loadingHandle = activeHandle = 0;
		}

		internal static SceneData Data(int handle) { return scenes.Find(s => s.handle == handle); }

		internal static Scene FromHandle(int handle) { return new Scene { handle = handle }; }

		/// <summary>The scene that new objects go into: the one being loaded, else the active scene.</summary>
		internal static int CreationSceneHandle
		{
			get
			{
				if (loadingHandle != 0) return loadingHandle;
				if (activeHandle == 0)
				{
					SceneData untitled = new SceneData { handle = nextHandle++, name = "Untitled", buildIndex = -1, loaded = true };
					scenes.Add(untitled);
					activeHandle = untitled.handle;
				}
				return activeHandle;
			}
		}

		public static int sceneCount { get { return scenes.Count; } }

		public static Scene GetSceneAt(int index) { return FromHandle(scenes[index].handle); }

		public static Scene GetSceneByName(string name)
		{
			SceneData s = scenes.Find(d => d.name == name);
			return FromHandle(s == null ? 0 : s.handle);
		}

		public static void LoadScene(int buildIndex) { LoadScene(build[buildIndex].Key, LoadSceneMode.Single); }

		public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }

		public static void LoadScene(string name, LoadSceneMode mode) { Load(name, mode); }

		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
		{
			AsyncOperation operation = new AsyncOperation();
			pending.Add(new KeyValuePair<AsyncOperation, Action>(operation, () => Load(name, mode)));
			return operation;
		}

		internal static void RunPendingLoads()
		{
			foreach (KeyValuePair<AsyncOperation, Action> p in pending.ToArray())
			{
				pending.Remove(p);
				p.Value();
				p.Key.isDone = true;
			}
		}

		private static void Load(string name, LoadSceneMode mode)
		{
			int index = build.FindIndex(b => b.Key == name);
			if (index < 0)
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			if (mode == LoadSceneMode.Single)
			{
				foreach (SceneData old in scenes.ToArray()) Unload(old);
			}
			SceneData data = new SceneData { handle = nextHandle++, name = name, buildIndex = index, loaded = true };
			scenes.Add(data);
			if (activeHandle == 0 || Data(activeHandle) == null) activeHandle = data.handle;
			int previous = loadingHandle;
			loadingHandle = data.handle;
			Engine.BeginBuild();
			try { build[index].Value(); }
			finally
			{
				Engine.EndBuild();
				loadingHandle = previous;
			}
			foreach (GameObject root in Engine.Roots(data.handle)) Engine.Activate(root.transform);
		}

		public static bool UnloadScene(int buildIndex) { return Unload(scenes.Find(s => s.buildIndex == buildIndex)); }

		public static bool UnloadScene(string name) { return Unload(scenes.Find(s => s.name == name)); }

		private static bool Unload(SceneData data)
		{
			if (data == null) return false;
			foreach (GameObject root in Engine.Roots(data.handle)) Engine.DestroyNow(root);
			scenes.Remove(data);
			data.loaded = false;
			if (activeHandle == data.handle) activeHandle = scenes.Count > 0 ? scenes[0].handle : 0;
			return true;
		}
	}
}
