/*
 * Fills one area tile of an extra-content list from a master area record and the player's saved
 * quest records, and passes its click back to the owning dialog. SetInfo sets the icon, name and
 * font size and stores the record for OnClick. It then branches on the area type. Types 1 and 2
 * count remaining daily plays and open on alternate weekdays, type 3 shows stage progress behind a
 * level 20 gate, and type 4 sits behind a level 30 gate. Cover, badge and info text are derived
 * from Service.ServerTime and CityDataManager at call time, so SetInfo must run again to refresh
 * them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ExtraIcon : MonoBehaviour {
    //########
    #region "インスペクター"
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text name;
    [SerializeField]
    private Text info;
    [SerializeField]
    private Button button;
    [SerializeField]
    private GameObject cover;
    [SerializeField]
    private Text coverText;
    /// <summary>
    /// Hidden from the inspector, so it must be assigned in code before SetInfo handles a type 4
    /// area or OnClick runs, since both call into it.
    /// </summary>
    [HideInInspector]
    public ExtraDialog ed;
    [SerializeField]
    private Text noticeCount;
    #endregion
    //########
    #region "変数"
    private MstAreaDto mad;
    #endregion
    //########
    #region "関数"

    public void SetInfo(MstAreaDto _mad)
    {
        icon.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ExtraIcon/extra_" + _mad.type.ToString());
        name.text = _mad.name;

        if (CityDataManager.Language == Language.English)
        {
            name.fontSize = 18;
        }
        else
        {
            name.fontSize = 22;
        }

        mad = _mad;

        // Types without a case leave info, cover, badge and button as an earlier call set them.
        switch (mad.type)
        {
            case 1:
            case 2:
                // Only quest number 1 at difficulty 1 of the area is read, and its dayLimit caps
                // the daily plays for the whole tile.
                MstQuestDto mqd = CityDataManager.LoadMstQuestFromAreaIdAndNoAndDifficult(_mad.id, 1, 1);
                int dayLimit = mqd.dayLimit;
                TblQuestDto tqd = CityDataManager.LoadTblQuestFromQuestId(mqd.id);
                int count = 0;
                if (tqd != null)
                {
                    //日数が変わってたらカウントリセット
                    DateTime updateTime = tqd.updateDatetime;
                    DateTime nowTime = Service.ServerTime;
                    // Compares calendar day, month and year rather than elapsed hours, so a record
                    // from 23:59 yesterday already counts as a new day. The loaded record's
                    // dailyCount is set to 0 before it is read.
                    if (updateTime.Day != nowTime.Day || updateTime.Month != nowTime.Month || updateTime.Year != nowTime.Year)
                    {
                        tqd.dailyCount = 0;
                    }
                    count = tqd.dailyCount;
                }

                if (CityDataManager.Language == Language.English)
                {
                    // Shows remaining plays over the limit: with dayLimit 3 and dailyCount 1 this
                    // reads "2/3", and the badge shows 2.
                    info.text = (dayLimit - count).ToString() + "/" + dayLimit.ToString();
                }
                else
                {
                    info.text = "残り回数 " + (dayLimit - count).ToString() + "/" + dayLimit.ToString();
                }

                noticeCount.text = (dayLimit - count).ToString();

                button.interactable = true;

                if (CityDataManager.Language == Language.English)
                {
                    coverText.text = "Next day";
                }
                else
                {
                    if (_mad.type == 1)
                    {
                        coverText.text = "月、水、金、日 解放";
                    }
                    else
                    {
                        coverText.text = "火、木、土、日 解放";
                    }
                }

                // Sunday opens both types, Monday, Wednesday and Friday open only type 1, and
                // Tuesday, Thursday and Saturday open only type 2. The cover hides the closed
                // type, and the badge shows only when the area is open today and has plays left.
                switch (Service.ServerTime.DayOfWeek)
                {
                    case DayOfWeek.Sunday:
                        cover.SetActive(false);
                        noticeCount.transform.parent.gameObject.SetActive(dayLimit - count > 0);
                        break;
                    case DayOfWeek.Monday:
                    case DayOfWeek.Wednesday:
                    case DayOfWeek.Friday:
                        cover.SetActive(_mad.type != 1 ? true : false);
                        noticeCount.transform.parent.gameObject.SetActive(dayLimit - count > 0 && _mad.type == 1);
                        break;
                    case DayOfWeek.Tuesday:
                    case DayOfWeek.Thursday:
                    case DayOfWeek.Saturday:
                        cover.SetActive(_mad.type != 2 ? true : false);
                        noticeCount.transform.parent.gameObject.SetActive(dayLimit - count > 0 && _mad.type == 2);
                        break;
                }
                break;
            case 3:

                if (CityDataManager.Language == Language.English)
                {
                    coverText.text = "Release at level 20";
                }
                else
                {
                    coverText.text = "Lv.20で解放";

                }
                cover.SetActive(!IsSurvivalOpen());

                // Scans the area's records for ones updated today with a non-zero dailyCount; when
                // several match, the last in array order wins.
                TblQuestDto tqd2 = null;
                TblQuestDto[] tqds = CityDataManager.LoadTblQuestFromAreaId(_mad.id);
                if (tqds != null)
                {
                    for (int i = 0, max = tqds.Length; i < max; i++)
                    {
                        //日数が変わってたらカウントリセット
                        DateTime updateTime = tqds[i].updateDatetime;
                        DateTime nowTime = Service.ServerTime;
                        if (updateTime.Day != nowTime.Day || updateTime.Month != nowTime.Month || updateTime.Year != nowTime.Year)
                        {
                            continue;
                        }

                        if (tqds[i].dailyCount > 0)
                        {
                            tqd2 = tqds[i];
                        }
                    }
                }
                int questNo = 0;
                if (tqd2 != null)
                {
                    mqd = CityDataManager.LoadMstQuestFromId(tqd2.questId);
                    questNo = mqd.no;
                }

                noticeCount.text = string.Empty;
                // The badge carries no number here and appears only when nothing was played today
                // and the area is unlocked.
                noticeCount.transform.parent.gameObject.SetActive(questNo == 0 && IsSurvivalOpen());

                // questNo is the last stage played today, so the next one is shown: 0 gives "1/10
                // Stage", 4 gives "5/10 Stage", and 10 or more gives "Clear!!".
                if (questNo >= 10)
                {
                    info.text = "Clear!!";
                }
                else
                {
                    info.text = (questNo + 1).ToString() + "/10 Stage";

                }
                button.interactable = true;
                break;
            case 4:

                if (CityDataManager.Language == Language.English)
                {
                    coverText.text = "Release at level 30";
                }
                else
                {
                    coverText.text = "Lv.30で解放";

                }
                info.text = string.Empty;
                cover.SetActive(!IsHorOpen());

                noticeCount.text = string.Empty;
                // Whether the badge shows is left entirely to the dialog.
                noticeCount.transform.parent.gameObject.SetActive(ed.GetNoticeHor());

                button.interactable = true;

                break;
        }
    }
    public void OnClick()
    {
        ed.ClickIcon(mad);
    }

    /// <summary>
    /// Static so the level 20 gate can be checked without an icon instance.
    /// </summary>
    public static bool IsSurvivalOpen()
    {
        return CityDataManager.User.level >= 20;
    }

    public static bool IsHorOpen()
    {
        return CityDataManager.User.level >= 30;
    }

    #endregion

}
