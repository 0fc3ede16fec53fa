/*
 * Shows how many extra life purchases remain today and what the next one costs, then buys one or
 * sends the player to the shop. The daily count is reset locally when the last purchase date
 * differs from today's server date. The price is taken from a per-purchase jewel table indexed by
 * how many have already been bought today. When jewels run short, the shop opens with a one-time
 * close action that recomputes this dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class HorLifeBuyDialog : DialogScale
{
	[SerializeField]
	private Text leftLimit;

	[SerializeField]
	private Text needJewel;
	/// <summary>
	/// Price shown by the last SetInfo call; ClickOKButton compares it with the user's jewels.
	/// </summary>
	private int jewelNum;

	[SerializeField]
	private GameObject reset;

	[SerializeField]
	private GameObject warning;

	[SerializeField]
	private ShopDialog sd;

	public Action closeAction;

	public void SetInfo()
	{
		DateTime time = CityDataManager.User.horLifeBuyDatetime;
		DateTime now = Service.ServerTime;
		// Compares day, month and year separately, so any purchase from an earlier calendar day
		// resets the count to zero.
		if(time.Day != now.Day || time.Month != now.Month || time.Year != now.Year)
			CityDataManager.User.horLifeBuyCount = 0;
		int count = CityDataManager.User.horLifeBuyCount;
		// Remaining purchases equal the table length minus today's count; for a table of 3 entries
		// and a count of 1, 2 remain and the price is entry 1.
		if(Define.JEWEL_PER_ADD_HOR_LIFE.Length - count <= 0)
		{
			reset.SetActive(false);
			warning.SetActive(true);
		}
		else
		{
			reset.SetActive(true);
			warning.SetActive(false);
			leftLimit.text = (Define.JEWEL_PER_ADD_HOR_LIFE.Length - count).ToString();
			int jpn = count;
			// Caps the index at the table's last entry.
			if(jpn > Define.JEWEL_PER_ADD_HOR_LIFE.Length - 1)
				jpn = Define.JEWEL_PER_ADD_HOR_LIFE.Length - 1;
			jewelNum = Define.JEWEL_PER_ADD_HOR_LIFE[jpn];
			needJewel.text = jewelNum.ToString();
		}
		Open();
	}

	public void ClickOKButton()
	{
		if(jewelNum > CityDataManager.User.jewel)
		{
			// The close action reruns SetInfo so the shown price and limit match the jewels after
			// shopping, then removes itself so it runs only once.
			sd.SetCloseAction(() =>
				{
					SetInfo();
					sd.RemoveCloseAction();
				});
			sd.Open(0);
		}
		else
		{
			Service.Execute<TblUserDtoMirror>(ServiceAuthor.Cytevel, Cytevel.BuyHorLife, null, null, null, true, (r) =>
				{
					Close();
				}, () =>
				{
					Debug.LogError("失敗");
				});
		}
	}

	public override void Close()
	{
		if(closeAction != null)
			closeAction();
		base.Close();
	}
}
