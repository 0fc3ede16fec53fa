/*
 * Shows the cost of running all remaining lessons of a unit's current lesson class at once.
 * SetInfo loads the class's lesson ids, counts how many times each is required and how many the
 * unit's history already covers, and shows one pooled icon per lesson still needed. It then totals
 * price and time. ClickButton starts the bulk lesson through UnitDetailDialog, or opens the shop
 * when coins fall short.
 */
using UnityEngine;
using uTools;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class LessonProductionDialog : DialogScale
{
	#region SerializeField

	[SerializeField]
	Text						needTime;
	[SerializeField]
	Text						needCoin;
	[SerializeField]
	GameObject					iconContent;
	[SerializeField]
	GameObject					iconPrefab;
	[SerializeField]
	UnitDetailDialog			udd;
	[SerializeField]
	GameObject					execute;
	[SerializeField]
	GameObject					warning;

	#endregion

	#region Menber

	int price;
	MstBuildingMenuDto			mbm;
	TblUnitDto					tud;
	MstUnitBaseDto				mubd;
	/// <summary>
	/// Pooled icons reused across calls; extra ones are hidden, not destroyed.
	/// </summary>
	List<Image>					iconList = new List<Image>();

	#endregion

	#region Method

	public void SetInfo(TblUnitDto _tud, MstUnitBaseDto _mubd)
	{
		tud = _tud;
		mubd = _mubd;
		MstLessonClassDto[] mlc = CityDataManager.LoadMstLessonClassFromPatternAndStep (_mubd.classPatternId, _tud.lessonClass);
		// The class may list a lesson id more than once; the repeats are counted below as
		// lessonCount.
		int[] lessonIds = new int[mlc.Length];
		for (int i = 0, max = mlc.Length; i < max; i++) {
			lessonIds [i] = mlc [i].lessonId;
		}
		List<MstLessonDto> mldList = CityDataManager.LoadMstLessonFromId (lessonIds);
		List<DataCount> dcList = new List<DataCount>();
		for (int i = 0, icount = mldList.Count; i < icount; i++) {
			if (mldList [i].id == 1 || mldList[i].needLevel > _tud.level) {
				//トレーニングかレベルが足りない
				continue;
			}
			DataCount dc = new DataCount (mldList [i]);
			for (int j = 0, jcount = lessonIds.Length; j < jcount; j++) {
				if (mldList [i].id == lessonIds [j]) {
					dc.lessonCount++;
				}
			}
			dcList.Add (dc);
		}
		// History rows for this unit at this lesson class; each matching row lowers that lesson's
		// remaining count by one.
		List<HstLessonDto> hldList = CityDataManager.LoadHstLessonFromUnitIdAndLessonStep (_tud.id, _tud.lessonClass);
		int count = 0;
		for (int i = 0, icount = dcList.Count; i < icount; i++) {
			for (int j = 0, jcount = hldList.Count; j < jcount; j++) {
				if (hldList [j].lessonId == dcList [i].mld.id) {
					dcList [i].hstCount++;
				}
			}
			if (0 < dcList [i].GetNeedCount ()) {
				//必要数が0でなかったらカウント
				List<MstLessonDataDto> mldd = CityDataManager.LoadMstLessonDataFromLessonId (dcList [i].mld.id);
				// Sorted so the first data row picks the icon sprite, which needs at least one
				// data row for each lesson still needed.
				mldd.Sort (new Comparison<MstLessonDataDto> (MstLessonDataDto.CompareData));
				if (iconList.Count <= count) {
					GameObject icon = Instantiate (iconPrefab);
					icon.transform.SetParent (iconContent.transform, false);
					iconList.Add (icon.GetComponent<Image> ());
				}
				iconList [count].gameObject.SetActive (true);
				iconList [count].sprite = Resources.Load<Sprite> ("AssetBundle/Common/Image/Icon/LessonIcon/lesson_" + mldd [0].type.ToString ());
				count++;
			}
		}
		for (int i = count, icount = iconList.Count; i < icount; i++) {
			iconList [i].gameObject.SetActive (false);
		}

		int allCount = 0;//消費数
		int allTime = 0;//消費時間
		// Example: two lessons still needing 2 and 1 runs of 600 and 1800 seconds give allCount 3
		// and allTime 3000, shown as "50m 0s", with a price of three times the menu price.
		for (int i = 0, imax = dcList.Count; i < imax; i++) {
			allCount += dcList [i].GetNeedCount ();
			allTime += dcList [i].GetNeedCount () * dcList [i].mld.time;
		}
		if (0 < allCount) {
			//1以上ならセット
			mbm = CityDataManager.GetLessonMenuFromStep (_tud.lessonClass);
			// The class's menu price is charged once per remaining run.
			price = mbm.price * allCount;
			if(price > CityDataManager.User.coin){
				needCoin.text = Define.TEXT_RED (price.ToString ());
			}else{
				needCoin.text = price.ToString ();
			}
            int day = allTime / 86400;
            int hour = (allTime % 86400) / 3600;
            int minute = (allTime % 3600) / 60;
            int second = allTime % 60;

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
			warning.SetActive(false);
			execute.SetActive (true);
		}else{
			warning.SetActive(true);
			execute.SetActive (false);
		}

		Open ();
	}

	public void ClickButton()
	{
		// As in the single-lesson dialog, the shop's close action rebuilds this dialog so the
		// totals and colour are refreshed.
		if (CityDataManager.User.coin < price) {
			//お金が足りない
			sd.SetCloseAction(()=>{
				SetInfo(tud, mubd);
				sd.RemoveCloseAction();
			});
			sd.Open (1);
			return;
		}
		udd.StartBulkLesson (mbm);
	}

	#endregion

	[SerializeField]
	ShopDialog sd;

	#region Class

	/// <summary>
	/// Per-lesson tally of required runs against runs already in history.
	/// </summary>
	class DataCount{
		public MstLessonDto mld;
		public int lessonCount;
		public int hstCount;
		public DataCount(MstLessonDto _mld){
			mld = _mld;
		}
		/// <summary>
		/// needCount times lessonCount minus hstCount, floored at zero; for example, needCount 3
		/// and lessonCount 2 with hstCount 4 give 2, and with hstCount 7 give 0.
		/// </summary>
		public int GetNeedCount(){
			int result = mld.needCount * lessonCount - hstCount;
			if (result < 0) {
				result = 0;
			}
			return result;
		}
	}

	#endregion
}
