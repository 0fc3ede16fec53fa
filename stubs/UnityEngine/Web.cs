// Stand-in for the Unity engine: WWW and WWWForm doing real HTTP (GET, or a form POST) with HttpClient,
// JsonUtility handing on to Newtonsoft.Json (public fields, DateTime included), and UnityEngine.Resources
// answering what the host registered with Engine.AddResource.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public byte[] data { get { return new FormUrlEncodedContent(fields).ReadAsByteArrayAsync().Result; } }

		internal HttpContent Content() { return new FormUrlEncodedContent(fields); }
	}

	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		private static readonly List<Task> inFlight = new List<Task>();
		private readonly Task task;
		private byte[] body;
		private AssetBundle bundle;

		public string url { get; private set; }
		public string error { get; private set; }

		public WWW(string url) : this(url, (HttpContent)null) { }

		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.Content()) { }

		private WWW(string url, HttpContent content)
		{
			this.url = url;
			task = Send(content);
			lock (inFlight) inFlight.Add(task);
		}

		/// <summary>Answers an asset bundle from the cache when this url and version was downloaded before, else downloads it.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string key = url + "#" + version;
			lock (Caching.bundles)
			{
				if (Caching.bundles.TryGetValue(key, out WWW cached)) return cached;
				WWW www = new WWW(url);
				www.task.ContinueWith(t => { if (www.error == null) lock (Caching.bundles) Caching.bundles[key] = www; });
				return www;
			}
		}

		private async Task Send(HttpContent content)
		{
			try
			{
				HttpResponseMessage response = content == null ? await client.GetAsync(url) : await client.PostAsync(url, content);
				body = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.InnerException != null ? e.InnerException.Message : e.Message;
				body = new byte[0];
			}
		}

		/// <summary>The frame loop waits (at most 30 s) for requests in flight, so a frame sees them done.</summary>
		internal static void WaitForPending()
		{
			Task[] tasks;
			lock (inFlight)
			{
				tasks = inFlight.ToArray();
				inFlight.Clear();
			}
			if (tasks.Length > 0) Task.WaitAll(tasks, TimeSpan.FromSeconds(30));
		}

		public bool isDone { get { return task.IsCompleted; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public override bool keepWaiting { get { return !isDone; } }
		public byte[] bytes { get { return isDone ? body : new byte[0]; } }
		public string text { get { return isDone && body != null ? Encoding.UTF8.GetString(body) : string.Empty; } }

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && isDone && error == null) bundle = AssetBundle.FromText(Path.GetFileName(new Uri(url).AbsolutePath), text);
				return bundle;
			}
		}

		public void Dispose() { }
	}

	/// <summary>The cache of downloaded asset bundles (kept in memory for the run).</summary>
	public static class Caching
	{
		internal static readonly Dictionary<string, WWW> bundles = new Dictionary<string, WWW>();

		public static bool ready { get { return true; } }

		public static bool CleanCache()
		{
			lock (bundles) bundles.Clear();
			return true;
		}
	}

	public static class JsonUtility
	{
		/// <summary>Fills the public fields of a new T (made without a constructor when it has no parameterless one).</summary>
		public static T FromJson<T>(string json)
		{
			object target = typeof(T).GetConstructor(System.Type.EmptyTypes) != null ? System.Activator.CreateInstance(typeof(T)) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(T));
			JsonConvert.PopulateObject(json, target);
			return (T)target;
		}
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return (T)Engine.FindResource(path, typeof(T)); }

		public static Object Load(string path) { return Engine.FindResource(path, typeof(Object)); }

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}
}
