namespace JALNEDOR
{
	/// <summary>
	/// アセットバンドルひとつの読み込みの通知
	/// </summary>
	public interface IAssetBundleLoadEvent
	{
		/// <summary>読み込み開始</summary>
		void OnStart(AssetBundleLoader assetBundleLoader);

		/// <summary>読み込み終了 (成功・失敗どちらでも、OnSuccess / OnFailure の後)</summary>
		void OnStop(AssetBundleLoader assetBundleLoader);

		/// <summary>読み込み中 (進み具合 0〜1、前回からの増分、開始からの秒数)</summary>
		void OnLoading(AssetBundleLoader assetBundleLoader, float currentProgress, float deltaProgress, float time);

		/// <summary>
		/// Called after the final OnLoading, when Error is null and AssetBundle is set.
		/// </summary>
		void OnSuccess(AssetBundleLoader assetBundleLoader);

		/// <summary>
		/// error is the same text as assetBundleLoader.Error.
		/// </summary>
		void OnFailure(AssetBundleLoader assetBundleLoader, string error);
	}
}
