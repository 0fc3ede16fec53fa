/*
 * Fills a result dialog for a unit whose lesson class or rarity has just gone up, and then opens
 * it. Reset binds the label, the description, the info text and three five-slot Text arrays by
 * looking up child objects named after the Value enum. The row index is therefore shared across
 * valueNames, beforeValues and afterValues: row 0 is class or rarity, rows 1–3 are strength,
 * intelligence and agility figures, and row 4 is a combined power score. SetClassUp and
 * SetRarityUp each recompute the before and after figures from master unit data and
 * CityDataManager status lookups, write the texts in English or Japanese, and call Open last.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StatusUpDialog : DialogScale
{
    #region Elements

    private enum Type
    {
        ClassUp,
        RarityUp
    }

    /// <summary>
    /// The member names are the child object names searched under Before/, After/ and Text/ in
    /// Reset, and the member count sets the length of the three row arrays, so a new member needs
    /// matching child objects.
    /// </summary>
    private enum Value
    {
        Value1,
        Value2,
        Value3,
        Value4,
        Value5
    }

    #endregion

    #region Member

    [SerializeField]
    private Image label;

    [SerializeField]
    private Text des;

    [SerializeField]
    private Text[] valueNames;


    [SerializeField]
    private Text[] beforeValues;

    [SerializeField]
    private Text[] afterValues;

    [SerializeField]
    private Text info;

    #endregion

    #region Methods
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

    protected override void Reset()
    {
        base.Reset();
        // Each FindDeep path must exist under this transform for its binding to be filled.
        label = transform.FindDeep("Label").GetComponent<Image>();
        des = transform.FindDeep("DesFrame/Des").GetComponent<Text>();
        beforeValues = new Text[Enum.GetValues(typeof(Value)).Length];
        afterValues = new Text[Enum.GetValues(typeof(Value)).Length];
        valueNames = new Text[Enum.GetValues(typeof(Value)).Length];
        // Index i pairs the i-th enum name with the i-th array slot; for example, i = 2 binds
        // Before/Value3, After/Value3 and Text/Value3.
        for(int i = 0,max = Enum.GetValues(typeof(Value)).Length;i < max;i++)
        {

            beforeValues[i] = transform.FindDeep("Before/" + Enum.GetNames(typeof(Value))[i]).GetComponent<Text>();
            afterValues[i] = transform.FindDeep("After/" + Enum.GetNames(typeof(Value))[i]).GetComponent<Text>();
            valueNames[i] = transform.FindDeep("Text/" + Enum.GetNames(typeof(Value))[i]).GetComponent<Text>();
        }

        info = transform.FindDeep("InfoFrame/Info").GetComponent<Text>();

    }

    public void SetClassUp(TblUnitDto _tud)
    {
        label.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/tx_class_up");

        // Master units are read by position, so unitId n must sit at index n - 1 of the list.
        MstUnitDto unit = CityDataManager.mstUnit.list[_tud.unitId - 1];

        MstUnitBaseDto unitBase = CityDataManager.LoadMstUnitBaseFromId(unit.unitBaseId);

        if (CityDataManager.Language == Language.English)
        {
            des.text = "Class of the\n" + unitBase.name + " is " + _tud.lessonClass;

            valueNames[0].text = "Class";
            valueNames[1].text = "STR";
            valueNames[2].text = "INT";
            valueNames[3].text = "AGI";
            valueNames[4].text = "Power";
        }
        else
        {
            des.text = unitBase.name + "のクラスが\n" + _tud.lessonClass + "になりました";

            valueNames[0].text = "クラス";
            valueNames[1].text = "力";
            valueNames[2].text = "賢さ";
            valueNames[3].text = "素早さ";
            valueNames[4].text = "パワー";
        }

        // The before column shows the previous class, one below the current lessonClass.
        beforeValues[0].text = (_tud.lessonClass - 1).ToString();
        afterValues[0].text = _tud.lessonClass.ToString();

        // Status for the before column; it differs from the later after-column call only by
        // passing -1 instead of 0 as the third argument.
        MonsterStatus status = CityDataManager.GetMonsterStatusWithLesson(_tud,0,-1,0);

        float thisStr = 0;
        float thisInte = 0;
        float thisAgi = 0;
        // Per-level growth is the master increment plus one share for each rarity step above the
        // base rarity, where a share is the increment divided by base rarity + 1. For example,
        // base rare 1, rarity 3 and addStrLevel 4 give 4 + (2 * 4) / 2 = 8. A base rarity outside
        // 1–3 leaves all three growths at 0.
        switch(unitBase.rare)
        {
        case 1:
            thisStr = unit.addStrLevel + ((_tud.rarity - unitBase.rare) * unit.addStrLevel) / 2.0f;
            thisInte = unit.addInteLevel + ((_tud.rarity - unitBase.rare) * unit.addInteLevel) / 2.0f;
            thisAgi = unit.addAgiLevel + ((_tud.rarity - unitBase.rare) * unit.addAgiLevel) / 2.0f;
            break;
        case 2:
            thisStr = unit.addStrLevel + ((_tud.rarity - unitBase.rare) * unit.addStrLevel) / 3.0f;
            thisInte = unit.addInteLevel + ((_tud.rarity - unitBase.rare) * unit.addInteLevel) / 3.0f;
            thisAgi = unit.addAgiLevel + ((_tud.rarity - unitBase.rare) * unit.addAgiLevel) / 3.0f;
            break;
        case 3:
            thisStr = unit.addStrLevel + ((_tud.rarity - unitBase.rare) * unit.addStrLevel) / 4.0f;
            thisInte = unit.addInteLevel + ((_tud.rarity - unitBase.rare) * unit.addInteLevel) / 4.0f;
            thisAgi = unit.addAgiLevel + ((_tud.rarity - unitBase.rare) * unit.addAgiLevel) / 4.0f;
            break;
        }

        // Base stats gain (i * 5) / 3, with integer division, for each class from 2 up to the
        // previous class; for example, lessonClass 4 adds 10 / 3 = 3 and 15 / 3 = 5, so +8 to each
        // stat.
        int baseStr = unit.str;
        int baseInte = unit.inte;
        int baseAgi = unit.agi;
        for(int i = 2,max = _tud.lessonClass - 1;i <= max;i++)
        {
            baseStr += (i * 5) / 3;
            baseInte += (i * 5) / 3;
            baseAgi += (i * 5) / 3;
        }


        // Stat = base + growth × (level - 1), truncated to int; at level 1 only the base remains.
        int bef_str = (int)(baseStr + (thisStr * (_tud.level - 1)));
        beforeValues[1].text = bef_str.ToString();

        int bef_inte = (int)(baseInte + (thisInte * (_tud.level - 1)));
        beforeValues[2].text = bef_inte.ToString();

        int bef_agi = (int)(baseAgi + (thisAgi * (_tud.level - 1)));
        beforeValues[3].text = bef_agi.ToString();

        // Power is a weighted sum of the status fields plus 3 per skill level, rounded to the
        // nearest int; all four power texts in both methods use this same formula, so the columns
        // compare directly.
        beforeValues[4].text = Mathf.RoundToInt( status.Hp / 5f + status.Atk / 4f + status.Matk / 4f + status.Def / 2f + status.Mdef / 2f + status.Cri * 1f + status.Hit * 1f + status.Avd * 1f + status.Vit * 1f+ status.BreakThrough * 1f + status.BackAttack * 1f+ _tud.skillLevel * 3f).ToString();

        status = CityDataManager.GetMonsterStatusWithLesson(_tud,0,0,0);
        // Adding the current class's own step turns the previous-class base into the current one;
        // with lessonClass 4 that step is 20 / 3 = 6. The growth values are reused because they
        // depend on rarity, not class.
        baseStr += (_tud.lessonClass * 5) / 3;
        baseInte += (_tud.lessonClass * 5) / 3;
        baseAgi += (_tud.lessonClass * 5) / 3;

        bef_str = (int)(baseStr + (thisStr * (_tud.level - 1)));
        afterValues[1].text = bef_str.ToString();

        bef_inte = (int)(baseInte + (thisInte * (_tud.level - 1)));
        afterValues[2].text = bef_inte.ToString();

        bef_agi = (int)(baseAgi + (thisAgi * (_tud.level - 1)));
        afterValues[3].text = bef_agi.ToString();

        afterValues[4].text = Mathf.RoundToInt( status.Hp / 5f + status.Atk / 4f + status.Matk / 4f + status.Def / 2f + status.Mdef / 2f + status.Cri * 1f + status.Hit * 1f + status.Avd * 1f + status.Vit * 1f+ status.BreakThrough * 1f + status.BackAttack * 1f+ _tud.skillLevel * 3f).ToString();

        // Classes 3, 7 and 11 announce an ability slot, and 4, 8 and 12 an added skill effect; any
        // other class hides the info frame by deactivating the Info text's parent.
        switch(_tud.lessonClass)
        {
        case 3:
        case 7:
        case 11:
            if (CityDataManager.Language == Language.English)
            {
                info.text = "Ability slot\nhas been open";
            }
            else
            {
                info.text = "アビリティスロットが\n解放されました";
            }
            info.transform.parent.gameObject.SetActive(true);
            break;
        case 4:
        case 8:
        case 12:
            if (CityDataManager.Language == Language.English)
            {
                info.text = "Additional effect of the skill has been open";
            }
            else
            {
                info.text = "スキルの追加効果が\n解放されました";
            }
            info.transform.parent.gameObject.SetActive(true);
            break;
        default:
            info.transform.parent.gameObject.SetActive(false);
            break;
        }

        // Open runs only after every text has been set.
        Open();
    }

    /// <summary>
    /// Here rows 1–3 show per-level growth instead of stat totals, because rarity is what changes
    /// growth.
    /// </summary>
    public void SetRarityUp(TblUnitDto _tud)
    {
        label.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/tx_rarity_up");

        MstUnitDto unit = CityDataManager.mstUnit.list[_tud.unitId - 1];

        MstUnitBaseDto unitBase = CityDataManager.LoadMstUnitBaseFromId(unit.unitBaseId);

        if (CityDataManager.Language == Language.English)
        {
            des.text = "Rarity of the\n" + unitBase.name + " is now " + _tud.rarity;

            valueNames[0].text = "Rarity";
            valueNames[1].text = "STR Growth";
            valueNames[2].text = "INT Growth";
            valueNames[3].text = "AGI Growth";
            valueNames[4].text = "Power";
        }
        else
        {
            des.text = unitBase.name + "のレアリティが\n" + _tud.rarity + "になりました";

            valueNames[0].text = "レアリティ";
            valueNames[1].text = "力の上昇値";
            valueNames[2].text = "賢さの上昇値";
            valueNames[3].text = "素早さの上昇値";
            valueNames[4].text = "パワー";
        }

        // The previous rarity is taken as one below the current one.
        beforeValues[0].text = (_tud.rarity - 1).ToString();
        afterValues[0].text = _tud.rarity.ToString();

        float str = 0;
        float inte = 0;
        float agi = 0;
        // Before-growth uses rarity - 1 in the same formula as the after-growth below; for
        // example, base rare 2, rarity 4 and increment 3 give 3 + (1 * 3) / 3 = 4.0 before and 3 +
        // (2 * 3) / 3 = 5.0 after.
        switch(unitBase.rare)
        {
        case 1:
            str = unit.addStrLevel + (((_tud.rarity-1) - unitBase.rare) * unit.addStrLevel) / 2.0f;
            inte = unit.addInteLevel + (((_tud.rarity-1) - unitBase.rare) * unit.addInteLevel) / 2.0f;
            agi = unit.addAgiLevel + (((_tud.rarity-1) - unitBase.rare) * unit.addAgiLevel) / 2.0f;
            break;
        case 2:
            str = unit.addStrLevel + (((_tud.rarity-1) - unitBase.rare) * unit.addStrLevel) / 3.0f;
            inte = unit.addInteLevel + (((_tud.rarity-1) - unitBase.rare) * unit.addInteLevel) / 3.0f;
            agi = unit.addAgiLevel + (((_tud.rarity-1) - unitBase.rare) * unit.addAgiLevel) / 3.0f;
            break;
        case 3:
            str = unit.addStrLevel + (((_tud.rarity-1) - unitBase.rare) * unit.addStrLevel) / 4.0f;
            inte = unit.addInteLevel + (((_tud.rarity-1) - unitBase.rare) * unit.addInteLevel) / 4.0f;
            agi = unit.addAgiLevel + (((_tud.rarity-1) - unitBase.rare) * unit.addAgiLevel) / 4.0f;
            break;
        }

        // F1 keeps one decimal, since the division can leave fractions.
        beforeValues[1].text = str.ToString("F1");

        beforeValues[2].text = inte.ToString("F1");

        beforeValues[3].text = agi.ToString("F1");

        // Here -1 goes in the fourth argument, whereas the class dialog puts it in the third.
        MonsterStatus status = CityDataManager.GetMonsterStatusWithLesson(_tud,0,0,-1);

        beforeValues[4].text = Mathf.RoundToInt( status.Hp / 5f + status.Atk / 4f + status.Matk / 4f + status.Def / 2f + status.Mdef / 2f + status.Cri * 1f + status.Hit * 1f + status.Avd * 1f + status.Vit * 1f+ status.BreakThrough * 1f + status.BackAttack * 1f+ _tud.skillLevel * 3f).ToString();


        str = 0;
        inte = 0;
        agi = 0;
        switch(unitBase.rare)
        {
        case 1:
            str = unit.addStrLevel + ((_tud.rarity - unitBase.rare) * unit.addStrLevel) / 2.0f;
            inte = unit.addInteLevel + ((_tud.rarity - unitBase.rare) * unit.addInteLevel) / 2.0f;
            agi = unit.addAgiLevel + ((_tud.rarity - unitBase.rare) * unit.addAgiLevel) / 2.0f;
            break;
        case 2:
            str = unit.addStrLevel + ((_tud.rarity - unitBase.rare) * unit.addStrLevel) / 3.0f;
            inte = unit.addInteLevel + ((_tud.rarity - unitBase.rare) * unit.addInteLevel) / 3.0f;
            agi = unit.addAgiLevel + ((_tud.rarity - unitBase.rare) * unit.addAgiLevel) / 3.0f;
            break;
        case 3:
            str = unit.addStrLevel + ((_tud.rarity - unitBase.rare) * unit.addStrLevel)/4.0f;
            inte = unit.addInteLevel + ((_tud.rarity - unitBase.rare) * unit.addInteLevel) / 4.0f;
            agi = unit.addAgiLevel + ((_tud.rarity - unitBase.rare) * unit.addAgiLevel) / 4.0f;
            break;
        }

        afterValues[1].text = str.ToString("F1");

        afterValues[2].text = inte.ToString("F1");

        afterValues[3].text = agi.ToString("F1");


        status = CityDataManager.GetMonsterStatusWithLesson(_tud,0,0,0);

        afterValues[4].text = Mathf.RoundToInt( status.Hp / 5f + status.Atk / 4f + status.Matk / 4f + status.Def / 2f + status.Mdef / 2f + status.Cri * 1f + status.Hit * 1f + status.Avd * 1f + status.Vit * 1f+ status.BreakThrough * 1f + status.BackAttack * 1f+ _tud.skillLevel * 3f).ToString();

        // No unlock message applies to a rarity increase, so the info frame is hidden.
        info.transform.parent.gameObject.SetActive(false);

        Open();
    }
    #endregion
}
