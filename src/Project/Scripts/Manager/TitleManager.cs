/*
 * Drives the title screen and its loading. A button press, or a language choice for a user with no
 * stored id, starts the inherited initialization task. When that task finishes, FinishTask queues
 * the asset bundles listed here, plus one bundle per owned unit after a cache reset. The manager
 * is its own bundle-loader listener: it maps loader progress onto the loading bar and switches
 * scenes once on completion. The static RegisterAndLogin coroutine registers or logs in the user
 * and animates a label until a callback fires; it reaches the instance through Inatance, so Start
 * must have run first.
 */
using JALNEDOR;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TitleManager : Initialize, IAssetBundleManagerEvent
{
	#region Field

	/// <summary>
	/// PlayerPrefs key for the cache-reset marker. CleanCache compares it with 5, and
	/// RegisterAndLogin waits for the cache only while it is still 0.
	/// </summary>
	const string CleanCacheKey = "TitleManager.RegisterAndLogin.cleanCacheKey";

	[SerializeField]
	private Scene _nextScene;

	[SerializeField]
	private LoadingProgress _loadingProgress = null;

	[SerializeField]
	private GameObject _loading = null;

	[SerializeField]
	private GameObject _startView;

	[SerializeField]
	private Text _version;

	[SerializeField]
	private GameObject _languageView;

	private AssetBundleManager _assetBundleManager = null;

	/// <summary>
	/// Static so that a flag set by the static CleanCache survives until the next FinishTask, which
	/// clears it and queues the unit bundles.
	/// </summary>
	private static bool _loadUnit = false;

	private int _index = 0;

	private int _maxIndex = 0;

	private float _progress = 0.0f;

	private bool _isClickButton = false;

	private	bool _loadNextScene = false;

	/// <summary>
	/// Bundles loaded after every initialization; each entry is the main URL plus a bundle name,
	/// paired with a number passed unchanged to AssetBundleLoadParameter.
	/// </summary>
	private readonly AssetBundleLoadParameter[] _assetBundleLoadParameter = new AssetBundleLoadParameter[]
	{
		new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "bg", 2),
		new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "fieldback", 3),
		new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "fieldfront", 2),
		new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "ui", 12),
		new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "building", 2),
		new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "obstacle", 2),
		new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "decoration", 2),
		new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "icon", 6),
		new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "tutorial", 6),
		new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "bgm", 2),
		new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "se", 2)
	};

	#endregion

	#region Property

	public static TitleManager Inatance { get; private set; }

	public static SceneStack NextScene { get; set; }

	/// <summary>
	/// Adds the bundle loader's position to the base initialization position, so one counter runs
	/// through both phases.
	/// </summary>
	public override int CurrentIndex { get { return base.CurrentIndex + this._index; } }

	public int AllIndex { get { return base.MaxIndex + this._maxIndex; } }

	public float Progress
	{
		get
		{
			return this._progress;
		}

		set
		{
			if (this._progress > 1.0f)
			{
				this._progress = 1.0f;
			}
			else
			{
				this._progress = value;
			}

			this._loadingProgress.Value = this._progress;
		}
	}

	#endregion

	#region Method
	private void Start()
	{
		Utility.SleepTimeout(true);

		Time.fixedDeltaTime = 0.05f;

		// Set here because RegisterAndLogin dereferences Inatance to start the referrer coroutine.
		Inatance = this;

		this._maxIndex = 0;
		this.Progress = 0.0f;

		this._version.text = "Version:" + Application.version;

		if (this._loading != null)
		{
			this._loading.SetActive(false);
		}

		if (this._startView != null)
		{
			this._startView.SetActive(true);
		}
	}

	protected override void OnInitializeProgress(int current, int max)
	{
		base.OnInitializeProgress(current, max);

		// Example: current 3 of max 12 gives 0.25. The float cast keeps the division from
		// truncating to 0.
		this.Progress = (float)current / max;
	}

	protected override void FinishTask()
	{
		base.FinishTask();

		this.Progress = 1.0f;

		if (CityDataManager.Language == Language.English)
		{
			text.text = "During transportation of the material";
		}
		else
		{
			text.text = "資材を運搬中";
		}

		List<AssetBundleLoadParameter> assetBundleLoadParameterList =
			new List<AssetBundleLoadParameter>(this._assetBundleLoadParameter);

		if (_loadUnit)
		{
			// Cleared before use, so unit bundles are queued only on the first load after a cache
			// reset.
			_loadUnit = false;
			List<TblUnitDto> tbl = CityDataManager.userUnit.list;
			for (int i = 0, max = tbl.Count; i < max; i++)
			{
				MstUnitDto mu = CityDataManager.LoadMstUnitFromId(tbl[i].unitId);
				// Units whose master or base record is missing are skipped; the rest of the list
				// is still built.
				if (mu == null) { continue; }
				MstUnitBaseDto mubd = CityDataManager.LoadMstUnitBaseFromId(mu.unitBaseId);
				if (mubd == null) { continue; }
				assetBundleLoadParameterList.Add
				(
					new AssetBundleLoadParameter(Define.AssetBundleMainUrl + "monster" + mubd.id, 1)
				);
			}
		}

		// Passing this makes the manager the listener for the On* callbacks below. The bar is then
		// reset to 0, and OnLoadProgress refills it during bundle loading.
		this._assetBundleManager = new AssetBundleManager(this, assetBundleLoadParameterList.ToArray());
		this._assetBundleManager.Start(false);
		this.Progress = 0;
	}

	public void OnLoadProgress(int success, int failure, int current, int all, float progress, float time)
	{
		this._index = current;
		this.Progress = (float)current / all;
	}

	public void OnLoadSuccess(AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time)
	{
		this._index = current;
		this.Progress = (float)current / all;
	}

	public void OnLoadFailure(AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time)
	{
	}

	public void OnComplete(List<AssetBundleLoader> assetBundleLoaderList, int success, int failure, int current, int all, float progress, float time)
	{
		this._index = current;

		this.Progress = 1.0f;

		if (this._loading != null)
		{
			this._loading.SetActive(false);
		}

		this.LoadNextScene();
	}

	public void OnLoadAsset(AssetLoader assetLoader)
	{
	}

	public void ClickButton()
	{
		if (_isClickButton)
		{
			return;
		}

		_isClickButton = true;

		if (this._startView != null)
		{
			this._startView.SetActive(false);
		}

		// With no stored id, the language view is shown and this call returns; ClickLanguage
		// starts the task later.
		if (string.IsNullOrEmpty(UserStatus.GenerateId))
		{
			if (this._languageView != null)
			{
				this._languageView.SetActive(true);
			}
			return;
		}

		if (this._loading != null)
		{
			this._loading.SetActive(true);
		}
		this.StartTask();
	}

	public void LoadNextScene()
	{
		if (_loadNextScene)
		{
			return;
		}
		_loadNextScene = true;
		StartCoroutine(LoadNextSceneExecute());
	}

	private IEnumerator LoadNextSceneExecute()
	{
		// The scene switch happens three frames after the coroutine starts, so the changes made in
		// OnComplete are rendered before it.
		yield return null;

		yield return null;
		yield return null;

		if (NextScene == null)
		{
			MainManager.LoadScene(null, this._nextScene.ToString());
		}
		else
		{
			MainManager.LoadScene(NextScene);
		}
	}

	public static IEnumerator RegisterAndLogin(Text text)
	{
		ServiceStack<TblUserDtoMirror> login = null;

		bool success = false;
		bool failure = false;

		// On success the master list is stored only when it is non-empty, and the mail address is
		// taken from the entry with id 1. The success flag is set even when the payload is
		// missing, so the loop below still ends.
		Action<TblUserDtoMirror> loginSuccess = (TblUserDtoMirror tblUserDto) =>
			{
				if (tblUserDto != null && tblUserDto.tblUserDto != null && tblUserDto.tblUserDto.mstMainDtoList != null)
				{
					if (tblUserDto.tblUserDto.mstMainDtoList.Count > 0)
					{
						CityDataManager.MstMainDtoList = tblUserDto.tblUserDto.mstMainDtoList;

						for (int i = 0, max = CityDataManager.MstMainDtoList.Count; i < max; i++)
						{
							if (CityDataManager.MstMainDtoList[i] == null)
							{
								continue;
							}
							if (CityDataManager.MstMainDtoList[i].id == 1)
							{
								ContactManager.MailAddress = CityDataManager.MstMainDtoList[i].string01;
							}
						}
					}
				}
				success = true;
				return;
			};

		Action loginFailure = () =>
			{
				login = null;
				failure = true;
				return;
			};

		// With no stored id, the marker is updated without clearing the cache. Login starts inside
		// the registration callback, and only when registration returns a generateId, which is
		// stored first.
		if (string.IsNullOrEmpty(UserStatus.GenerateId))
		{
			CleanCache(false);
			UserService.RegisterUser
			(
				(TblUserDtoMirror tblUserDto) =>
				{
					if (tblUserDto == null || string.IsNullOrEmpty(tblUserDto.generateId))
					{
						loginFailure();
					}
					else
					{
						UserStatus.GenerateId = tblUserDto.generateId;
						Inatance.StartCoroutine(Referrer.RegisterReferrerType(Service.Base, UserStatus.GenerateId, FileExtensions.SaveStorageDirectory + "Referrer.txt"));
						login = UserService.LoginUser(loginSuccess, loginFailure);
					}
					return;
				},
				loginFailure
			);
		}
		else if (login == null)
		{
			// While the marker is still 0, the cache is not cleared until Unity reports it ready.
			if (PlayerPrefs.GetInt(CleanCacheKey, 0) == 0)
			{
				while (!Caching.ready)
				{
					yield return null;
				}
			}
			CleanCache(true);
			Inatance.StartCoroutine(Referrer.RegisterReferrerType(Service.Base, UserStatus.GenerateId, FileExtensions.SaveStorageDirectory + "Referrer.txt"));
			login = UserService.LoginUser(loginSuccess, loginFailure);
		}

		// Frames change once per second. count wraps to 0 after the fourth, so the label shows the
		// word, then one, two and three dots, and repeats.
		string[] t = { "ログイン", "ログイン.", "ログイン..", "ログイン...", };
		int tLength = t.Length;
		var count = 0;

		var update = new Action(() =>
			{
				if (count >= tLength)
				{
					count = 0;
				}
				text.text = t[count++];
			});

		// This is the next whole second of real time. At 2.3 s the target is 3, so the first
		// change comes at 3 s and the next target becomes 4.
		var time = (int)Time.realtimeSinceStartup + 1;

		for (; ; )
		{
			if (time - Time.realtimeSinceStartup < 0)
			{
				time = (int)Time.realtimeSinceStartup + 1;
				update();
			}

			if (success)
			{
				break;
			}

			if (failure)
			{
				Failure();
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// The body runs only while the stored marker is below 5, and it writes 5, so later calls do
	/// nothing. Each run flags the unit bundles for the next load; Unity's cache is cleared only
	/// when clean is true.
	/// </summary>
	private static void CleanCache(bool clean = true)
	{
		if (PlayerPrefs.GetInt(CleanCacheKey, 0) < 5)
		{
			PlayerPrefs.SetInt(CleanCacheKey, 5);
			PlayerPrefs.Save();
			_loadUnit = true;
			if (clean)
			{
				Caching.CleanCache();
				Debug.Log("CleanCache");
			}
		}
	}

	/// <summary>
	/// _idx is cast directly to Language, so the button argument must match that enum. Unlike
	/// ClickButton, this method has no guard against repeated calls.
	/// </summary>
	public void ClickLanguage(int _idx)
	{
		CityDataManager._language = (Language)_idx;

		if (this._languageView != null)
		{
			this._languageView.SetActive(false);
		}

		if (this._loading != null)
		{
			this._loading.SetActive(true);
		}

		this.StartTask();
	}

	#endregion
}
