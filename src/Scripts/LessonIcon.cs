/*
 * Shows one lesson option for a unit: its stat icon, what it raises, the level and time it needs,
 * how often it has been done, and why it is blocked. SetInfo must run first, because it stores the
 * lesson, unit, completion count and free-slot data that OnEnable, GetComplete, SetDisable and
 * OnClick all read. The first data row after sorting decides the layout. A positive type is a stat
 * lesson with level, time and count rules, and anything else is a free-choice entry that is always
 * clickable. Clicks go to the handlers added through SetClickAction.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class LessonIcon : MonoBehaviour {


    #region "インスペクター"
    [SerializeField]
    private Image lessonIcon;
    [SerializeField]
    private Text lessonDes;
    [SerializeField]
    private Text lessonTime;
    [SerializeField]
    private Text lessonCount;
    [SerializeField]
    private Text unitLevel;

    [SerializeField]
    private Button button;
    [SerializeField]
    private Text errorText;

    /// <summary>
    /// Completion count passed to SetInfo and compared with mld.needCount.
    /// </summary>
    public int count { get; private set; }

    //親クラス
    [HideInInspector]
    public UnitDetailDialog udd;

    [SerializeField]
    private Animator animator;

    #endregion

    #region "変数"

    public MstLessonDto mld;
    private TblUnitDto tud;
    private Action<MstLessonDto, bool, Sprite, int> clickAction;
    [HideInInspector]
    public bool isFree;
    [HideInInspector]
    public int freeIdx;

    #endregion

    #region "関数"

    /// <summary>
    /// Replays the completed or idle animation each time the icon is re-enabled, using the same
    /// rule as GetComplete, so mld must already be set.
    /// </summary>
    void OnEnable()
    {
        if (count >= mld.needCount&&mld.needCount>0)
        {
            animator.Play("Finish2");
        }
        else
        {
            animator.Play("None");
        }
    }

    /// <summary>
    /// A needCount of 0 means no cap, so such a lesson is never complete; with needCount 3, a count
    /// of 3 or more is complete.
    /// </summary>
    public bool GetComplete()
    {
       return  count >= mld.needCount && mld.needCount > 0;
    }

    public void SetInfo(MstLessonDto _mld,TblUnitDto _tud,int _count,bool _isFree,int _freeIdx=0)
    {
        CityDataManager.unitStressRecoverDialog.UnitStressRecoverCheck();

        mld = _mld;
        tud = _tud;
        isFree = _isFree;
        count = _count;
        freeIdx = _freeIdx;

        // The code below reads mlds[0], so the lesson needs at least one data row. The sort fixes
        // which row supplies the icon and the layout.
        List<MstLessonDataDto> mlds = CityDataManager.LoadMstLessonDataFromLessonId(_mld.id);
        mlds.Sort(MstLessonDataDto.CompareData);

        if (CityDataManager.Language == Language.English)
        {
            lessonDes.fontSize = 14;
            unitLevel.fontSize = 13;
            lessonTime.fontSize = 13;
        }
        else
        {
            lessonDes.fontSize = 16;
            unitLevel.fontSize = 16;
            lessonTime.fontSize = 16;
        }

        lessonIcon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/LessonIcon/lesson_"+mlds[0].type.ToString());

        if (_isFree)
        {
            if (CityDataManager.Language == Language.English)
            {
                lessonDes.text="Free:\n";
            }
            else
            {
                lessonDes.text = "フリー訓練:\n";
            }
        }
        else
        {
            lessonDes.text = string.Empty;
        }

        // Builds one line per row, the label plus "+value" for positive types, with no trailing
        // newline. Rows STR 5 and AGI 2 give "STR+5\nAGI+2" after any "Free:" heading.
        for (int i=0,max=mlds.Count;i<max;i++)
        {
            lessonDes.text += LessonSourceText(mlds[i].type);

            if (mlds[i].type > 0)
            {
                lessonDes.text += "+" + mlds[i].value.ToString();
            }


            if (i < max - 1)
            {
                lessonDes.text += "\n";
            }
        }

        if (mlds[0].type > 0)
        {
            if (CityDataManager.Language == Language.English)
            {
                unitLevel.text = "Need Lv:" + mld.needLevel.ToString();
            }
            else
            {
                unitLevel.text = "必要レベル:" + mld.needLevel.ToString();
            }

            // Clickable only when the unit meets needLevel, the lesson has no cap or count is
            // below it, and stress is under 100. With needLevel 10, unit level 12, 2 of 3 done and
            // stress 40, the button is enabled.
            button.interactable = tud.level >= mld.needLevel && (_mld.needCount == 0 || _count < _mld.needCount) && _tud.stress < 100;

            // Splits the seconds into days, hours, minutes and seconds; each remainder drops the
            // larger units already counted.
            int day = _mld.time / 86400;
            int hour = _mld.time % 86400 / 3600;
            int min = _mld.time % 3600 / 60;
            int sec = _mld.time % 60;

            if (CityDataManager.Language == Language.English)
            {
                lessonTime.text = "Need time:";
            }
            else
            {
                lessonTime.text = "必要時間:";
            }

            // Shows only the two largest units: 90061 s (1 day, 1 h, 1 min, 1 s) gives "1d 1h",
            // 3725 s gives "1h 2m", 75 s gives "1m 15s", and 40 s gives "40s".
            if (day > 0)
            {
                lessonTime.text += day.ToString() + "d " + hour.ToString() + "h";
            }
            else if (hour > 0)
            {
                lessonTime.text += hour.ToString() + "h " + min.ToString() + "m";
            }
            else if (min > 0)
            {
                lessonTime.text += min.ToString() + "m "+sec.ToString()+"s";
            }
            else
            {
                lessonTime.text += sec.ToString() + "s";
            }


            // With needCount 0 this reads like "5/0", since no cap applies.
            lessonCount.text = _count.ToString() + "/" + _mld.needCount.ToString();

          

            if (_count >= _mld.needCount && _mld.needCount > 0)
            {
                animator.Play("Finish2");
            }
            else
            {
                animator.Play("None");
            }
        }
        else
        {
            // Free-choice entries carry no level, time or count, and their button is always
            // enabled.
            animator.Play("None");
            lessonCount.text = string.Empty;
            unitLevel.text = string.Empty;
            lessonTime.text = string.Empty;

            button.interactable = true;
        }

        // Hides any error panel left from an earlier SetDisable on each refresh.
        errorText.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// 0 hides the error panel, and 1 to 5 set a reason and show it. Cases 3 and 4 read tud and
    /// mld, so SetInfo must have run. Any other non-zero value shows the panel with whatever text
    /// it last held.
    /// </summary>
    public void SetDisable(int _idx)
    {
        switch (_idx)
        {
            case 1:


                if (CityDataManager.Language == Language.English)
                {
                    errorText.text = "Monster is working";
                }
                else
                {
                    errorText.text = "モンスターは作業中です";
                }
                break;
            case 2:

                if (CityDataManager.Language == Language.English)
                {
                    errorText.text = "There is no training center available";
                }
                else
                {
                    errorText.text = "利用できる訓練所がありません";
                }
                break;
            case 3:
                    // The required building level comes from the menu entry for the unit's
                    // lessonClass step.
                    MstBuildingMenuDto mbmd = CityDataManager.GetLessonMenuFromStep(tud.lessonClass);

                if (CityDataManager.Language == Language.English)
                {
                    errorText.text = "Not enough level training center\nRecuire level:" +mbmd.buildingLevel.ToString();
                }
                else
                {
                    errorText.text = "訓練所のレベルが足りません\n必要レベル:"+ mbmd.buildingLevel.ToString();
                }

                break;
            case 4:

                if (CityDataManager.Language == Language.English)
                {
                    errorText.text = "Not enough level monster\nRecuire level:" + mld.needLevel.ToString();
                }
                else
                {
                    errorText.text = "モンスターのレベルが足りません\n必要レベル:" + mld.needLevel.ToString();
                }
                break;
            case 5:

                if (CityDataManager.Language == Language.English)
                {
                    errorText.text = "Stress of monster has accumulated";
                }
                else
                {
                    errorText.text = "モンスターの疲労が溜まっています";
                }
                break;
        }

        errorText.transform.parent.gameObject.SetActive(_idx > 0 ? true : false);

    }

    /// <summary>
    /// Removing before adding keeps one delegate from being registered twice; different delegates
    /// still stack and all run on click.
    /// </summary>
    public void SetClickAction(Action<MstLessonDto,bool,Sprite,int> _action)
    {
        clickAction -= _action;
        clickAction += _action;
    }

    public void DeleteClickAction()
    {
        clickAction = null;
    }

    public void OnClick()
    {
        if (clickAction != null)
        {
            // Passes the sprite currently shown, which is the one SetInfo loaded unless something
            // else replaced it.
            clickAction(mld,isFree,lessonIcon.sprite,freeIdx);
        }
    }

    /// <summary>
    /// Maps a lesson data type to its label in the current language. -1 is the free-choice
    /// sentence, and unknown codes return an empty string, so a positive unknown type shows only
    /// "+value".
    /// </summary>
    private string LessonSourceText(int _type)
    {
        switch (_type)
        {
            case -1:

                if (CityDataManager.Language == Language.English)
                {
                    return "Choose freely in accodance\nwith the level";
                }
                else
                {
                    return "レベルに応じて\n自由に選択できます";
                }
            case 1:
                if (CityDataManager.Language == Language.English)
                {
                    return "STR";
                }
                else
                {
                    return "力";
                }
            case 2:
                if (CityDataManager.Language == Language.English)
                {
                    return "INT";
                }
                else
                {
                    return "賢さ";
                }
            case 3:
                if (CityDataManager.Language == Language.English)
                {
                    return "AGI";
                }
                else
                {
                    return "素早さ";
                }
            case 4:
                if (CityDataManager.Language == Language.English)
                {
                    return "HP";
                }
                else
                {
                    return "ヒットポイント";
                }
            case 5:
                if (CityDataManager.Language == Language.English)
                {
                    return "ATK";
                }
                else
                {
                    return "物理攻撃力";
                }
            case 6:
                if (CityDataManager.Language == Language.English)
                {
                    return "Magic ATK";
                }
                else
                {
                    return "魔法攻撃力";
                }
            case 7:
                if (CityDataManager.Language == Language.English)
                {
                    return "DEF";
                }
                else
                {
                    return "物理防御力";
                }
            case 8:
                if (CityDataManager.Language == Language.English)
                {
                    return "Magic DEF";
                }
                else
                {
                    return "魔法防御力";
                }
            case 9:
                if (CityDataManager.Language == Language.English)
                {
                    return "Critical";
                }
                else
                {
                    return "クリティカル";
                }
            case 10:
                if (CityDataManager.Language == Language.English)
                {
                    return "Hit";
                }
                else
                {
                    return "命中率";
                }
            case 11:
                if (CityDataManager.Language == Language.English)
                {
                    return "Avoid";
                }
                else
                {
                    return "回避";
                }
            case 12:
                if (CityDataManager.Language == Language.English)
                {
                    return "Vitality";
                }
                else
                {
                    return "免疫";
                }
            case 13:
                if (CityDataManager.Language == Language.English)
                {
                    return "DEF through";
                }
                else
                {
                    return "防御貫通";
                }
            case 14:
                if (CityDataManager.Language == Language.English)
                {
                    return "Back ATK";
                }
                else
                {
                    return "バックアタック";
                }
            case 15:
                if (CityDataManager.Language == Language.English)
                {
                    return "Life absorption";
                }
                else
                {
                    return "ライフ吸収";
                }



            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Lets callers play any animator state by name, outside the complete or idle choice made in
    /// SetInfo and OnEnable.
    /// </summary>
    public void PlayAnimation(string _name)
    {
        animator.Play(_name);
    }

    #endregion
}
