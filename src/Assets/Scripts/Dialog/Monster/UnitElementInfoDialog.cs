/*
 * Computes and shows how strongly each of nine elements affects one unit, in attack or defence
 * mode, with the unit's icon, name and three ability slots. SetInfo keeps its four arguments in
 * fields and builds nine multipliers from CityDataManager.CheckElementRate over the unit's
 * elements. In defence mode it also applies ability reductions, then writes each multiplier as a
 * coloured percentage and calls SetAbilityInfo, which reads the stored unit and building data.
 * SelectButton changes `now` and reruns SetInfo with the stored fields, so SetInfo must have run
 * once before any button is pressed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 編成情報ダイアログ
/// </summary>
public class UnitElementInfoDialog : DialogScale
{
	/// <summary>種類 - 攻撃</summary>
	const int attack = 0;
	/// <summary>種類 - 防御</summary>
	const int defence = 1;

    [SerializeField]
    private Text[] elementTexts;
    [SerializeField]
    private Text name;

    [SerializeField]
	private Image image;

	[SerializeField]
	private GameObject[] abilityCover;
	[SerializeField]
	private Image[] abilityIcon;
	[SerializeField]
	private Text[] abilityName;
    [SerializeField]
    private Image unitElement;

    // 倍率
    private float[] elementParcen = new float[9];

    [SerializeField]
    private Button[] buttons;
    /// <summary>
    /// Mode set by SelectButton to the pressed button index and compared against attack and
    /// defence.
    /// </summary>
    private int now;

	/// <summary>モンスター情報</summary>
	private MonsterStatus _monsterStatus;
	/// <summary>マスタ</summary>
	private MstUnitBaseDto _mubd;
	/// <summary>ユーザー</summary>
	private TblUnitDto _tud;
	/// <summary>施設</summary>
	private BuildingCreator _bc;
	
	/// <summary>
	/// 情報を渡してセット
	/// </summary>
	public void SetInfo(MonsterStatus monsterStatus, MstUnitBaseDto mubd, TblUnitDto tud, BuildingCreator bc)
    {
		_monsterStatus = monsterStatus;
		_mubd = mubd;
		_tud = tud;
		_bc = bc;
		// Resetting to 1 stops multipliers from a previous SetInfo call from piling up, since each
		// one below is multiplied in.
		elementParcen = new float[] { 1, 1, 1, 1, 1, 1, 1, 1, 1 };
		
        // The first element keeps its full rate; each later element is clamped below and
        // multiplied on top.
        for (int i = 0; i < monsterStatus.Element.Length; i++)
        {
            for (int j = 0; j < elementParcen.Length; j++)
            {
                float num = 0;
                // Attack mode passes element j+1 first and the unit's element second; defence mode
                // swaps the two arguments.
                if (now == attack)
                {
                    num = CityDataManager.CheckElementRate((j + 1), monsterStatus.Element[i]);
                }
                else
                {
                    num = CityDataManager.CheckElementRate(monsterStatus.Element[i], (j + 1));
                }
                
                // A later element only nudges the result. Rates above 1 become 1.1 and rates below
                // 1 become 0.9. Example: a first element at 2.0 and a second at 0.5 give 2.0 × 0.9
                // = 1.8, shown as 180%.
                if(i > 0)
                {
                    if(num > 1)
                    {
                        num = 1.1f;
                    }
                    else if(num < 1)
                    {
                        num = 0.9f;
                    }
                }
                
                elementParcen[j] *= num;
            }
        }

		// In defence mode, ability ids 10 to 18 map to elements 1 to 9 (id − 9) and cut that
		// element by value percent. Example: id 12 with value 30 multiplies index 2 by 0.7.
		if(now == defence)
		{
			if(monsterStatus.Abillity != null)
			{
				for(int i = 0; i < monsterStatus.Abillity.Length; i++)
				{
					if(monsterStatus.Abillity[i].id >= 10 && monsterStatus.Abillity[i].id <= 18)
					{
						for(int j = 0; j < elementParcen.Length; j++)
						{
							if(monsterStatus.Abillity[i].id - 9 == (j + 1))
							{
								elementParcen[j] *= (100 - monsterStatus.Abillity[i].value) / 100.0f;
							}
						}
					}
				}
			}
		}
		
        // Walks elementTexts rather than the multiplier array, so at most nine texts can be
        // filled.
        for (int i = 0; i < elementTexts.Length; i++)
        {
            // Multiplier to rounded percent, e.g. 1.8 → 180 → "180%".
            int num = (int)Math.Round(elementParcen[i] * 100);
            elementTexts[i].text = num.ToString() + "%";
            // The colour shows whether the value helps the unit: green for above 1 in attack and
            // below 1 in defence, pink for the reverse. Exactly 1 is made invisible.
            if (elementParcen[i] > 1)
            {
				elementTexts[i].color = now == attack ? new Color(0.2f, 1f, 0f, 1f) : new Color(1f, 0.55f, 0.75f, 1f);
            }
            else if (elementParcen[i] < 1)
            {
				elementTexts[i].color = now == attack ? new Color(1f, 0.55f, 0.75f, 1f) : new Color(0.2f, 1f, 0f, 1f);
            }
            else
            {
                elementTexts[i].color = Color.clear;
            }
        }

        // The element icon path uses the master element number. If no sprite loads, the icon
        // object is hidden.
        if(unitElement != null)
        {
            unitElement.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ElementIcon/element_" + mubd.element.ToString());
        }
        if(unitElement != null && unitElement.sprite == null)
        {
            unitElement.gameObject.SetActive(false);
        }

        image.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/MonsterIcon/monster_" + mubd.id.ToString());
        name.text = mubd.name;

		// Must come after the fields are assigned above, because SetAbilityInfo reads _tud and
		// _bc.
		SetAbilityInfo();
	}

	/// <summary>
	/// 能力情報セット
	/// </summary>
	private void SetAbilityInfo()
	{
		// Sets all three slots to locked-looking: cover on, name blank, icon transparent. Each
		// unlocked branch below then clears its own cover.
		for(int i = 0; i < 3; i ++)
		{
			abilityCover[i].gameObject.SetActive(true);
			abilityName[i].text = string.Empty;
			abilityIcon[i].color = Color.clear;
		}
		
		TblItemDto tid = null;
		MstAbilityDto mad = null;

		// Slots open at lessonClass 3, 7 and 11. An open slot shows an ability only when its id is
		// nonzero, the item record exists and that item's mstType is 6.
		if(_tud.lessonClass >= 3)
		{
			abilityName[0].text = string.Empty;
			abilityCover[0].gameObject.SetActive(false);
			if(_tud.abilityId1 != 0)
			{
				tid = CityDataManager.LoadTblItemFromId(_tud.abilityId1);
				if(tid != null)
				{
					// アビリティ
					if(tid.mstType == 6)
					{
						mad = CityDataManager.LoadMstAbilityFromId(tid.mstId);
						abilityName[0].text = mad.name;
						abilityIcon[0].sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/AbilityIcon/ability_" + mad.id.ToString());
						abilityIcon[0].color = Color.white;
					}
				}
			}
		}
		else
		{
			// A locked slot shows the class that unlocks it, in the current language.
			if (CityDataManager.Language == Language.English)
				abilityName[0].text = "Released in Class 3";
			else
				abilityName[0].text = "クラス3で解放";
		}

		if(_tud.lessonClass >= 7)
		{
			abilityName[1].text = string.Empty;
			abilityCover[1].gameObject.SetActive(false);
			if(_tud.abilityId2 != 0)
			{
				tid = CityDataManager.LoadTblItemFromId(_tud.abilityId2);
				if(tid != null)
				{
					// アビリティ
					if(tid.mstType == 6)
					{
						mad = CityDataManager.LoadMstAbilityFromId(tid.mstId);
						abilityName[1].text = mad.name;
						abilityIcon[1].sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/AbilityIcon/ability_" + mad.id.ToString());
						abilityIcon[1].color = Color.white;
					}
				}
			}
		}
		else
		{
			if (CityDataManager.Language == Language.English)
				abilityName[1].text = "Released in Class 7";
			else
				abilityName[1].text = "クラス7で解放";
		}

		if(_tud.lessonClass >= 11)
		{
			abilityName[2].text = string.Empty;
			abilityCover[2].gameObject.SetActive(false);
			if(_tud.abilityId3 != 0)
			{
				tid = CityDataManager.LoadTblItemFromId(_tud.abilityId3);
				if(tid != null)
				{
					// アビリティ
					if(tid.mstType == 6)
					{
						mad = CityDataManager.LoadMstAbilityFromId(tid.mstId);
						abilityName[2].text = mad.name;
						abilityIcon[2].sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/AbilityIcon/ability_" + mad.id.ToString());
						abilityIcon[2].color = Color.white;
					}
				}
			}
		}
		else
		{
			if (CityDataManager.Language == Language.English)
				abilityName[2].text = "Released in Class 11";
			else
				abilityName[2].text = "クラス11で解放";
		}

		// アカデミーがない場合はその旨を表示
        List<BuildingBase> bbs = _bc.LoadDojoBuilding();
        // With no dojo buildings, every slot's text is replaced by the no-academy message. Covers
        // and icons keep the state set above.
        if(bbs == null || bbs.Count == 0)
		{
			for(int i = 0; i < 3; i ++)
			{
				if (CityDataManager.Language == Language.English)
					abilityName[i].text = "There is no Academy";
				else
					abilityName[i].text = "アカデミーがありません";
			}
		}
	}

    /// <summary>
    /// ボタンを押す
    /// </summary>
    public void SelectButton(int index)
    {
        // Index 0 highlights the first button; any other index highlights the second.
        if (index == 0)
        {
			buttons[0].image.color = Color.white;
            buttons[1].image.color = Color.gray;
        }
        else
        {
			buttons[1].image.color = Color.white;
            buttons[0].image.color = Color.gray;
        }

        // The mode is stored before SetInfo reruns, so the recomputation uses the new mode with
        // the same unit data.
        now = index;
        SetInfo(_monsterStatus, _mubd, _tud, _bc);
    }
}
