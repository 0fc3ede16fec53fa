namespace JALNEDOR
{
	/// <summary>
	/// 読み込むアセットバンドル (URL とバージョン) と、読み込んだ後に取り出すアセットの名前
	/// </summary>
	public class AssetBundleLoadParameter
	{
		public string Url { get; private set; }

		public int Version { get; private set; }

		public string[] AssetNames { get; private set; }

		public AssetBundleLoadParameter(string url, int version, params string[] assetNames)
		{
			this.Url = url;
			this.Version = version;
			// A null params array becomes empty, so callers can loop over AssetNames without a
			// null check.
			this.AssetNames = assetNames ?? new string[0];
		}
	}
}
