/*
 * Lets the player buy extra PvP lives with jewels. SetInfo resets the daily purchase count when
 * the stored purchase time falls on a different calendar day from server time. It then shows
 * either the remaining count and the next price, or a warning, and opens the dialog. ClickOKButton
 * charges the price SetInfo stored in jewelNum, so SetInfo must run first.
 */
using UnityEngine;
using uTools;
using System;
using UnityEngine.UI;

public class PvpLifeBuyDialog : DialogScale
{
	[SerializeField] private Text leftLimit;		// 本日の残り回数
	[SerializeField] private Text needJewel;		// 現在消費ジュエル
	private int jewelNum;		// 消費値

	[SerializeField] private GameObject reset;		// 表示物
	[SerializeField] private GameObject warning;	// 表示物

	[SerializeField] private ShopDialog sd;		// ジュエルショップ

	private static Action og;	// 追加アクション

	public void SetInfo()
	{
		// ResetJudge
		DateTime userTime = CityDataManager.User.pvpLifeBuyDatetime;
		DateTime nowTime = Service.ServerTime;
		// Reset
		if (userTime.Day != nowTime.Day ||
		    userTime.Month != nowTime.Month ||
		    userTime.Year != nowTime.Year)
		{
			// リセット処理
			CityDataManager.User.pvpLifeBuyCount = 0;
		}

		int alreadyCount = CityDataManager.User.pvpLifeBuyCount;
		// 回数切れ
		if ((Define.JEWEL_PER_ADD_PVP_LIFE.Length - alreadyCount) <= 0)
		{
			reset.SetActive(false);
			warning.SetActive(true);
		}
		else
		{
			reset.SetActive(true);
			warning.SetActive(false);

			leftLimit.text = (Define.JEWEL_PER_ADD_PVP_LIFE.Length - alreadyCount).ToString();
			int countNum = alreadyCount;
			// 一番でかいのはMAX
			if (countNum > (Define.JEWEL_PER_ADD_PVP_LIFE.Length - 1))
			{
				countNum = Define.JEWEL_PER_ADD_PVP_LIFE.Length - 1;
			}
			// The price table is indexed by purchases already made; e.g. with 3 entries and 1
			// bought, the dialog shows 2 left and charges entry [1].
			jewelNum = Define.JEWEL_PER_ADD_PVP_LIFE[countNum];
			needJewel.text = jewelNum.ToString();
		}

		Open ();
	}



	// OKボタン押下
	public void ClickOKButton ()
	{
		if (jewelNum > CityDataManager.User.jewel)
		{
			// The close action reruns SetInfo so the dialog reflects jewels bought in the shop,
			// then removes itself.
			sd.SetCloseAction(() => {
				SetInfo();
				sd.RemoveCloseAction();
			});
			sd.Open (0);
			return;
		}

		Service.Execute<TblUserDtoMirror>
			(ServiceAuthor.Peltetix, Peltetix.BuyPvpLife,
			 null, null, null, true,
			 (TblUserDtoMirror res)=>{
				Close();
			},
			 ()=>{
				Debug.LogError("失敗");
			});

	}
}
