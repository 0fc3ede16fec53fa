/*
 * Counts the shop tabs flagged as updated and shows the count on a badge, with one marker per tab.
 * The shop master data is loaded once per run and kept in static fields, so later instances reuse
 * it. A tab that hasn't been opened this run gets its flag from how many hours have passed since
 * its last saved open time in PlayerPrefs, compared with its updateSpan. Once a tab is opened, its
 * flag follows that tab's ShopScroll.TimeUpdate, which a coroutine polls every 0.5 seconds. The
 * open times of opened tabs are saved again when the application quits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;
using UnityEngine.Purchasing;

public class ShopUpdateFlag : MonoBehaviour
{
	/// <summary>
	/// The tab index is appended to this, so tab 2's time is stored under "LastTime2".
	/// </summary>
	private const string prefsKey = "LastTime";

	public static MstShop _mstShop = null;
 	
	[SerializeField]
	ShopDialog shopDialog;
	[SerializeField]
	ShopScroll[] _shopScroll;
	[SerializeField]
	Image flagImage;
	[SerializeField]
	Image[] shopFlagImages;
	[SerializeField]
	Text text;

	// 初期化は最初だけ
	static bool initialze = false;

    /// <summary>
    /// The failure callback is created on the first Start and reused after that.
    /// </summary>
    static Action pl;

	// ショップ表示を押したかどうか
	static bool[] tabOpend = new bool[7];
	/// <summary>
	/// Flags for this instance, by tab index; UpdateCountText counts the true ones.
	/// </summary>
	bool[] tabFlag = new bool[7];

	Coroutine coroutine;

	void OnEnable()
	{
		// If a required reference is missing, the object turns itself off and the polling loop
		// never starts.
		if(!flagImage || !text || _shopScroll == null || _shopScroll.Length <= 0 || (shopDialog == null))
		{
			this.gameObject.SetActive(false);
			return;
		}

		// Stopping the earlier loop keeps a second enable from running two loops at once.
		if (coroutine != null) {
			StopCoroutine(coroutine);
		}

		coroutine = StartCoroutine(TimeCyecle());
	}

	void Start()
	{
		if (!initialze) {
			MainManager.Instance.SetApplicationQuitEvent(QuitSave);

			// MstShopは基本的にここでしかとらない方針。
			Service.Execute<MstShop>(ServiceAuthor.Abe, Abe.LoadMstShop, null, null, null, r => MstShopGet(r), pl??(pl = () => {Debug.Log("Failure");}));
			initialze = true;
		}
		// 初期化済みなので、初期化時点で保持していた
		else if (_mstShop != null) {
			MstShopGet (_mstShop);
		}

		// タブを開いているときはアップデートを落とさない
		shopDialog.ChengeTabActionSet (ChengeTab);
	}

	private void SaveNowTime(int tab)
	{
		// Stored as text so that MstShopGet can read it back with DateTime.TryParse.
		PlayerPrefs.SetString (prefsKey + tab, Service.ServerTime.ToString());
	}

	// MstShopGet 時に呼び出して、タブを更新する処理。
	// MstShopが、タブに依存する設定だから内部処理。
	void MstShopGet(MstShop mstShop)
	{
		_mstShop = mstShop;
		for (int i = 0; i < _shopScroll.Length && i < mstShop.list.Count; ++i)
		{
			// Tabs with no scroll, updates turned off, or no positive span are never flagged.
			if (_shopScroll [i] == null || mstShop.list [i].updateFlag == 0 || mstShop.list[i].updateSpan <= 0) {
				tabFlag [i] = false;
				continue;
			}
			// タブを開いてたら、オープン判定
			if (tabOpend [i]) {
				continue;
			}
			// 時間読み取れて、かつ更新間隔以上経過してたら
			string last = PlayerPrefs.GetString (prefsKey + i);
			DateTime lastLoginTime;
			if (DateTime.TryParse (last, out lastLoginTime)) {
				var niow = Service.ServerTime;
				var timeSpan = niow - lastLoginTime;

				double wakuwaku = timeSpan.TotalHours;

				// With an updateSpan of 24 and a save made 30 hours ago, 24 < 30, so the tab is
				// flagged.
				tabFlag [i] = mstShop.list [i].updateSpan < wakuwaku;
			} else {
				// 読めないならオープン判定
				tabFlag [i] = true;
			}
		}
		UpdateCountText ();
	}

	IEnumerator TimeCyecle()
	{
		// 止まるとまずいので
		while (true) {
			ShopScrollCheck ();

			// 結構めずらしめのタブだから、ループは短い時間で良さそう。
			yield return new WaitForSeconds (0.5f);
		}
	}


	void ShopScrollCheck()
	{	// 余裕持って回す用
		for (int i = 0, n = _shopScroll.Length; i < n; ++i)
		{
			// Unopened tabs keep the flag set by MstShopGet.
			if (_shopScroll[i] == null || !tabOpend[i])
			{
				continue;
			}
			// タブを限定すべきだけど、そんなに重くもならないかな...
			tabFlag[i] = _shopScroll[i].TimeUpdate();
		}

		UpdateCountText ();
	}

	void UpdateCountText()
	{
		int count = 0;
		for (int i = 0, n = tabFlag.Length; i < n; ++i)
		{
			if (shopFlagImages != null && i < shopFlagImages.Length && shopFlagImages[i] != null) {
				shopFlagImages [i].gameObject.SetActive (tabFlag [i]);
			}

			if (tabFlag[i])
			{
				count++;
			}
		}

		if (count > 0)
		{
			text.text = count.ToString();
			flagImage.gameObject.SetActive(true);
		}
		else
		{
			text.text = string.Empty;
			flagImage.gameObject.SetActive(false);
		}
	}

	void ChengeTab(int tab)
	{
		// This is static, so the opened state lasts across instances for the rest of the run.
		tabOpend [tab] = true;
		SaveNowTime (tab);
		ShopScrollCheck ();
	}

	/// <summary>
	/// Registered through SetApplicationQuitEvent in Start.
	/// </summary>
	void QuitSave()
	{
		for (int i = 0, n = tabOpend.Length; i < n; ++i)
		{
			if (tabOpend [i]) {
				SaveNowTime (i);
			}
		}
	}
}
