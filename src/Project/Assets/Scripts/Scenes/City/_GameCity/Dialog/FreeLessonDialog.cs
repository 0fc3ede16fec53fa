/*
 * Fills a dialog with one lesson icon per lesson returned for a unit's level and a category, sets
 * the category's icon and label, then opens the dialog. Icons come from a pool that is reused
 * across calls. New icons are made only when a call needs more than exist, and the extra ones are
 * hidden. A click on any icon is passed to the unit detail dialog in udd.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FreeLessonDialog : DialogScale {

	[SerializeField]
	private UnitDetailDialog udd;
	[SerializeField]
	private GameObject content;
	[SerializeField]
	private GameObject iconPrefab;
	[SerializeField]
	private Image categoryIcon;
	[SerializeField]
	private Text categoryName;
	
	/// <summary>
	/// Pool of icons under content. After a SetInfo call, entry i shows mldList[i], and entries
	/// past the lesson count are inactive rather than destroyed.
	/// </summary>
	private List<LessonIcon> liList = new List<LessonIcon>();

	public override void Initialize ()
	{
		base.Initialize ();
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
	}
	
	public override void CreatePrefab()
	{
		base.CreatePrefab();
	}
	
	protected override void Reset()
	{
		base.Reset();
	}
	
	/// <summary>
	/// Example: with 3 pooled icons and 5 lessons, two clones are added and all five are shown. A
	/// later call that returns 2 lessons shows icons 0 and 1 and hides icons 2 to 4.
	/// </summary>
	public void SetInfo (TblUnitDto _tud, int _category)
	{
		var mldList = CityDataManager.LoadMstLessonFromNeedLevelAndCategory(_tud.level, _category);

		for (int i = 0, max = mldList.Length; i < max; i++) {
			// udd and the click handler are set once, when the clone is created.
			if (liList.Count <= i) {
				var clone = Instantiate (iconPrefab);
				clone.transform.SetParent (content.transform, false);
				liList.Add(clone.GetComponent<LessonIcon>());
				liList[i].udd = udd;
				liList[i].SetClickAction(ClickLessonIcon);
			}
			liList[i].gameObject.SetActive (true);
            // Every icon gets the success result, false and 0, whatever the lesson is.
            liList[i].SetInfo(mldList[i], _tud, (int)Lesson.Result.Success, false, 0);
		}
		
		for (int i = mldList.Length, max = liList.Count; i < max; i++) {
			liList[i].gameObject.SetActive(false);
		}
		
		categoryIcon.sprite = Resources.Load<Sprite> ("AssetBundle/Common/Image/Icon/LessonIcon/lesson_" + _category, string.Empty);
		categoryName.text = LessonSourceText (_category);
		Open ();
	}
	
	/// <summary>
	/// Passes true as the free flag to udd, whatever _isFree holds.
	/// </summary>
	private void ClickLessonIcon (MstLessonDto _mld, bool _isFree, Sprite _sp, int _freeIdx)
	{
		udd.ClickFreeLessonIcon (_mld, true, _sp, _freeIdx);
	}
	
	/// <summary>
	/// Maps category 1 to 15 to a short label. The label is English when CityDataManager.Language
	/// is English and Japanese otherwise. Any other number gives an empty string.
	/// </summary>
	private string LessonSourceText (int _type)
	{
		switch (_type) {
		case 1 :
			if(CityDataManager.Language == Language.English){
				return "STR";
			}else{
				return "力";
			}
		case 2 :
			if(CityDataManager.Language == Language.English){
				return "INT";
			}else{
				return "賢さ";	
			}
		case 3 :
			if(CityDataManager.Language == Language.English){
				return "AGI";
			}else{
				return "素早さ";	
			}
		case 4 :
			if(CityDataManager.Language == Language.English){
				return "HP";
			}else{
				return "ヒットポイント";	
			}
		case 5 :
			if(CityDataManager.Language == Language.English){
				return "ATK";
			}else{
				return "物理攻撃力";	
			}
		case 6 :
			if(CityDataManager.Language == Language.English){
				return "Magic ATK";
			}else{
				return "魔法攻撃力";	
			}
		case 7 :
			if(CityDataManager.Language == Language.English){
				return "DEF";
			}else{
				return "物理防御力";	
			}
		case 8 :
			if(CityDataManager.Language == Language.English){
				return "Magic DEF";
			}else{
				return "魔法防御力";	
			}
		case 9 :
			if(CityDataManager.Language == Language.English){
				return "Critical";
			}else{
				return "クリティカル";	
			}
		case 10 :
			if(CityDataManager.Language == Language.English){
				return "Hit";
			}else{
				return "命中率";	
			}
		case 11 :
			if(CityDataManager.Language == Language.English){
				return "Avoid";
			}else{
				return "回避";	
			}
		case 12 :
			if(CityDataManager.Language == Language.English){
				return "Vitality";
			}else{
				return "免疫";	
			}
		case 13 :
			if(CityDataManager.Language == Language.English){
				return "DEF through";
			}else{
				return "防御貫通";	
			}
		case 14 :
			if(CityDataManager.Language == Language.English){
				return "Back ATK";
			}else{
				return "バックアタック";	
			}
		case 15 :
			if(CityDataManager.Language == Language.English){
				return "Life absorption";
			}else{
				return "ライフ吸収";	
			}
		default :
			return string.Empty;
		}
	}
}
