/*
 * Shows coin, food and a regenerating life meter, and routes button clicks to the search, history
 * and life-purchase dialogs. Open picks the warning or normal view by user level and, at level 30
 * or higher, loads the table; until that load succeeds, Update leaves the countdown blank. After
 * that, Update derives current life from the server time elapsed since the stored update time plus
 * the baseline captured by SetLife. It writes that life back to the user and refreshes the labels
 * only when it changes.
 */
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;
using System;

public class HorTopDialog : DialogScale {
	[SerializeField]
	private Text possessioCoin;
	[SerializeField]
	private Text possessioFood;
	[SerializeField]
	private Image lifeMeter;
	[SerializeField]
	private Text lifeText;
	[SerializeField]
	private GameObject normal;
	[SerializeField]
	private GameObject warning;
	[SerializeField]
	private HorSearchDialog hsd;
	[SerializeField]
	private HorHistoryDialog hhd;
	[SerializeField]
	private HorLifeBuyDialog hld;
	[SerializeField]
	private GameObject lifeBuyButton;
	[SerializeField]
	private Text nextLifeTimeText;
	[SerializeField]
	private TutorialDialog td;
	private int lifeOld;
	private int lifeServer;
	private bool isLoad = false;
	private static Action sq;
	public override void Initialize () {
		base.Initialize ();
		// Removing each handler before adding it keeps a single subscription even if Initialize
		// runs more than once.
		hsd.closeAction -= SetUserInfo;
		hsd.closeAction += SetUserInfo;
		hhd.closeAction -= SetUserInfo;
		hhd.closeAction += SetUserInfo;
		hld.closeAction -= SetUserInfo;
		hld.closeAction += SetUserInfo;
		hld.closeAction -= SetLife;
		hld.closeAction += SetLife;
	}

	public override void Open () {
		base.Open ();
		warning.SetActive(CityDataManager.User.level < 30);
		normal.SetActive(CityDataManager.User.level >= 30);

		SetUserInfo ();
		// Once a load has succeeded, isLoad stops later opens from repeating it. A failed load
		// only logs, so the next Open tries again.
		if (CityDataManager.User.level >= 30 && !isLoad) {
			td.SetInfo(TutorialType.Resource);
			
			Service.Execute<TblHor>(ServiceAuthor.Cytevel, Cytevel.LoadTblHor, null, null, null, true,
				(r) => {
				CityDataManager.tblHor = r;
				SetLife();
				isLoad = true;
				return;
			}
			, () => {
				Debug.Log("Failure");
                return;
			}
			);
		}
	}

	private void SetUserInfo() {
		possessioCoin.text = CityDataManager.User.coin.ToString();
		possessioFood.text = CityDataManager.User.food.ToString();
		if (lifeBuyButton != null) {
			lifeBuyButton.gameObject.SetActive(CityDataManager.User.horLife < Define.HOR_LIFE_MAX && CityDataManager.User.horLifeBuyCount < Define.HOR_LIFE_BUY_MAX);
		}
		if (lifeMeter != null) {
			lifeMeter.fillAmount = (float)CityDataManager.User.horLife / Define.HOR_LIFE_MAX;
		}
		if (lifeText != null) {
			lifeText.text = CityDataManager.User.horLife + "/" + Define.HOR_LIFE_MAX;
		}
	}

	/// <summary>
	/// Records current life as the baseline that Update adds recovered points to. It is therefore
	/// re-run after the table loads and after the life-purchase dialog closes.
	/// </summary>
	private void SetLife() {
		lifeServer = CityDataManager.User.horLife;
		lifeOld = CityDataManager.User.horLife;
	}

	public void ClickRobButton(int _idx) {
		if (CityDataManager.User.horLife <= 0) {
			hld.SetInfo();
		} else {
			hsd.SetInfo(_idx);
		}
	}

	public void ClickHistoryButton() {
		hhd.Open ();
	}

	void Update() {
		if (CityDataManager.User == null || !isLoad || CityDataManager.User.horLife >= Define.HOR_LIFE_MAX) {
			if (nextLifeTimeText) {
				nextLifeTimeText.text = string.Empty;
			}
			return;
		}
		DateTime updateDatetime = CityDataManager.User.horUpdateDatetime;
		DateTime serverTimeTemp = Service.ServerTime;
		TimeSpan ts = serverTimeTemp - updateDatetime;

		// Integer division counts only whole recovery periods. For example, 2.5 elapsed periods
		// with a baseline of 3 gives 5, which is then clamped to the range 0 to the max.
		int life = ((int)ts.TotalSeconds / Define.HOR_LIFE_RECOVERY_TIME) + lifeServer;

		if(life < 0){
        	life = 0;
		} else if (Define.HOR_LIFE_MAX < life) {
			life = Define.HOR_LIFE_MAX;
		}
		CityDataManager.User.horLife = life;
		if (lifeOld != life) {
			lifeOld = life;
			SetUserInfo();
		}
		TimeSpan next = TimeSpan.FromSeconds(0);
		double seconds = ts.TotalSeconds;
		// Keeps only the part of the current period that has already elapsed, so in the example
		// above the countdown shows half a period left.
		if(seconds > Define.HOR_LIFE_RECOVERY_TIME){
			seconds %= Define.HOR_LIFE_RECOVERY_TIME;
		}
		next = Define.HOR_LIFE_MAX > CityDataManager.User.horLife ? TimeSpan.FromSeconds(Define.HOR_LIFE_RECOVERY_TIME).Subtract(TimeSpan.FromSeconds(seconds)) : TimeSpan.FromSeconds(0);
		if (nextLifeTimeText != null) {
			if(CityDataManager.Language == Language.English) {
				nextLifeTimeText.text = "Next recovery time " + new DateTime().Add(next).ToString("H:mm:ss");
			}else{
				nextLifeTimeText.text = "回復まで " + new DateTime().Add(next).ToString("H:mm:ss");
			}
		}
	}
}
