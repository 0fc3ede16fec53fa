using UnityEngine;

namespace JALNEDOR
{
	/// <summary>
	/// 読み込み済みのアセットバンドルから取り出したアセットひとつ
	/// </summary>
	public class AssetLoader
	{
		public AssetBundleLoader AssetBundleLoader { get; private set; }

		public string Name { get; private set; }

		/// <summary>取り出したアセット (バンドルに無ければ null)</summary>
		public Object Asset { get; private set; }

		public AssetLoader(AssetBundleLoader assetBundleLoader, string name)
		{
			this.AssetBundleLoader = assetBundleLoader;
			this.Name = name;
			AssetBundle assetBundle = assetBundleLoader.AssetBundle;
			// Asset stays null when the bundle failed or lacks the name; neither case throws.
			if (assetBundle != null && assetBundle.Contains(name))
			{
				this.Asset = assetBundle.LoadAsset<Object>(name);
			}
		}
	}
}
