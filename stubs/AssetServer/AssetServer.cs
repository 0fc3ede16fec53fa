// Stand-in for the game's asset bundle host (Define.AssetBundleMainUrl; the real host is not called): a plain HTTP
// server on 127.0.0.1 answering GET <base><bundle> with the bundle as the engine stand-in's AssetBundle reads it,
// one asset name per line (each asset a blank placeholder). The names come from Bundles/<bundle>.txt beside it:
// lines starting with '#' are notes, "{a-b}" stands for each number from a to b, and a bundle "<name><number>"
// without a file of its own (monster1, monster2, ...) is read from Bundles/<name>.txt with "{id}" as the number.
// An unknown bundle answers 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace MonsterLife.Stubs
{
	public sealed class AssetServer : LoopbackServer
	{
		private readonly string folder;

		/// <summary>The base URL to give the client (the MONSTERLIFE_ASSETS setting); bundle names follow it.</summary>
		public string Url { get { return Root; } }

		/// <summary>The bundles asked for, in order.</summary>
		public List<string> Calls { get; } = new List<string>();

		public AssetServer(string bundleFolder = null) : base("AssetServer")
		{
			folder = bundleFolder ?? Path.Combine(AppContext.BaseDirectory, "AssetBundles");
		}

		protected override void Answer(HttpListenerContext context)
		{
			string bundle = Path.GetFileName(context.Request.Url.AbsolutePath);
			lock (Calls) Calls.Add(bundle);
			string listing = Listing(bundle);
			Reply(context, listing == null ? 404 : 200, "text/plain; charset=utf-8", listing ?? string.Empty);
		}

		/// <summary>The asset names of a bundle, one a line; null when no file lists it.</summary>
		public string Listing(string bundle)
		{
			string file = Path.Combine(folder, bundle + ".txt");
			string id = null;
			Match numbered = Regex.Match(bundle, @"^([a-z]+)([0-9]+)$");
			if (!File.Exists(file) && numbered.Success)
			{
				file = Path.Combine(folder, numbered.Groups[1].Value + ".txt");
				id = numbered.Groups[2].Value;
			}
			if (bundle.Length == 0 || bundle.Contains("..") || !File.Exists(file)) return null;

			StringBuilder names = new StringBuilder();
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				if (id != null) line = line.Replace("{id}", id);
				foreach (string name in Expand(line)) names.Append(name).Append('\n');
			}
			return names.ToString();
		}

		private static IEnumerable<string> Expand(string line)
		{
			Match range = Regex.Match(line, @"\{([0-9]+)-([0-9]+)\}");
			if (!range.Success)
			{
				yield return line;
				yield break;
			}
			for (int i = int.Parse(range.Groups[1].Value), last = int.Parse(range.Groups[2].Value); i <= last; i++)
			{
				foreach (string name in Expand(line.Substring(0, range.Index) + i + line.Substring(range.Index + range.Length))) yield return name;
			}
		}
	}
}
