using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR
{
	/// <summary>
	/// 複数のアセットバンドルを読み込み、進み具合・成功・失敗・完了を IAssetBundleManagerEvent に通知する
	/// </summary>
	public class AssetBundleManager : IAssetBundleLoadEvent
	{
		private readonly IAssetBundleManagerEvent _event;

		private readonly AssetBundleLoadParameter[] _parameters;

		/// <summary>
		/// Loaders in start order; each Start call replaces the list.
		/// </summary>
		private List<AssetBundleLoader> _loaderList = new List<AssetBundleLoader>();

		private bool _parallel;

		/// <summary>
		/// Index of the next parameter to start.
		/// </summary>
		private int _next;

		private int _success;

		private int _failure;

		private float _startTime;

		public AssetBundleManager(IAssetBundleManagerEvent managerEvent, params AssetBundleLoadParameter[] parameters)
		{
			this._event = managerEvent;
			this._parameters = parameters ?? new AssetBundleLoadParameter[0];
		}

		/// <summary>一つずつ順に読み込む</summary>
		public void Start()
		{
			this.Start(false);
		}

		/// <summary>parallel が true なら全部を同時に、false なら一つずつ順に読み込む</summary>
		public void Start(bool parallel)
		{
			this._parallel = parallel;
			this._loaderList = new List<AssetBundleLoader>();
			this._next = 0;
			this._success = 0;
			this._failure = 0;
			this._startTime = Time.realtimeSinceStartup;

			// With nothing to load, OnComplete fires at once, inside Start, with progress 1.
			if (this._parameters.Length == 0)
			{
				this._event.OnComplete(this._loaderList, 0, 0, 0, 0, 1f, 0f);
				return;
			}

			// Sequential mode starts one loader here, and each OnStop starts the next. Parallel
			// mode starts all of them now. Loader callbacks begin a frame later, so the counters
			// are reset before any arrive.
			do
			{
				this.LoadNext();
			}
			while (this._parallel && this._next < this._parameters.Length);
		}

		private void LoadNext()
		{
			if (this._next >= this._parameters.Length)
			{
				return;
			}
			AssetBundleLoadParameter parameter = this._parameters[this._next++];
			// The parameter itself is passed as UserData, so OnSuccess can find the asset names to
			// take out.
			this._loaderList.Add(AssetBundleLoaderManager.LoadAssetBundleFromCacheOrDownload(this, parameter.Url, parameter.Version, parameter));
		}

		/// <summary>
		/// Number of loaders finished, whether they succeeded or failed.
		/// </summary>
		private int Current
		{
			get { return this._success + this._failure; }
		}

		/// <summary>
		/// Averages over all parameters, counting loaders not yet started as 0. With 4 bundles, one
		/// done and one at 0.5, this gives (1 + 0.5) / 4 = 0.375.
		/// </summary>
		private float Progress
		{
			get
			{
				float progress = 0f;
				for (int i = 0, max = this._loaderList.Count; i < max; i++)
				{
					progress += this._loaderList[i].Progress;
				}
				return progress / this._parameters.Length;
			}
		}

		private float ElapsedTime
		{
			get { return Time.realtimeSinceStartup - this._startTime; }
		}

		void IAssetBundleLoadEvent.OnStart(AssetBundleLoader assetBundleLoader)
		{
		}

		void IAssetBundleLoadEvent.OnLoading(AssetBundleLoader assetBundleLoader, float currentProgress, float deltaProgress, float time)
		{
			// Per-bundle figures are dropped here; only the totals are passed on.
			this._event.OnLoadProgress(this._success, this._failure, this.Current, this._parameters.Length, this.Progress, this.ElapsedTime);
		}

		void IAssetBundleLoadEvent.OnSuccess(AssetBundleLoader assetBundleLoader)
		{
			this._success++;
			AssetBundleLoadParameter parameter = assetBundleLoader.UserData as AssetBundleLoadParameter;
			if (parameter != null)
			{
				// Assets are taken out before OnLoadSuccess, so the receiver gets its OnLoadAsset
				// calls first.
				for (int i = 0, max = parameter.AssetNames.Length; i < max; i++)
				{
					this._event.OnLoadAsset(new AssetLoader(assetBundleLoader, parameter.AssetNames[i]));
				}
			}
			this._event.OnLoadSuccess(assetBundleLoader, this._success, this._failure, this.Current, this._parameters.Length, this.Progress, this.ElapsedTime);
		}

		void IAssetBundleLoadEvent.OnFailure(AssetBundleLoader assetBundleLoader, string error)
		{
			this._failure++;
			Debug.Log("AssetBundle " + assetBundleLoader.Url + ": " + error);
			this._event.OnLoadFailure(assetBundleLoader, this._success, this._failure, this.Current, this._parameters.Length, this.Progress, this.ElapsedTime);
		}

		void IAssetBundleLoadEvent.OnStop(AssetBundleLoader assetBundleLoader)
		{
			// Checked in OnStop, after OnSuccess or OnFailure has updated the counts.
			if (this.Current >= this._parameters.Length)
			{
				this._event.OnComplete(this._loaderList, this._success, this._failure, this.Current, this._parameters.Length, this.Progress, this.ElapsedTime);
				return;
			}
			// In sequential mode the next bundle starts only after this one stops.
			if (!this._parallel)
			{
				this.LoadNext();
			}
		}
	}
}
