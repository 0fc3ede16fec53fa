using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR
{
	/// <summary>
	/// アセットバンドルを読み込み、読み込んだものをバンドル名ごとに持っておく
	/// 同じバンドルは同じバージョンなら一度しか読み込まない。Resources.Load はここからアセットを探す
	/// </summary>
	public static class AssetBundleLoaderManager
	{
		/// <summary>コルーチンを動かすためのオブジェクト (シーンを切り替えても残す)</summary>
		private class Host : MonoBehaviour
		{
		}

		/// <summary>
		/// Created lazily by GetHost. Unity's == treats a destroyed object as null, so a destroyed
		/// host is made again.
		/// </summary>
		private static Host host;

		/// <summary>バンドル名 → そのバンドルを読み込んだ (読み込み中の) loader</summary>
		private static readonly Dictionary<string, AssetBundleLoader> loaderList = new Dictionary<string, AssetBundleLoader>();

		private static Host GetHost()
		{
			if (host == null)
			{
				GameObject gameObject = new GameObject("AssetBundleLoaderManager");
				Object.DontDestroyOnLoad(gameObject);
				host = gameObject.AddComponent<Host>();
			}
			return host;
		}

		/// <summary>
		/// url のアセットバンドルを読み込み、loadEvent に通知する (通知は次のフレームから)
		/// 同じバンドルを同じ version で読み込み済み・読み込み中なら、その結果を使う
		/// </summary>
		public static AssetBundleLoader LoadAssetBundleFromCacheOrDownload(IAssetBundleLoadEvent loadEvent, string url, int version, object userData)
		{
			AssetBundleLoader loader = new AssetBundleLoader(url, version, userData);
			AssetBundleLoader loaded;
			// Reuses a loader only when name, URL and version all match and it is still running or
			// succeeded. A failed load is retried with a new loader.
			if (loaderList.TryGetValue(loader.Name, out loaded)
				&& loaded.Url == url && loaded.Version == version && (!loaded.IsDone || loaded.Error == null))
			{
				GetHost().StartCoroutine(loader.Share(loaded, loadEvent));
				return loader;
			}
			// Unload(false) keeps assets already taken out of the old bundle in memory.
			if (loaded != null && loaded.AssetBundle != null)
			{
				loaded.AssetBundle.Unload(false);
			}
			// There is one entry per bundle name, so a new URL or version for the same name
			// replaces the old loader.
			loaderList[loader.Name] = loader;
			GetHost().StartCoroutine(loader.Load(loadEvent));
			return loader;
		}

		/// <summary>
		/// 読み込み済みのバンドルから name のアセットを探す
		/// variant が空でなければ、そのバリアントのバンドルだけを探す
		/// </summary>
		public static T LoadAsset<T>(string name, string variant) where T : Object
		{
			// Dictionary order is not specified, so when several bundles hold the same name, which
			// one wins is not fixed.
			foreach (AssetBundleLoader loader in loaderList.Values)
			{
				if (loader.AssetBundle == null)
				{
					continue;
				}
				if (!string.IsNullOrEmpty(variant) && loader.Variant != variant)
				{
					continue;
				}
				// Checking Contains first skips LoadAsset for names the bundle does not have.
				if (loader.AssetBundle.Contains(name))
				{
					T asset = loader.AssetBundle.LoadAsset<T>(name);
					if (asset != null)
					{
						return asset;
					}
				}
			}
			return null;
		}
	}
}
