// Stand-in for the Unity engine's player loop: the host program (examples/, tests) plays Unity's part through
// this class. It keeps the live objects, runs one frame at a time with a fixed time step (Start, Update,
// coroutines, the Animators' clip events, LateUpdate, end of frame, deferred Destroy), builds scenes and prefabs
// from the host's code (no scene or prefab files exist), and sends the application messages (pause, quit).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		private static readonly List<GameObject> roots = new List<GameObject>();
		private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		private static int building;
		private static bool buildingAsset;

		/// <summary>The fixed time step of one frame, in seconds.</summary>
		public const float FrameTime = 1f / 30f;

		/// <summary>The URLs that Application.OpenURL was asked to open, latest last.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		/// <summary>Set when Application.Quit was called.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Adds a scene to the build list (the first one added is build index 0); build creates its content.</summary>
		public static void AddScene(string name, Action build) { SceneManager.AddToBuild(name, build); }

		/// <summary>Loads build index 0 as the first scene, as the player does at start.</summary>
		public static void Start() { SceneManager.LoadScene(0); }

		/// <summary>Makes a prefab (an asset, outside every scene, sent no messages) and registers it under a Resources path.</summary>
		public static GameObject AddPrefab(string path, Action<GameObject> build)
		{
			GameObject prefab = CreatePrefab(path.Substring(path.LastIndexOf('/') + 1), build);
			AddResource(path, prefab);
			return prefab;
		}

		internal static GameObject CreatePrefab(string name, Action<GameObject> build)
		{
			bool wasAsset = buildingAsset;
			building++;
			buildingAsset = true;
			GameObject prefab = new GameObject(name);
			try { build(prefab); }
			finally { building--; buildingAsset = wasAsset; }
			return prefab;
		}

		/// <summary>Registers an asset that Resources.Load finds under path.</summary>
		public static void AddResource(string path, Object asset) { resources[path] = asset; }

		internal static Object FindResource(string path, Type type)
		{
			return resources.TryGetValue(path, out Object o) && type.IsInstanceOfType(o) ? o : null;
		}

		/// <summary>Destroys every object, forgets the scenes, prefabs and resources, resets the clock and reads the storage anew.</summary>
		public static void Reset()
		{
			foreach (GameObject go in roots.ToArray()) DestroyNow(go);
			roots.Clear();
			destroyQueue.Clear();
			resources.Clear();
			SceneManager.Clear();
			Contacts.Clear();
			Time.Reset();
			OpenedUrls.Clear();
			QuitRequested = false;
			Application.persistentDataPath = null;
		}

		/// <summary>Runs frames until condition holds or maxFrames have run; returns whether it holds.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		/// <summary>Runs frames for the given simulated seconds.</summary>
		public static void Run(float seconds)
		{
			for (int i = 0, n = Mathf.CeilToInt(seconds / FrameTime); i < n; i++) Frame();
		}

		/// <summary>Runs one frame.</summary>
		public static void Frame()
		{
			WWW.WaitForPending();
			SceneManager.RunPendingLoads();
			Time.Advance(FrameTime);

			List<MonoBehaviour> live = LiveBehaviours(true);
			foreach (MonoBehaviour b in live)
			{
				if (!b.started && b.isActiveAndEnabled && !b.destroyed)
				{
					b.started = true;
					Messages.Send(b, "Start");
				}
			}
			Contacts.Step();
			foreach (MonoBehaviour b in live) if (b.started && b.isActiveAndEnabled && !b.destroyed) Messages.Send(b, "Update");
			StepCoroutines(CoroutinePhase.Update);
			foreach (GameObject go in AllGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) if (c is Animator a && a.enabled && !a.destroyed) a.Step(Time.deltaTime);
			}
			foreach (MonoBehaviour b in live) if (b.started && b.isActiveAndEnabled && !b.destroyed) Messages.Send(b, "LateUpdate");
			StepCoroutines(CoroutinePhase.EndOfFrame);

			foreach (KeyValuePair<Object, float> pair in destroyQueue.ToArray())
			{
				if (pair.Value > Time.time) continue;
				destroyQueue.Remove(pair);
				DestroyNow(pair.Key);
			}
		}

		private static void StepCoroutines(CoroutinePhase phase)
		{
			foreach (GameObject go in AllGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (c is MonoBehaviour b && !b.destroyed)
					{
						foreach (Coroutine routine in b.coroutines.ToArray()) routine.Step(phase);
					}
				}
			}
		}

		/// <summary>Sends OnApplicationPause(pause) to every live script.</summary>
		public static void Pause(bool pause)
		{
			foreach (MonoBehaviour b in LiveBehaviours(false)) Messages.Send(b, "OnApplicationPause", pause);
		}

		/// <summary>Sends OnApplicationQuit to every live script.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour b in LiveBehaviours(false)) Messages.Send(b, "OnApplicationQuit");
		}

		private static List<MonoBehaviour> LiveBehaviours(bool enabledOnly)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in AllGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					if (c is MonoBehaviour b && b.awoken && (!enabledOnly || b.enabled)) list.Add(b);
				}
			}
			return list;
		}

		internal static List<GameObject> AllGameObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject root in roots.ToArray()) Collect(root.transform, list);
			return list;
		}

		private static void Collect(Transform t, List<GameObject> list)
		{
			if (t.gameObject.destroyed) return;
			list.Add(t.gameObject);
			foreach (Transform child in t.children) Collect(child, list);
		}

		internal static List<GameObject> Roots(int sceneHandle)
		{
			return roots.Where(r => r.sceneHandle == sceneHandle && !r.destroyed).ToList();
		}

		internal static int RootIndex(GameObject go) { return Roots(go.sceneHandle).IndexOf(go); }

		internal static void Created(GameObject go)
		{
			if (building > 0 && buildingAsset)
			{
				go.isAsset = true;
				return;
			}
			go.sceneHandle = SceneManager.CreationSceneHandle;
			roots.Add(go);
		}

		internal static void Instantiated(GameObject copy)
		{
			if (copy.transform.parent == null) RootAdded(copy, 0);
			if (copy.activeInHierarchy) Activate(copy.transform);
		}

		internal static void RootAdded(GameObject go, int sceneHandle)
		{
			go.sceneHandle = sceneHandle != 0 ? sceneHandle : SceneManager.CreationSceneHandle;
			if (!roots.Contains(go)) roots.Add(go);
		}

		internal static void RootRemoved(GameObject go)
		{
			roots.Remove(go);
			go.sceneHandle = 0;
		}

		internal static void ComponentAdded(Component c)
		{
			if (building > 0 || !(c is MonoBehaviour b)) return;
			// Awake goes out here even when the object is inactive, unlike Unity, which holds it
			// until the object becomes active.
			Wake(b);
		}

		private static void Wake(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Messages.Send(b, "Awake");
			}
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Messages.Send(b, "OnEnable");
		}

		/// <summary>Sends Awake and OnEnable through a hierarchy that has just become active (after a scene build too).</summary>
		internal static void Activate(Transform t)
		{
			if (building > 0 || !t.gameObject.activeSelf) return;
			foreach (Component c in t.gameObject.components.ToArray())
			{
				if (c is MonoBehaviour b && !b.destroyed && t.gameObject.activeInHierarchy) Wake(b);
			}
			foreach (Transform child in t.children.ToArray()) Activate(child);
		}

		private static void Deactivate(Transform t)
		{
			foreach (Component c in t.gameObject.components.ToArray())
			{
				if (c is MonoBehaviour b && !b.destroyed)
				{
					b.StopAllCoroutines();
					if (b.awoken && b.enabled) Messages.Send(b, "OnDisable");
				}
				else if (c is Animator a) a.Rewind();
			}
			foreach (Transform child in t.children.ToArray())
			{
				if (child.gameObject.activeSelf) Deactivate(child);
			}
		}

		internal static void HierarchyActivated(GameObject go, bool active)
		{
			if (building > 0) return;
			if (active) Activate(go.transform);
			else Deactivate(go.transform);
		}

		internal static void BehaviourEnabled(Behaviour b, bool value)
		{
			if (building > 0 || !(b is MonoBehaviour m) || !m.awoken) return;
			Messages.Send(m, value ? "OnEnable" : "OnDisable");
		}

		internal static void BeginBuild() { building++; }

		internal static void EndBuild() { building--; }

		internal static void Destroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy) Deactivate(go.transform);
				SendDestroy(go.transform);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				else roots.Remove(go);
				return;
			}
			Component c = obj as Component;
			// A Transform is only marked destroyed here. Unity refuses to destroy a Transform and
			// logs an error.
			if (c == null || c is Transform)
			{
				obj.destroyed = true;
				return;
			}
			if (c is MonoBehaviour b && b.awoken)
			{
				if (b.isActiveAndEnabled) Messages.Send(b, "OnDisable");
				b.StopAllCoroutines();
				Messages.Send(b, "OnDestroy");
			}
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		private static void SendDestroy(Transform t)
		{
			foreach (Transform child in t.children.ToArray()) SendDestroy(child);
			foreach (Component c in t.gameObject.components.ToArray())
			{
				if (c is MonoBehaviour b && b.awoken)
				{
					b.StopAllCoroutines();
					Messages.Send(b, "OnDestroy");
				}
				c.destroyed = true;
			}
			t.gameObject.destroyed = true;
		}
	}
}
