/*
 * Level-up preview dialog for a formation unit. CreatePrefab builds the icon list once: owned
 * units first, clickable and long-pressable, then covered icons for master units the user does not
 * own, plus one hidden preview icon. Selecting an owned icon checks it, moves the preview from
 * that icon to its anchor with a coroutine, and calls SetUnitStatus. SetUnitStatus fills current
 * and next-level stats, the experience progress, and the food needed for one or three more levels.
 * SetUnitInfo opens the dialog with a given unit already selected. Only one list icon is checked
 * at a time, tracked by lastSelectIcon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 編成にて、キャラのレベルアップ
/// </summary>
public class UnitLevelUpDialog : DialogScale
{
    /// <summary>
    /// Opened for a long-pressed unit; this dialog then closes.
    /// </summary>
    [SerializeField]
    private UnitDetailDialog udd;

    /// <summary>ユーザーのレベル</summary>
    private List<MstUserDto> mstUserDto;

    /// <summary>アイコンのコンテント</summary>
    [SerializeField]
    private GameObject iconContent;
    /// <summary>アイコンのプレハブ</summary>
    [SerializeField]
    private GameObject iconPrefab;
    /// <summary>クリックしたアイコン</summary>
    private CityMonsterIcon previewIcon;
	/// <summary>
	/// List icon currently checked; its check is removed whenever another selection or a
	/// deselection replaces it.
	/// </summary>
	private CityMonsterIcon lastSelectIcon;
    [SerializeField]
    private GameObject iconPosition;

    /// <summary>アニメーション時間</summary>
    private float moveCount;
    [SerializeField]
    private Text[] beforeInfo;
    [SerializeField]
    private Text[] afterInfo;
    [SerializeField]
    private Text unitExp;
    [SerializeField]
    private Button button1;
    [SerializeField]
    private Button button3;
    [SerializeField]
    private Text foodValue1;
    [SerializeField]
    private Text foodValue3;
    [SerializeField]
    private Text possessionFood;

	/// <summary>モンスターアイコンたち</summary>
	private CityMonsterIcon[] cmis;
	
	/// <summary>
	/// アニメーション時間
	/// </summary>
	private float moveTime { get { return 0.5f; } }

    /// <summary>
    /// ユニット情報
    /// </summary>
    private enum UnitInfo
    {
        /// <summary>
        /// The order gives the indexes into beforeInfo and afterInfo, and the names match the child
        /// objects looked up under Before/ and After/ in Reset.
        /// </summary>
        Level,
        Str,
        Inte,
        Agi,
        Power
    }

    /// <summary>
    /// 参照のセット
    /// </summary>
    protected override void Reset()
    {
        base.Reset();
        // Binds fields by hierarchy path, so renaming these child objects breaks the lookups.
        iconContent = transform.FindDeep("MonsterScroll/Content").gameObject;
        iconPosition = transform.FindDeep("MonsterIconPosition").gameObject;
        beforeInfo = new Text[Enum.GetValues(typeof(UnitInfo)).Length];
        afterInfo = new Text[Enum.GetValues(typeof(UnitInfo)).Length];
        for (int i = 0; i < Enum.GetValues(typeof(UnitInfo)).Length; i++)
        {
            beforeInfo[i] = transform.FindDeep("Before/" + Enum.GetNames(typeof(UnitInfo))[i]).GetComponent<Text>();
            afterInfo[i] = transform.FindDeep("After/" + Enum.GetNames(typeof(UnitInfo))[i]).GetComponent<Text>();
        }
        unitExp = transform.FindDeep("Status/Exp").GetComponent<Text>();
        button1 = transform.FindDeep("LevelUpField/Button1").GetComponent<Button>();
        button3 = transform.FindDeep("LevelUpField/Button3").GetComponent<Button>();
        foodValue1 = transform.FindDeep("Button1/Value").GetComponent<Text>();
        foodValue3 = transform.FindDeep("Button3/Value").GetComponent<Text>();
        possessionFood = transform.FindDeep("PossessionFood/Frame/Value").GetComponent<Text>();
    }

    public override void Initialize()
    {
        base.Initialize();
        
        // ユーザーのレベル情報
        mstUserDto = CityDataManager.mstUserDtoList;

        // Food owned is written once here and is not refreshed by SetUnitStatus.
        possessionFood.text = CityDataManager.User.food.ToString();

        // Starts with placeholder stats and both level-up buttons disabled.
        SetUnitStatus(null);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    /// <summary>
    /// プレハブの生成
    /// </summary>
    public override void CreatePrefab()
    {
		// 最初だけ作成
		if (this.previewIcon != null)
		{
			// previewIcon is created last in this method, so a non-null value means the list
			// already exists and is not rebuilt.
			return;
		}

        base.CreatePrefab();

		List<TblUnitDto> units = CityDataManager.userUnit.list;
		List<MstUnitDto> muds = CityDataManager.mstUnit.list;

		// This array is replaced at the end by the built list, whose length is owned units plus
		// master units with no owned copy.
		cmis = new CityMonsterIcon[muds.Count];
		
		List<CityMonsterIcon> list = new List<CityMonsterIcon>();
		// Owned units get select and detail actions and no cover.
		for(int i = 0, iMax = units.Count; i < iMax; i ++)
		{
			GameObject obj = GameObject.Instantiate(iconPrefab);
			CityMonsterIcon cmi = obj.GetComponentInChildren<CityMonsterIcon>();
			cmi.SetInfo(units[i]);
			cmi.SetClickAction(SelectUnit);
			cmi.SetPressAction(OpenDetailDialog);
			cmi.SetCover(false);
			list.Add(cmi);
			obj.transform.SetParent(iconContent.transform, false);
		}
		
		// A master unit is skipped if any owned unit has its id. The rest get covered icons with
		// no click or press action, so they cannot be selected.
		for(int i = 0, iMax = muds.Count; i < iMax; i ++)
		{
			bool flag = false;

			for(int j = 0, jMax = units.Count; j < jMax; j ++)
			{
				if(muds[i].id == units[j].unitId)
				{
					flag = true;
					break;
				}
			}
			
			if(flag) continue;
			GameObject obj = GameObject.Instantiate(iconPrefab);
			CityMonsterIcon cmi = obj.GetComponentInChildren<CityMonsterIcon>();
			cmi.SetInfo(muds[i].id);
			cmi.SetCover(true);
			list.Add(cmi);
			obj.transform.SetParent(iconContent.transform, false);
		}

		cmis = list.ToArray();

        GameObject previewIcon = GameObject.Instantiate(iconPrefab);
        previewIcon.transform.SetParent(iconPosition.transform, false);
        // The `true` argument lets GetComponentsInChildren find the component even on inactive
        // children; the first match is used.
        this.previewIcon = previewIcon.GetComponentsInChildren<CityMonsterIcon>(true)[0];
        this.previewIcon.SetCover(false);
        this.previewIcon.SetClickAction(ClickSelectIcon);
        this.previewIcon.SetPressAction(OpenDetailDialog);
        previewIcon.SetActive(false);
    }
    
    /// <summary>
    /// Clicking the preview deselects: it hides the preview, unchecks the last list icon and clears
    /// the stats. lastSelectIcon must already be set.
    /// </summary>
    private void ClickSelectIcon(CityMonsterIcon _cmi)
    {
        this.previewIcon.transform.parent.gameObject.SetActive(false);
        lastSelectIcon.SetCheck(false);
        SetUnitStatus(null);
    }
    
    /// <summary>
    /// ユニットを選択したとき
    /// </summary>
    /// <param name="_cmi"></param>
    private void SelectUnit(CityMonsterIcon _cmi)
    {
        // 既にチェックが入っている場合はキャンセルする
        if (_cmi.ActiveCheck())
        {
            // Clicking an already-checked icon toggles it off instead of reselecting it.
            _cmi.SetCheck(false);
            previewIcon.transform.parent.gameObject.SetActive(false);
            SetUnitStatus(null);
            return;
        }

		// 選択を外す
		if(lastSelectIcon != null)
		{
			// Unchecks the previous icon so only one stays checked.
			lastSelectIcon.SetCheck(false);
		}

		lastSelectIcon = _cmi;

        _cmi.SetCheck(true);
        TblUnitDto unitInfo = CityDataManager.LoadTblUnitFromUnitId(_cmi.unitId);
        previewIcon.SetInfo(unitInfo);
        previewIcon.transform.parent.gameObject.SetActive(true);
        // The preview starts at the clicked icon's world position; the coroutine then pulls its
        // local position back to zero.
        previewIcon.transform.parent.position = _cmi.transform.position;

        // Restarts the shared timer so the new move runs its full moveTime.
        moveCount = 0;
        StartCoroutine(UpdateIconPosition());
        SetUnitStatus(unitInfo);
    }

    /// <summary>
    /// Long press opens the detail dialog for that unit and closes this one.
    /// </summary>
    private void OpenDetailDialog(CityMonsterIcon _cmi)
    {
        TblUnitDto unitInfo = CityDataManager.LoadTblUnitFromUnitId(_cmi.unitId);
        udd.SetUnit(unitInfo);
        udd.Open();
        Close();
    }

    /// <summary>
    /// ユニットの情報を渡す
    /// </summary>
    /// <param name="_tud"></param>
    public void SetUnitInfo(TblUnitDto _tud)
    {
        // The preview icon exists only after CreatePrefab; OnEnable is called here when it is
        // still missing, before it is used below.
        if (previewIcon == null)
        {
            OnEnable();
        }

        this.previewIcon.SetInfo(_tud);
        // Placed straight at its anchor with no move animation.
        previewIcon.transform.parent.SetLocalPosition(Vector3.zero);
        previewIcon.transform.parent.gameObject.SetActive(true);
        SetUnitStatus(_tud);
		
        if (lastSelectIcon != null)
        {
            lastSelectIcon.SetCheck(false);
        }

		// Checks the list icon for this unit. If none matches, nothing in the list stays checked.
		for(int i = 0, iMax = cmis.Length; i < iMax; i ++)
		{
			if(cmis[i].unitId == _tud.unitId)
			{
				lastSelectIcon = cmis[i];
				lastSelectIcon.SetCheck(true);
				break;
			}
		}

        // Opens only after the preview, stats and check have been set.
        this.Open();
    }
	
	/// <summary>
	/// ステータスをセット
	/// </summary>
	/// <param name="_tud"></param>
	private void SetUnitStatus(TblUnitDto _tud)
	{
		// 情報が来ていない場合はテキストをすべて空表示に置換
		if(_tud == null)
		{
            // Without a unit, every field shows a placeholder and both buttons are disabled.
            for (int i = 0; i < Enum.GetValues(typeof(UnitInfo)).Length; i++)
            {
                beforeInfo[i].text = "--";
                afterInfo[i].text = "--";
            }

            unitExp.text = "---";
            foodValue1.text = "x0";
            foodValue3.text = "x0";

            button1.interactable = false;
            button3.interactable = false;

			return;
		}
		
		MonsterStatus ms = CityDataManager.GetMonsterStatusWithLesson(_tud, 0, 0, 0);
		
		MstUnitDto mud = CityDataManager.LoadMstUnitFromId(_tud.unitId);
		MstUnitBaseDto mubd = CityDataManager.LoadMstUnitBaseFromId(mud.unitBaseId);
		
		float addStr = 0;
		float addInte = 0;
		float addAgi = 0;
		// Per-level growth grows with rarity above the base rarity. Each extra rarity step adds
		// half the base growth at base rare 1, a third at 2 and a quarter at 3. Example:
		// addStrLevel 4, base rare 1, rarity 3 → 4 + (2 × 4)/2 = 8. Any other base rare leaves
		// growth at 0.
		switch(mubd.rare)
		{
		case 1:
			addStr = mud.addStrLevel + ((_tud.rarity - mubd.rare) * mud.addStrLevel) / 2.0f;
			addInte = mud.addInteLevel + ((_tud.rarity - mubd.rare) * mud.addInteLevel) / 2.0f;
			addAgi = mud.addAgiLevel + ((_tud.rarity - mubd.rare) * mud.addAgiLevel) / 2.0f;
			break;
		case 2:
			addStr = mud.addStrLevel + ((_tud.rarity - mubd.rare) * mud.addStrLevel) / 3.0f;
			addInte = mud.addInteLevel + ((_tud.rarity - mubd.rare) * mud.addInteLevel) / 3.0f;
			addAgi = mud.addAgiLevel + ((_tud.rarity - mubd.rare) * mud.addAgiLevel) / 3.0f;
			break;
		case 3:
			addStr = mud.addStrLevel + ((_tud.rarity - mubd.rare) * mud.addStrLevel) / 4.0f;
			addInte = mud.addInteLevel + ((_tud.rarity - mubd.rare) * mud.addInteLevel) / 4.0f;
			addAgi = mud.addAgiLevel + ((_tud.rarity - mubd.rare) * mud.addAgiLevel) / 4.0f;
			break;
		}
		
		int str = mud.str;
		int inte = mud.inte;
		int agi = mud.agi;
		
		// Class bonus adds i*5/3 with integer division for each class from 2 to lessonClass.
		// Example: class 3 adds 10/3 = 3 plus 15/3 = 5, so +8. Class 1 or lower adds nothing.
		for(int i = 2, iMax = _tud.lessonClass; i <= iMax; i ++)
		{
			str += i * 5 / 3;
			inte += i * 5 / 3;
			agi += i * 5 / 3;
		}
		
		// Stat at level L is base + growth × (L − 1), truncated by the int cast. Example: str 20,
		// growth 8, level 5 → 52.
		int strBefore = (int)(str + addStr * (_tud.level - 1));
		int inteBefore = (int)(inte + addInte * (_tud.level - 1));
		int agiBefore = (int)(agi + addAgi * (_tud.level - 1));
		
		beforeInfo[(int)UnitInfo.Level].text = _tud.level.ToString();
		beforeInfo[(int)UnitInfo.Str].text = strBefore.ToString();
		beforeInfo[(int)UnitInfo.Inte].text = inteBefore.ToString();
		beforeInfo[(int)UnitInfo.Agi].text = agiBefore.ToString();
		beforeInfo[(int)UnitInfo.Power].text = Mathf.RoundToInt(ms.Hp / 5.0f + ms.Atk / 4.0f + ms.Matk / 4.0f + ms.Def / 2.0f + ms.Mdef / 2.0f + ms.Cri + ms.Hit + ms.Avd
            + ms.Vit + ms.BreakThrough + ms.BackAttack + _tud.skillLevel * 3.0f).ToString();
		
		int afterLevel = _tud.level;
		MonsterStatus msAfter;
		// The count of user level rows acts as the maximum level. At that level the "after" column
		// repeats the current values.
		if(_tud.level < CityDataManager.mstUserDtoList.Count)
		{
			// レベルが上がったときのステータス
			msAfter = CityDataManager.GetMonsterStatusWithLesson(_tud, 1, 0, 0);
			afterLevel ++;
		}
		else
		{
			msAfter = ms;
		}
		
		int strAfter = (int)(str + addStr * (afterLevel - 1));
		int inteAfter = (int)(inte + addInte * (afterLevel - 1));
		int agiAfter = (int)(agi + addAgi * (afterLevel - 1));
		
		afterInfo[(int)UnitInfo.Level].text = afterLevel.ToString();
		afterInfo[(int)UnitInfo.Str].text = strAfter.ToString();
		afterInfo[(int)UnitInfo.Inte].text = inteAfter.ToString();
		afterInfo[(int)UnitInfo.Agi].text = agiAfter.ToString();
		afterInfo[(int)UnitInfo.Power].text = Mathf.RoundToInt(msAfter.Hp / 5.0f + msAfter.Atk / 4.0f + msAfter.Matk / 4.0f + msAfter.Def / 2.0f + msAfter.Mdef / 2.0f + msAfter.Cri + msAfter.Hit + msAfter.Avd
            + msAfter.Vit + msAfter.BreakThrough + msAfter.BackAttack + _tud.skillLevel * 3.0f).ToString();
		
		// 経験値
		if (_tud.level < CityDataManager.mstUserDtoList.Count)
		{
			// Rows hold cumulative experience, with row level−1 for the current level. Example:
			// rows 0, 100, 250; level 2 with exp 130 → "30/150". At maximum level the previous
			// band is shown instead.
			unitExp.text = (_tud.exp - mstUserDto[_tud.level - 1].expUnit)
				+ "/" + (mstUserDto[_tud.level].expUnit - mstUserDto[_tud.level - 1].expUnit);
		}
		else
		{
			unitExp.text = (_tud.exp - mstUserDto[_tud.level - 2].expUnit)
				+ "/" + (mstUserDto[_tud.level - 1].expUnit - mstUserDto[_tud.level - 2].expUnit);
		}
		
		// 必要な経験値
		int exp = _tud.exp;
		int needExp = 0;
		
		// 主食
		if(_tud.level < CityDataManager.mstUserDtoList.Count)
		{
			// Food for one level is the next threshold minus current exp, e.g. 250 − 130 = 120.
			// The button is enabled only if the user has that much food.
			needExp = mstUserDto[_tud.level].expUnit - exp;
			button1.interactable = needExp <= CityDataManager.User.food;
		}
		else
		{
			button1.interactable = false;
		}
		// At maximum level needExp stays 0, so this shows "x0".
		foodValue1.text = "x" + needExp;
		
		// ごちそう
		int needFoodValue = 0;
		// The three-level cost uses row level+2, the threshold for level+3. It needs three levels
		// still available, otherwise the button is disabled and "x0" is shown.
		if(_tud.level + 2 < CityDataManager.mstUserDtoList.Count)
		{
			needFoodValue = mstUserDto[_tud.level + 2].expUnit - exp;
			button3.interactable = needFoodValue <= CityDataManager.User.food;
		}
		else
		{
			button3.interactable = false;
		}
		foodValue3.text = "x" + needFoodValue;
    }

    /// <summary>
    /// アイコンが移動する動き
    /// </summary>
    private IEnumerator UpdateIconPosition()
    {
        // Each frame lerps from the current position with t = moveCount/moveTime. On the last pass
        // t reaches at least 1, and since Lerp clamps t, the icon lands exactly at zero.
        while (moveTime > moveCount)
        {
            moveCount += Time.deltaTime;
            previewIcon.transform.parent.localPosition = Vector3.Lerp(previewIcon.transform.parent.localPosition, Vector3.zero, moveCount / moveTime);
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// レベルアップ計算
    /// </summary>
    public void LevelUp(int _add)
    {
    }
}
