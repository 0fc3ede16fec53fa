/*
 * Builds the user level-up popup. SetInfo writes the heading and before/after rows for level and
 * life from the master user table. It then fills a pooled list of LevelUpIcon entries: one for
 * each building whose maximum count rose, and one for each building unlocked at this level with a
 * starting level above 1. Each count increase also sets a per-building PlayerPrefs flag and the
 * building notice, and levels 5 and 30 raise extra notices. The new level is kept until
 * CloseComplete hands it to MstRatingDialog.CheckLevelUpOpen.
 */
using UnityEngine;
using uTools;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class LevelUpDialog : DialogScale
{
	#region SerializeField

	[SerializeField]
	Text							des;
	[SerializeField]
	Text[]							beforeValues;
	[SerializeField]
	Text[]							afterValues;
	[SerializeField]
	GameObject						infoContent;
	[SerializeField]
	GameObject						iconPrefab;

	#endregion

    #region Menber
    /// <summary>
    /// Holds the level from SetInfo until CloseComplete, which passes it on and sets it back to 0.
    /// </summary>
    int _newLvTemp = 0;
	/// <summary>
	/// Icons are created on demand and reused on later level-ups; unused ones are hidden.
	/// </summary>
	List<LevelUpIcon>				iconList = new List<LevelUpIcon>();

	/// <summary>
	/// Its names and count drive the child lookup and the size of both value arrays, so adding a
	/// member needs matching Before and After objects named after it.
	/// </summary>
	enum Value{
		Value1,
		Value2,
		Value3
	}

	#endregion

	#region Method

	protected override void Reset()
	{
		base.Reset();
		des = transform.FindDeep("DesFrame/Des").GetComponent<Text>();
		// Three slots each, one per Value member, filled from children named "Before" or "After"
		// plus the member name, such as BeforeValue1.
		beforeValues = new Text[Enum.GetValues(typeof(Value)).Length];
		afterValues = new Text[Enum.GetValues(typeof(Value)).Length];
		for (int i = 0, iCount = Enum.GetValues(typeof(Value)).Length; i < iCount; i++) {
			beforeValues [i] = transform.FindDeep ("Before" + Enum.GetNames (typeof(Value)) [i]).GetComponent<Text> ();
			afterValues [i] = transform.FindDeep ("After" + Enum.GetNames (typeof(Value)) [i]).GetComponent<Text> ();
		}
		infoContent = transform.FindDeep ("InfoFrame/Content");
	}

	public void SetInfo(int _newLv, int _oldLife)
	{
        _newLvTemp = _newLv;
		if (CityDataManager.Language == Language.English) {
			des.text = "User level\nwent up to " + _newLv.ToString ();
		} else {
			des.text = "ユーザーレベルが\n" + _newLv.ToString () + "に上がりました";
		}

        // The table is indexed by level minus one, so for _newLv 5 the rows are entries 3 and 4;
        // _newLv must be at least 2 and no more than the list's count.
        var before = CityDataManager.mstUserDtoList[_newLv - 2];
        var after = CityDataManager.mstUserDtoList[_newLv - 1];
        int d = 0;

		// Slots 0 and 2 both show the level. Slot 1 shows the life passed in against the old
		// maximum, and afterwards full life at the new maximum, e.g. "12/20" becoming "25/25".
		beforeValues [0].text = "Lv." + (_newLv - 1).ToString ();
		beforeValues [1].text = _oldLife + "/" + before.life.ToString ();
		beforeValues [2].text = "Lv." + (_newLv - 1).ToString ();
		afterValues [0].text = "Lv." + _newLv.ToString ();
		afterValues [1].text = after.life.ToString () + "/" + after.life.ToString ();
		afterValues [2].text = "Lv." + _newLv.ToString ();

		// Each block below follows one pattern: when the new row allows more of a building type,
		// take or create icon d, label it with the new maximum in the current language, set that
		// type's notice key to 1 and advance d.
		if (before.food < after.food) {
			if (iconList.Count <= d) {
				GameObject icon = Instantiate (iconPrefab);
				icon.transform.SetParent (infoContent.transform, false);
				iconList.Add (icon.GetComponent<LevelUpIcon> ());
			}
			iconList [d].gameObject.SetActive (true);
            if (CityDataManager.Language == Language.English) {
                iconList[d].SetInfo((int)BuildingType.Food, "Max number\n<color=#66ff00ff>" + after.food.ToString() + "</color>");
            }
            else {
                iconList[d].SetInfo((int)BuildingType.Food, "最大設置数\n<color=#66ff00ff>" + after.food.ToString() + "</color>");
            }

            // The key is built from the enum name, so renaming a BuildingType member changes which
            // saved flag is written.
            PlayerPrefs.SetInt("BuildingIcon.NoticeStatus.Key." + BuildingType.Food.ToString(), 1);
            UINotice.SetNotice(UINoticeType.Building, true);
            d++;
		}
		if (before.bed < after.bed) {
			if (iconList.Count <= d) {
				GameObject icon = Instantiate (iconPrefab);
				icon.transform.SetParent (infoContent.transform, false);
				iconList.Add (icon.GetComponent<LevelUpIcon> ());
			}
			iconList [d].gameObject.SetActive (true);
            if (CityDataManager.Language == Language.English) {
                iconList[d].SetInfo((int)BuildingType.Bed, "Max number\n<color=#66ff00ff>" + after.bed.ToString() + "</color>");
            }
            else {
                iconList[d].SetInfo((int)BuildingType.Bed, "最大設置数\n<color=#66ff00ff>" + after.bed.ToString() + "</color>");
            }

            PlayerPrefs.SetInt("BuildingIcon.NoticeStatus.Key." + BuildingType.Bed.ToString(), 1);
            UINotice.SetNotice(UINoticeType.Building, true);
            d++;
		}
		if (before.dig < after.dig) {
			if (iconList.Count <= d) {
				GameObject icon = Instantiate (iconPrefab);
				icon.transform.SetParent (infoContent.transform, false);
				iconList.Add (icon.GetComponent<LevelUpIcon> ());
			}
			iconList [d].gameObject.SetActive (true);
            if (CityDataManager.Language == Language.English) {
                iconList[d].SetInfo((int)BuildingType.Mine, "Max number\n<color=#66ff00ff>" + after.dig.ToString() + "</color>");
            }
            else {
                iconList[d].SetInfo((int)BuildingType.Mine, "最大設置数\n<color=#66ff00ff>" + after.dig.ToString() + "</color>");
            }

            PlayerPrefs.SetInt("BuildingIcon.NoticeStatus.Key." + BuildingType.Mine.ToString(), 1);
            UINotice.SetNotice(UINoticeType.Building, true);
            d++;
		}
		if (before.lesson < after.lesson) {
			if (iconList.Count <= d) {
				GameObject icon = Instantiate (iconPrefab);
				icon.transform.SetParent (infoContent.transform, false);
				iconList.Add (icon.GetComponent<LevelUpIcon> ());
			}
			iconList [d].gameObject.SetActive (true);
            if (CityDataManager.Language == Language.English) {
                iconList[d].SetInfo((int)BuildingType.TrainingCenter, "Max number\n<color=#66ff00ff>" + after.lesson.ToString() + "</color>");
            }
            else {
                iconList[d].SetInfo((int)BuildingType.TrainingCenter, "最大設置数\n<color=#66ff00ff>" + after.lesson.ToString() + "</color>");
            }

            PlayerPrefs.SetInt("BuildingIcon.NoticeStatus.Key." + BuildingType.TrainingCenter.ToString(), 1);
            UINotice.SetNotice(UINoticeType.Building, true);
            d++;
		}
		if (before.dojo < after.dojo) {
			if (iconList.Count <= d) {
				GameObject icon = Instantiate (iconPrefab);
				icon.transform.SetParent (infoContent.transform, false);
				iconList.Add (icon.GetComponent<LevelUpIcon> ());
			}
			iconList [d].gameObject.SetActive (true);
            if (CityDataManager.Language == Language.English) {
                iconList[d].SetInfo((int)BuildingType.Dojo, "Max number\n<color=#66ff00ff>" + after.dojo.ToString() + "</color>");
            }
            else {
                iconList[d].SetInfo((int)BuildingType.Dojo, "最大設置数\n<color=#66ff00ff>" + after.dojo.ToString() + "</color>");
            }

            PlayerPrefs.SetInt("BuildingIcon.NoticeStatus.Key." + BuildingType.Dojo.ToString(), 1);
            UINotice.SetNotice(UINoticeType.Building, true);
            d++;
		}
		if (before.dungeon < after.dungeon) {
			if (iconList.Count <= d) {
				GameObject icon = Instantiate (iconPrefab);
				icon.transform.SetParent (infoContent.transform, false);
				iconList.Add (icon.GetComponent<LevelUpIcon> ());
			}
			iconList [d].gameObject.SetActive (true);
            if (CityDataManager.Language == Language.English) {
                iconList[d].SetInfo((int)BuildingType.Cave, "Max number\n<color=#66ff00ff>" + after.dungeon.ToString() + "</color>");
            }
            else {
                iconList[d].SetInfo((int)BuildingType.Cave, "最大設置数\n<color=#66ff00ff>" + after.dungeon.ToString() + "</color>");
            }

            PlayerPrefs.SetInt("BuildingIcon.NoticeStatus.Key." + BuildingType.Cave.ToString(), 1);
            UINotice.SetNotice(UINoticeType.Building, true);
            d++;
		}
		if (before.blacksmith < after.blacksmith) {
			if (iconList.Count <= d) {
				GameObject icon = Instantiate (iconPrefab);
				icon.transform.SetParent (infoContent.transform, false);
				iconList.Add (icon.GetComponent<LevelUpIcon> ());
			}
			iconList [d].gameObject.SetActive (true);
            if (CityDataManager.Language == Language.English) {
                iconList[d].SetInfo((int)BuildingType.BlackSmith, "Max number\n<color=#66ff00ff>" + after.blacksmith.ToString() + "</color>");
            }
            else {
                iconList[d].SetInfo((int)BuildingType.BlackSmith, "最大設置数\n<color=#66ff00ff>" + after.blacksmith.ToString() + "</color>");
            }

            PlayerPrefs.SetInt("BuildingIcon.NoticeStatus.Key." + BuildingType.BlackSmith.ToString(), 1);
            UINotice.SetNotice(UINoticeType.Building, true);
            d++;
		}
		if (before.wood < after.wood) {
			if (iconList.Count <= d) {
				GameObject icon = Instantiate (iconPrefab);
				icon.transform.SetParent (infoContent.transform, false);
				iconList.Add (icon.GetComponent<LevelUpIcon> ());
			}
			iconList [d].gameObject.SetActive (true);
            if (CityDataManager.Language == Language.English) {
                iconList[d].SetInfo((int)BuildingType.Wood, "Max number\n<color=#66ff00ff>" + after.wood.ToString() + "</color>");
            }
            else {
                iconList[d].SetInfo((int)BuildingType.Wood, "最大設置数\n<color=#66ff00ff>" + after.wood.ToString() + "</color>");
            }

            PlayerPrefs.SetInt("BuildingIcon.NoticeStatus.Key." + BuildingType.Wood.ToString(), 1);
            UINotice.SetNotice(UINoticeType.Building, true);
            d++;
		}

		// Buildings of category 0 unlocked exactly at this level get an icon only when their entry
		// level is above 1, showing that level as the maximum.
		List<MstBuildingDto> mbdtoList = CityDataManager.mstBuilding.list;
		for (int i = 0, iCount = mbdtoList.Count; i < iCount; i++) {
			if (mbdtoList [i].category == 0 && mbdtoList [i].unlockUserLevel == _newLv && mbdtoList[i].level > 1) {
				//レベルアップで解禁されて最初のレベルが1でないもの
				if (iconList.Count <= d) {
					GameObject icon = Instantiate (iconPrefab);
					icon.transform.SetParent (infoContent.transform, false);
					iconList.Add (icon.GetComponent<LevelUpIcon> ());
				}
				iconList [d].gameObject.SetActive (true);
				if (CityDataManager.Language == Language.English) {
					iconList[d].SetInfo (mbdtoList [i].type, "Max Level\n<color=#66ff00ff>Lv." + mbdtoList [i].level + "</color>");
				} else {
					iconList[d].SetInfo (mbdtoList [i].type, "最大レベル\n<color=#66ff00ff>Lv." + mbdtoList [i].level + "</color>");
				}
				d++;
			}
		}
		// d now counts the icons used in this call; any left over from an earlier, larger call are
		// hidden.
		for (int i = d, iCount = iconList.Count; i < iCount; i++) {
			iconList [i].gameObject.SetActive (false);
		}

        // Only an exact match on 5 or 30 raises these notices.
        if (_newLv == 5) {
            UINotice.SetNotice(UINoticeType.OrderOpen, true);
        }
        else if (_newLv == 30) {
            UINotice.SetNotice(UINoticeType.Hor, true);
        }

		// Hides the icon area's grandparent container when no icon was shown.
		infoContent.transform.parent.parent.gameObject.SetActive (0 < d);
		Open ();
	}

    protected override void CloseComplete()
    {
        base.CloseComplete();
        // Passes 1 and the stored level on, then clears the level so that a later close without
        // SetInfo passes 0.
        MstRatingDialog.CheckLevelUpOpen(1, _newLvTemp);
        _newLvTemp = 0;
    }

	#endregion
}
