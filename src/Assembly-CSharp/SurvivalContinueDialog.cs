/*
 * Sells one survival continue per calendar day for jewels. Update reruns CheckCanBuy every frame,
 * which toggles the reset and warning panels against server time. ClickOKButton opens the shop
 * when jewels are short, or otherwise buys on the server. After a purchase, BuySuccess reloads the
 * unit table and hands on to the ready dialog's formation step.
 */
using UnityEngine;
using UnityEngine.UI;

public class SurvivalContinueDialog : DialogScale
{
	[SerializeField] Text leftLimit;
	[SerializeField] Text needJewel;
	int jewelNum;
	[SerializeField] GameObject reset;
	[SerializeField] GameObject warning;
	[SerializeField] ShopDialog sd;
	[SerializeField] SurvivalReadyDialog srd;
	bool canBuy;

	void Update()
	{
		CheckCanBuy ();
	}

	public bool CheckCanBuy()
	{
		var last = CityDataManager.User.survivalContinueDatetime;
		var now = Service.ServerTime;
		// Day, month and year are compared separately, so 23:59 and 00:01 on the next day already
		// count as different days and allow a purchase.
		canBuy = last.Day != now.Day || last.Month != now.Month || last.Year != now.Year;
		if (!canBuy)
		{
			reset.SetActive (false);
			warning.SetActive (true);
		}
		else
		{
			reset.SetActive (true);
			warning.SetActive (false);
			leftLimit.text = "1";
			jewelNum = Define.JEWEL_PER_CONTINUE_SURVIVAL;
			needJewel.text = jewelNum.ToString();
		}
		return canBuy;
	}

	public void SetInfo()
	{
		CheckCanBuy ();
		Open ();
	}

	public void ClickOKButton()
	{
		if (jewelNum > CityDataManager.User.jewel)
		{
			sd.SetCloseAction (delegate {
				SetInfo();
				// The close action removes itself, so later shop closes do not reopen this dialog.
				sd.RemoveCloseAction();
			});
			sd.Open (0);
		}
		else
		{
			Service.Execute<TblUserDtoMirror>
				(ServiceAuthor.Peltetix, Peltetix.BuySurvivalContinue, null,null,null,true,
					(r) =>
					{
						BuySuccess ();
						Close ();
					},
					()=>
					{
						Debug.LogError("失敗");
					}
				);
		}
	}

	public void BuySuccess()
	{
		Service.Execute<TblUnit>
			(ServiceAuthor.Cytevel, Cytevel.LoadTblUnit, null, null, null,
				(TblUnit result) => {
					CityDataManager.userUnit = result;
					if(srd != null)
					{
						srd.ClickFormationButton ();
					}
				},
				() => {
					// error
					Debug.Log ("Failure");
				});
	}
}
