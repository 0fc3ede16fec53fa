/*
 * Shows the player's profile panel with name, public id, currencies, level and experience gauge,
 * stamina gauge and monster stress recovery rate, plus toggles for sound effects, music and
 * notifications and a language choice. Initialize wires the toggles to the static mute flags and
 * the notification setting and sets the profile icon. Each enable refreshes the figures from
 * CityDataManager.User and the mstUserDtoList level table, and each Open rewrites the recovery
 * text. UnitIconUpdate is also called by the icon select dialog after the icon changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PersonalDialog : DialogScale
{
    [SerializeField]
    Text name;

    [SerializeField]
    Text id;

    [SerializeField]
    Image[] unitIcon;

    [SerializeField]
    Toggle se;

    [SerializeField]
    Toggle bgm;

    [SerializeField]
    Toggle notification;

    [SerializeField]
    GameObject languegeJP;

    [SerializeField]
    GameObject languegeEN;

    [SerializeField]
    Text coinNum;

    [SerializeField]
    Text diamondNum;

    [SerializeField]
    Text fruitNum;

    [SerializeField]
    Text levelText;

    [SerializeField]
    Image levelGauge;

    [SerializeField]
    Text expText;

    [SerializeField]
    Text lifeText;

    [SerializeField]
    Image lifeGauge;

    [SerializeField]
    Text survivalCoin;

    [SerializeField]
    Text monsterMaxLv;

    [SerializeField]
    Text pvpCoin;

    [SerializeField]
    Text shardCoin;

    [SerializeField]
    Text unitStressRocover;


    [SerializeField]
    LanguageCheckDialog lcd;

    /// <summary>
    /// Listeners are added before isOn is assigned, so the assignment may fire them and write the
    /// same value back; toggle on means sound on, hence the inverted mute flags.
    /// </summary>
    public override void Initialize()
    {
        se.onValueChanged.AddListener((bool r) =>
        {
            SEUpdate(r);
            return;
        }
        );
        bgm.onValueChanged.AddListener((bool r) =>
        {
            BGMUpdate(r);
            return;
        }
        );

        se.isOn = !JALNEDOR.AssetBundleAudioControllerBase.MuteSe;
        bgm.isOn = !JALNEDOR.AssetBundleAudioControllerBase.MuteBgm;

        languegeJP.SetActive(CityDataManager.Language == Language.Japanese);
        languegeEN.SetActive(CityDataManager.Language == Language.English);

        // The notification toggle is optional in the prefab; without it the notification setting
        // is left untouched.
        if (notification != null)
        {
            notification.onValueChanged.AddListener((bool r) =>
            {
                NotificationUpdate(r);
                return;
            });
            notification.isOn = JALNEDOR.Notification.NotificationFlag;
        }
        UnitIconUpdate(PersonalManager.instance.personalUnitIconId);
        base.Initialize();
    }
    /// <summary>
    /// Refreshing on every enable keeps the figures current each time the panel is shown again.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        UpdateInfomation();
    }
    public override void CreatePrefab()
    {
        base.CreatePrefab();
    }
    public override void Open()
    {
        base.Open();

        // While tutorial 3 runs, opening the panel moves the tutorial to its next step, and Close
        // does the same.
        if (TutorialManagerBase.isTutorial && TutorialManagerBase.tutorialId == 3)
        {
            TutorialManagerCity2.SetIndex(TutorialManagerBase.tutorialIdx + 1);
        }

        // The bed rate is rounded to one decimal, so 1.25 becomes 1.3 and is shown as "1.3/h".
        double bedRate = ToHalfAdjust(CityDataManager.unitStressRecoverDialog.GetBedRate(), 1);
        if (CityDataManager.Language == Language.English)
        {
            unitStressRocover.text = "Monster Stress Recovery\n         " + bedRate.ToString("0.0") + "/h";
        }
        else
        {
            unitStressRocover.text = "モンスターストレス回復\n         " + bedRate.ToString("0.0") + "/h";
        }
    }


    public override void Close()
    {
        base.Close();
        if (TutorialManagerBase.isTutorial && TutorialManagerBase.tutorialId == 3)
        {
            TutorialManagerCity2.SetIndex(TutorialManagerBase.tutorialIdx + 1);
        }
    }

    public void UpdateInfomation()
    {
        name.text = CityDataManager.User.name;
        id.text = CityDataManager.User.publicId;
        TblUserDto user = CityDataManager.User;
        coinNum.text = user.coin.ToString();
        diamondNum.text = user.jewel.ToString();
        fruitNum.text = user.food.ToString();

        // 基礎
        var level = CityDataManager.mstUserDtoList[user.level - 1];

        // Level 
        if (CityDataManager.Language == Language.English)
        {
            levelText.text = "Level " + user.level;
        }
        else
        {
            levelText.text = "レベル " + user.level;
        }
        // The next level row is the entry after the current one; at or past the last table entry
        // the current row is reused.
        int index;

        if (user.level >= CityDataManager.mstUserDtoList.Count)
        {
            index = user.level - 1;
        }
        else
        {
            index = user.level;
        }

        var nextLevel = CityDataManager.mstUserDtoList[index];
        // The gauge shows progress within the current level: with level.exp 100, nextLevel.exp 250
        // and user.exp 160 it is 60/150 = 0.4, and the text reads "60/150".
        levelGauge.fillAmount = (user.exp - level.exp) / (float)(nextLevel.exp - level.exp);
        expText.text = (user.exp - level.exp).ToString() + "/" + (nextLevel.exp - level.exp);

        // Stamina
        lifeText.text = user.life + "/" + (level.life);
        // Stamina is shown as a fraction of the current level's maximum life.
        lifeGauge.fillAmount = user.life / (float)level.life;

        // Coin
        survivalCoin.text = user.survivalCoin.ToString();
        pvpCoin.text = user.pvpCoin.ToString();
        shardCoin.text = user.shardCoin.ToString();

        //Unit
        monsterMaxLv.text = "Monster\nMax Lv." + user.level;
    }

    /// <summary>
    /// Rounds half away from zero at iDigits decimals: 1.25 with one digit gives floor(12.5 + 0.5)
    /// / 10 = 1.3, and -1.25 gives ceiling(-12.5 - 0.5) / 10 = -1.3.
    /// </summary>
    public static double ToHalfAdjust(double dValue, int iDigits)
    {
        double dCoef = System.Math.Pow(10, iDigits);

        return dValue > 0 ? System.Math.Floor((dValue * dCoef) + 0.5f) / dCoef :
                            System.Math.Ceiling((dValue * dCoef) - 0.5f) / dCoef;
    }

    /// <summary>
    /// _idx follows the Language enum values; choosing the current language does nothing, and any
    /// other choice is handed to the confirmation dialog lcd.
    /// </summary>
    public void ClickLanguege(int _idx)
    {

        if (_idx != (int)CityDataManager.Language)
        {
            lcd.SetInfo((Language)_idx);
        }
    }


    public void BGMUpdate(bool set)
    {
        JALNEDOR.AssetBundleAudioControllerBase.MuteBgm = !set;
    }

    public void SEUpdate(bool set)
    {
        JALNEDOR.AssetBundleAudioControllerBase.MuteSe = !set;
    }

    public void NotificationUpdate(bool set)
    {
        PersonalManager.instance.NotificationUpdate(set);
    }

    /// <summary>
    /// Every image in unitIcon gets the same sprite, loaded from Resources by the unit's base id;
    /// an unknown unit id is logged and the fixed monster_23 sprite is used.
    /// </summary>
    public void UnitIconUpdate(int unitId)
    {
        MstUnitDto unitData = CityDataManager.LoadMstUnitFromId(unitId);
        if (unitData != null)
        {
            MstUnitBaseDto unitbaseData = CityDataManager.LoadMstUnitBaseFromId(unitData.unitBaseId);
            foreach (Image img in unitIcon)
            {
                img.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + unitbaseData.id.ToString());
            }
        }
        else
        {
            Debug.Log("nitFindUnit : ID=" + unitId);
            foreach (Image img in unitIcon)
            {
                img.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/MonsterIcon/monster_23");
            }
        }

    }

}
