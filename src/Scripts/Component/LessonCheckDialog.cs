/*
 * Confirms a single lesson. SetInfo shows its icon, duration and coin price and opens, and
 * ClickYes either sends the player to the shop or asks UnitDetailDialog to start the lesson.
 */
using UnityEngine;
using uTools;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LessonCheckDialog : DialogScale
{
	#region SerializeField

	[SerializeField]
	UnitDetailDialog				udd;
	[SerializeField]
	Image							icon;
	[SerializeField]
	Text							needTime;
	[SerializeField]
	Text							needCoin;

	#endregion

	#region Menber

	/// <summary>
	/// Blocks repeat starts; it is set on the first accepted click and cleared only by the next
	/// SetInfo.
	/// </summary>
	bool							isConnect;
	MstBuildingMenuDto				mbm;
	MstLessonDto					mld;
	Sprite							sp;

	#endregion

	#region Method

	public override void Initialize()
	{
		base.Initialize();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	public override void CreatePrefab()
	{
		base.CreatePrefab();
	}

	public void SetInfo(MstBuildingMenuDto _mbm, MstLessonDto _mld, Sprite _sp)
	{
		mbm = _mbm;
		mld = _mld;
		sp = _sp;

		icon.sprite = _sp;
		isConnect = false;

        // Splits seconds and shows the two largest units; for example 3725 gives 0 d, 1 h, 2 m and
        // 5 s and shows "1h 2m".
        int day = _mld.time / 86400;
        int hour= (_mld.time % 86400) / 3600;
        int minute = (_mld.time % 3600) / 60;
        int second = _mld.time % 60;

        if (0 < day) {
            needTime.text = day.ToString() + "d " + hour.ToString() + "h";
        }
        else if (0 < hour) {
            needTime.text = hour.ToString() + "h " + minute.ToString() + "m";
        }
        else if (0 < minute) {
            needTime.text = minute.ToString() + "m " + second.ToString() + "s";
        }
        else {
            needTime.text = second.ToString() + "s";
        }

		needCoin.text = _mbm.price.ToString ();
		if (CityDataManager.User.coin < _mbm.price) {
			needCoin.text = Define.TEXT_RED (needCoin.text);
		}

		Open ();
	}

	[SerializeField]
	ShopDialog sd;
	public void ClickYes()
	{
		// With too few coins the shop opens instead. Its close action reruns SetInfo with the
		// saved values so the price colour reflects the new balance, then removes itself.
		if (CityDataManager.User.coin < mbm.price) {
			//お金が足りない
			sd.SetCloseAction(()=>{
				SetInfo(mbm, mld, sp);
				sd.RemoveCloseAction();
			});
			sd.Open (1);
			return;
		}
		if (isConnect) {
			return;
		}
		isConnect = true;
		udd.StartLesson ();
	}

	#endregion
}
