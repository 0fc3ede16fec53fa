using System.Collections;
using UnityEngine;

namespace JALNEDOR
{
	/// <summary>
	/// アセットバンドルひとつを、キャッシュか無ければダウンロードで読み込む
	/// </summary>
	public class AssetBundleLoader
	{
		public string Url { get; private set; }

		public int Version { get; private set; }

		/// <summary>バンドル名 (URL の最後の部分)</summary>
		public string Name { get; private set; }

		/// <summary>バリアント (バンドル名が "名前.バリアント" のときの "." より後。無ければ空)</summary>
		public string Variant { get; private set; }

		/// <summary>読み込みを頼んだ側が付けたデータ</summary>
		public object UserData { get; private set; }

		public AssetBundle AssetBundle { get; private set; }

		public string Error { get; private set; }

		public bool IsDone { get; private set; }

		/// <summary>進み具合 (0〜1、終われば成功・失敗とも 1)</summary>
		public float Progress { get; private set; }

		public AssetBundleLoader(string url, int version, object userData)
		{
			this.Url = url;
			this.Version = version;
			this.UserData = userData;
			// Name is everything after the last '/', e.g. ".../ui.hd" gives Name "ui.hd" and
			// Variant "hd". A URL with no '/' gives -1 + 1 = 0, so the whole URL is the name.
			this.Name = url.Substring(url.LastIndexOf('/') + 1);
			int dot = this.Name.IndexOf('.');
			this.Variant = dot < 0 ? string.Empty : this.Name.Substring(dot + 1);
		}

		internal IEnumerator Load(IAssetBundleLoadEvent loadEvent)
		{
			float startTime = Time.realtimeSinceStartup;
			if (loadEvent != null) loadEvent.OnStart(this);

			WWW www = WWW.LoadFromCacheOrDownload(this.Url, this.Version);
			// 結果の通知は次のフレームから (呼んだ側の処理が終わってから)
			yield return null;
			while (!www.isDone)
			{
				// delta is the gain since the last report. Progress starts at 0, so the first
				// delta equals the first reading.
				float delta = www.progress - this.Progress;
				this.Progress = www.progress;
				if (loadEvent != null) loadEvent.OnLoading(this, this.Progress, delta, Time.realtimeSinceStartup - startTime);
				yield return null;
			}

			if (string.IsNullOrEmpty(www.error))
			{
				this.AssetBundle = www.assetBundle;
				// A download with no error can still yield no bundle. That counts as a failure, so
				// Error is non-null whenever AssetBundle is unusable.
				this.Error = this.AssetBundle == null ? "not an asset bundle: " + this.Url : null;
			}
			else
			{
				this.Error = www.error;
			}
			Finish(loadEvent, startTime);
		}

		/// <summary>
		/// 同じバンドルを読み込んでいる (読み込んだ) 別の loader の終わりを待ち、その結果を受け継ぐ
		/// </summary>
		internal IEnumerator Share(AssetBundleLoader loading, IAssetBundleLoadEvent loadEvent)
		{
			float startTime = Time.realtimeSinceStartup;
			if (loadEvent != null) loadEvent.OnStart(this);
			yield return null;
			// Follows the other loader's progress instead of downloading again. The loop ends only
			// when that loader's IsDone turns true.
			while (!loading.IsDone)
			{
				float delta = loading.Progress - this.Progress;
				this.Progress = loading.Progress;
				if (loadEvent != null) loadEvent.OnLoading(this, this.Progress, delta, Time.realtimeSinceStartup - startTime);
				yield return null;
			}
			this.AssetBundle = loading.AssetBundle;
			this.Error = loading.Error;
			Finish(loadEvent, startTime);
		}

		private void Finish(IAssetBundleLoadEvent loadEvent, float startTime)
		{
			// The last report tops progress up to 1 even on failure, so the deltas of one load add
			// up to 1.
			float lastDelta = 1f - this.Progress;
			this.Progress = 1f;
			// IsDone is set before any callback, so handlers and sharing loaders already see the
			// final state.
			this.IsDone = true;
			if (loadEvent == null)
			{
				return;
			}
			loadEvent.OnLoading(this, this.Progress, lastDelta, Time.realtimeSinceStartup - startTime);
			// Callbacks always come in this order: OnLoading, then OnSuccess or OnFailure, then
			// OnStop.
			if (this.Error == null)
			{
				loadEvent.OnSuccess(this);
			}
			else
			{
				loadEvent.OnFailure(this, this.Error);
			}
			loadEvent.OnStop(this);
		}
	}
}
