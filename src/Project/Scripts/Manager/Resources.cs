using JALNEDOR;
using UnityEngine;

/// <summary>
/// UnityEngine.Resources の代わり：ダウンロードしたアセットバンドルにあればそこから、無ければ UnityEngine.Resources から読み込む
/// </summary>
public static class Resources
{
	public static T Load<T>(string path) where T : Object
	{
		return Load<T>(path, string.Empty);
	}

	/// <summary>variant が空でなければ、そのバリアントのアセットバンドルだけを探す</summary>
	public static T Load<T>(string path, string variant) where T : Object
	{
		T asset = AssetBundleLoaderManager.LoadAsset<T>(path, variant);
		if (asset != null)
		{
			return asset;
		}
		// Falls back to the built-in resources when no loaded bundle has the path, including
		// before any bundle has finished.
		return UnityEngine.Resources.Load<T>(path);
	}

	public static AsyncOperation UnloadUnusedAssets()
	{
		return UnityEngine.Resources.UnloadUnusedAssets();
	}
}
