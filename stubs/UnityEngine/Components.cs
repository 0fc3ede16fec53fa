// Stand-in for the Unity engine: the built-in components and assets the game touches (Camera, renderers,
// Sprite, Material, Animator, colliders, Physics.Raycast, RectTransformUtility, AssetBundle). Nothing is drawn:
// they keep their state, and the camera and raycast do their geometry for real.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public bool orthographic = true;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.AllGameObjects())
				{
					if (go.activeInHierarchy && go.CompareTag("MainCamera"))
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled) return c;
					}
				}
				return null;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		private float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(Screen.width / 2f + local.x * PixelsPerUnit, Screen.height / 2f + local.y * PixelsPerUnit, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 local = new Vector3((position.x - Screen.width / 2f) / PixelsPerUnit, (position.y - Screen.height / 2f) / PixelsPerUnit, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.rotation * Vector3.forward);
		}
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 world = cam != null ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	/// <summary>A picture; here a blank placeholder with a name and a size.</summary>
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : string.Empty };
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		private readonly System.Collections.Generic.Dictionary<string, float> floats = new System.Collections.Generic.Dictionary<string, float>();

		public void SetFloat(string name, float value) { floats[name] = value; }

		public Material(Material source) { if (source != null) { name = source.name; color = source.color; } }
	}

	/// <summary>A sound asset; nothing is heard.</summary>
	public class AudioClip : Object { }

	/// <summary>Plays a clip: keeps the clip, whether it loops and whether it is playing; nothing is heard.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
	}

	/// <summary>An event of a clip: at its time the Animator sends functionName to the scripts on its object.</summary>
	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	/// <summary>A clip: here only its events, in the order of their times (it moves nothing).</summary>
	public class AnimationClip : Object
	{
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	/// <summary>
	/// The state machine an Animator plays, as the host builds it: its states' clips (it starts in the first one), each
	/// state reached by the trigger of its name. A clip plays once and holds at its end (after its last event).
	/// </summary>
	public class RuntimeAnimatorController : Object
	{
		internal readonly Dictionary<string, AnimationClip> states = new Dictionary<string, AnimationClip>();
		internal string defaultState;

		public void AddState(string state, AnimationClip clip)
		{
			states[state] = clip;
			if (defaultState == null) defaultState = state;
		}
	}

	/// <summary>Plays its controller's states on the frame loop and sends their clips' events; keeps nothing else of animation.</summary>
	public class Animator : Behaviour
	{
		public float speed = 1f;
		public RuntimeAnimatorController runtimeAnimatorController;
		public string currentState { get; private set; }
		private float stateTime;

		public void Play(string stateName) { Play(stateName, 0, 0f); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			currentState = stateName;
			stateTime = 0f;
		}

		public void SetTrigger(string name)
		{
			if (runtimeAnimatorController != null && runtimeAnimatorController.states.ContainsKey(name)) Play(name);
		}

		/// <summary>A deactivated Animator starts again in its first state when next active.</summary>
		internal void Rewind() { currentState = null; }

		/// <summary>Advances the state's clip by one frame, sending the events it passes.</summary>
		internal void Step(float deltaTime)
		{
			if (runtimeAnimatorController == null) return;
			if (currentState == null) Play(runtimeAnimatorController.defaultState);
			if (currentState == null || !runtimeAnimatorController.states.TryGetValue(currentState, out AnimationClip clip)) return;
			string state = currentState;
			float from = stateTime, to = stateTime + deltaTime * speed;
			stateTime = to;
			foreach (AnimationEvent e in clip.events)
			{
				if (e.time < from || e.time >= to) continue;
				foreach (Component c in gameObject.components.ToArray()) if (c is MonoBehaviour b && !b.destroyed) Messages.Send(b, e.functionName);
				if (currentState != state || stateTime != to) return;
			}
		}
	}

	/// <summary>A downloaded bundle: the names of the assets it holds; each asset is a blank placeholder.</summary>
	public class AssetBundle : Object
	{
		private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		internal static AssetBundle FromText(string name, string text)
		{
			AssetBundle bundle = new AssetBundle { name = name };
			foreach (string line in text.Split('\n'))
			{
				string asset = line.Trim();
				if (asset.Length > 0) bundle.assets[asset.ToLowerInvariant()] = null;
			}
			return bundle;
		}

		public bool Contains(string name) { return assets.ContainsKey(Key(name)); }

		public T LoadAsset<T>(string name) where T : Object
		{
			string key = Key(name);
			if (!assets.ContainsKey(key)) return null;
			if (!(assets[key] is T))
			{
				string shortName = name.Substring(name.LastIndexOf('/') + 1);
				Object placeholder;
				if (typeof(T) == typeof(Sprite) || typeof(T) == typeof(Object)) placeholder = Sprite.Create(new Texture2D(1, 1) { name = shortName }, new Rect(0, 0, 1, 1), Vector2.zero);
				else if (typeof(T) == typeof(Texture2D) || typeof(T) == typeof(Texture)) placeholder = new Texture2D(1, 1);
				else if (typeof(T) == typeof(GameObject)) placeholder = Engine.CreatePrefab(shortName, go => { });
				else if (typeof(T) == typeof(AudioClip)) placeholder = new AudioClip();
				else return null;
				placeholder.name = shortName;
				assets[key] = placeholder;
			}
			return (T)assets[key];
		}

		private static string Key(string name) { return name.ToLowerInvariant(); }

		public void Unload(bool unloadAllLoadedObjects) { assets.Clear(); }
	}
}

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine
{
	public class Light : Behaviour
	{
		public Color color = Color.white;
	}

	/// <summary>Keeps the clip it was told to play; plays nothing.</summary>
	public class Animation : Behaviour
	{
		public string playing { get; private set; }

		public bool Play(string animation)
		{
			playing = animation;
			return true;
		}
	}

	[System.Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	/// <summary>A curve through its keys, straight between them, flat outside them.</summary>
	[System.Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				if (time <= keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
				}
			}
			return keys[keys.Length - 1].value;
		}
	}
}
