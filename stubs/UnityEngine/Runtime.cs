// Stand-in for the Unity engine: Time (driven by Engine's fixed step), Debug, PlayerPrefs (kept in a JSON file
// under Application.persistentDataPath), Application, Screen, Input (state the host sets), Random and LayerMask.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			time += deltaTime;
			realtimeSinceStartup += step;
		}

		internal static void Reset()
		{
			timeScale = 1f;
			deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}

	public static class Debug
	{
		public static bool logToConsole = Environment.GetEnvironmentVariable("MONSTERLIFE_LOG") != "0";

		public static void Log(object message) { if (logToConsole) Console.WriteLine(message); }
		public static void LogError(object message) { if (logToConsole) Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { if (logToConsole) Console.Error.WriteLine("Exception: " + exception); }
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, object> values;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		private static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
				{
					values = File.Exists(FilePath)
						? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
						: new Dictionary<string, object>();
				}
				return values;
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is long l ? (int)l : Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = (long)value; }
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { Values[key] = value; }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
		}

		/// <summary>Forgets what was read, so the next call reads the file again (a new start of the app).</summary>
		internal static void Reload() { values = null; }
	}

	public enum SystemLanguage { Japanese = 22, English = 10 }

	public static class Application
	{
		private static string dataPath;

		/// <summary>MONSTERLIFE_DATA, else a folder under the user's local application data.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null)
				{
					dataPath = Environment.GetEnvironmentVariable("MONSTERLIFE_DATA");
					if (string.IsNullOrEmpty(dataPath)) dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MonsterLife");
				}
				return dataPath;
			}
			internal set { dataPath = value; PlayerPrefs.Reload(); }
		}

		public static string version { get { return "1.0.0"; } }
		/// <summary>The app's package name; the editor's default, as no bundle id is set for this build.</summary>
		public static string identifier { get { return "com.Company.ProductName"; } }
		public static string unityVersion { get { return "5.6.0f3"; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;

		public static void Quit()
		{
			Engine.QuitRequested = true;
			Engine.Quit();
		}

		public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); }
	}

	public static class Screen
	{
		public static int sleepTimeout { get; set; } = -2;
		public static int width { get { return 1136; } }
		public static int height { get { return 640; } }
	}

	public enum KeyCode { None = 0, Return = 13, Escape = 27, J = 106, L = 108 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>Input state; the host sets the pointer, touches and keys of the next frames.</summary>
	public static class Input
	{
		private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		private static bool mouseHeld;
		private static int mouseDownFrame = -1;
		private static int mouseUpFrame = -1;
		private static int keyFrame = -1;

		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDownFrame == Time.frameCount; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUpFrame == Time.frameCount; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keyFrame == Time.frameCount && keysDown.Contains(key); }

		/// <summary>Presses or releases the pointer at a screen position for the next frame.</summary>
		public static void SetMouse(Vector3 position, bool held)
		{
			mousePosition = position;
			if (held && !mouseHeld) mouseDownFrame = Time.frameCount + 1;
			if (!held && mouseHeld) mouseUpFrame = Time.frameCount + 1;
			mouseHeld = held;
		}

		/// <summary>Presses (or releases) a key for the next frame.</summary>
		public static void SetKey(KeyCode key, bool held)
		{
			if (held && keys.Add(key))
			{
				keysDown.Clear();
				keysDown.Add(key);
				keyFrame = Time.frameCount + 1;
			}
			if (!held) keys.Remove(key);
		}
	}

	public static class Random
	{
		private static System.Random random = new System.Random();

		public static void InitState(int seed) { random = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
		public static float value { get { return (float)random.NextDouble(); } }

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = random.NextDouble() * Math.PI * 2, r = Math.Sqrt(random.NextDouble());
				return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
			}
		}
	}

	public struct LayerMask
	{
		private static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		/// <summary>Layer numbers are given to names in the order they are first asked for, after the built-in ones.</summary>
		public static int NameToLayer(string layerName)
		{
			int i = names.IndexOf(layerName);
			if (i >= 0) return i;
			names.Add(layerName);
			return names.Count - 1;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
}
