using System.Collections.Generic;

namespace JALNEDOR
{
	/// <summary>
	/// AssetBundleManager (複数のアセットバンドルの読み込み) の通知
	/// success / failure は成功・失敗した数、current は終わった数、all は全部の数、
	/// progress は全体の進み具合 (0〜1)、time は開始からの秒数
	/// </summary>
	public interface IAssetBundleManagerEvent
	{
		/// <summary>
		/// Called on every progress tick of any bundle, including the last tick before that bundle
		/// is counted as a success or failure.
		/// </summary>
		void OnLoadProgress(int success, int failure, int current, int all, float progress, float time);

		/// <summary>
		/// Called after the OnLoadAsset calls for this bundle; success already counts it.
		/// </summary>
		void OnLoadSuccess(AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time);

		void OnLoadFailure(AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time);

		/// <summary>全部終わった</summary>
		void OnComplete(List<AssetBundleLoader> assetBundleLoaderList, int success, int failure, int current, int all, float progress, float time);

		/// <summary>AssetBundleLoadParameter で名前を指定したアセットを読み込んだ</summary>
		void OnLoadAsset(AssetLoader assetLoader);
	}
}
