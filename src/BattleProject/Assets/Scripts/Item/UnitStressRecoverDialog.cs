/*
 * Lists the player's units with their stress next to two recovery items chosen by toggles.
 * CreatePrefab builds one hidden icon per master unit, once. OnEnable restores the list position
 * and calls Sort, which first applies passive stress decay and then fills the icons with sorted
 * user units. Clicking a stressed unit uses one selected item through the server, lowers the
 * unit's stress by the item's int3 and redraws. Passive decay counts whole intervals of
 * Define.UNITSTRESS_LIFE_RECOVERY_TIME since `lastUnitStressRecoverTime` and multiplies them by a
 * bed rate taken from the total bed level.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

//=============================================================================
// [概要] 大分類：ダイアログ 中分類：ストレス回復アイテム表示
// [機能]
//=============================================================================
public class UnitStressRecoverDialog : DialogScale
{
	//-------------------------------------------------------------------------
	// SerializeField参照
	//-------------------------------------------------------------------------
	[SerializeField] private GameObject content = null;
	[SerializeField] private GameObject iconPrefab = null;
	[SerializeField] private BuildingCreator buildingCreator = null;

    private CityMonsterIcon[] cmis;
    [SerializeField] private ItemDialog itemDialog = null;
    [SerializeField]
    private ItemIcon[] itemIcons = new ItemIcon[2];
    [SerializeField]
    private UnityEngine.UI.Toggle[] toggles = new UnityEngine.UI.Toggle[2];

    /// <summary>
    /// Parallel to itemIcons and recoverItemIds; filled by ItemIconUpdate, with null where the
    /// player has no record.
    /// </summary>
    private TblItemDto[] tid = new TblItemDto[2];
    [SerializeField] private UnityEngine.UI.Text itemDesText = null;

    //-------------------------------------------------------------------------
    // 非SerializeField参照
    //-------------------------------------------------------------------------
    public int nowSelectIdx = 0;
	/// <summary>
	/// Item master ids per toggle index; index i drives itemIcons[i] and toggles[i].
	/// </summary>
	[HideInInspector] public int[] recoverItemIds = { 9, 10 };

	//-------------------------------------------------------------------------
	// メンバー変数
	//-------------------------------------------------------------------------
	private DateTime lastUnitStressRecoverTime;
	/// <summary>
	/// Guards the asynchronous use request; cleared in the result handler or on each early return.
	/// </summary>
	private bool unitStressRecoverConnecting = false;

    //-------------------------------------------------------------------------
    // メンバー関数
    //-------------------------------------------------------------------------

	// 画面再表示用
	private Vector3 initializePosition = Vector3.zero;
	protected override void OnEnable()
	{
		// The first enable records the content position, and later enables put the list back
		// there.
		if (initialize)
		{
			initializePosition = content.gameObject.transform.localPosition;
		}
		else
		{
			content.gameObject.transform.localPosition = initializePosition;
		}

		base.OnEnable();
		Sort();
	}

    public override void Open()
    {

        // All toggles are switched off before base.Open and only the selected one is switched back
        // on afterwards.
        for (int i = 0, max = toggles.Length; i < max; i ++)
            toggles[i].isOn = false;

        base.Open();

        toggles[nowSelectIdx].isOn = true;

        ItemIconUpdate();
        SelectToggle(nowSelectIdx);
    }

    //アイテムの更新
    public void ItemIconUpdate() {
		
		for ( int i = 0 , max = itemIcons.Length; i < max; i++)
        {
			// A null record passed on shows 0 and covers the icon.
			tid[i] = CityDataManager.LoadTblItemFromMstTypeAndMstId(2, this.recoverItemIds[i]);
			itemIcons[i].SetInfoUnitStressDialog(tid[i]);
		}

        InteractableSet();
    }

    //アイテム所持数による挙動の更新
    private void InteractableSet() {
        for (int i = 0 , max = itemIcons.Length; i < max; i++)
        {
            // A covered icon, meaning zero stock or no record, makes its toggle non-interactable.
            bool flag = !itemIcons[i].isCover();
            toggles[i].interactable = flag;
        }

        if (!toggles[nowSelectIdx].interactable)
        {
            itemIcons[nowSelectIdx].SetCheck(false);
        }
    }


    //アイテム取得
    public bool HaveRecoverItem()
    {
        bool _bool = false;

        // The Unity object test is false when itemDialog is unassigned, so the method then returns
        // false.
        if (itemDialog)
        {
            for ( int i = 0 , max = CityDataManager.tblItem.list.Count; i < max; i++)
            {
                if (itemDialog.HaveStressRecoverItem(CityDataManager.tblItem.list[i]))
                {
                    _bool = true;
                    break;
                }
            }
        }

        return _bool;
    }


    // ポップアップ生成
    public void Sort()
	{
		// Decay runs through the instance held by CityDataManager before drawing, so the shown
		// stress is current.
		CityDataManager.unitStressRecoverDialog.UnitStressRecoverCheck();

		// cmis stays null until CreatePrefab has run.
		if (cmis == null)
		{
			return;
		}
		List<TblUnitDto> _tudlist = CityDataManager.userUnit.list;
		// Sorts the shared list in place, so CityDataManager.userUnit.list keeps this order
		// afterwards.
		_tudlist.Sort(TblUnitDto.CompareList);
		int _max = _tudlist.Count;

		for ( int i = 0; i < _max; i++)
		{
			cmis[i].SetInfoBuildingMenu(_tudlist[i]);
			// Units with no stress are covered; ClickIcon also ignores them.
			cmis[i].SetCover( _tudlist[i].stress <= 0 );
			cmis[i].transform.parent.gameObject.SetActive(true);
			cmis[i].SetClickAction(ClickIcon);
		}
	}

	public override void CreatePrefab()
	{
		base.CreatePrefab();

		// Icons are built once; later calls keep the existing array.
		if (cmis != null)
		{
			return;
		}
		List<MstUnitDto> _mudlist = CityDataManager.mstUnit.list;
		int _max = _mudlist.Count;
		cmis = new CityMonsterIcon[_max];
		for ( int i = 0; i < _max; i++)
		{
			GameObject _go = Instantiate(iconPrefab);
			_go.transform.SetParent(content.transform, false);
			// Searches inactive children too, since the object is deactivated next.
			cmis[i] = _go.GetComponentsInChildren<CityMonsterIcon>(true)[0];
			_go.SetActive(false);
		}
	}

    //トグルを操作したとき
    public void SelectToggle(int idx)
    {
        nowSelectIdx = idx;

		TblItemDto _tid = CityDataManager.LoadTblItemFromMstTypeAndMstId(2, recoverItemIds[nowSelectIdx]);

		MstItemDto _mid = _tid == null ? null : CityDataManager.LoadMstItemFromId(_tid.mstId);

		// Leaves the description unchanged when the record, master item or text is missing.
		if (_tid == null || _mid == null || itemDesText == null)
		{
			return;
		}

		itemDesText.text = _mid.name + "\n\n" + _mid.description; 
    }

	//クリック
	private void ClickIcon(CityMonsterIcon _cmi)
	{
		if (unitStressRecoverConnecting)
		{
			return;
		}

		// Re-reads the unit from data so the check uses its current stress.
		TblUnitDto _tud = CityDataManager.LoadTblUnitFromUnitId(_cmi.unitId);
		if (_tud == null || _tud.stress <= 0)
		{
			return;
		}

		// Set before the item checks, so each early return below clears it again.
		unitStressRecoverConnecting = true;

		TblItemDto _ti = CityDataManager.LoadTblItemFromMstTypeAndMstId(2, recoverItemIds[nowSelectIdx]);
		MstItemDto _mi = _ti == null ? null : CityDataManager.LoadMstItemFromId(_ti.mstId);
		if (_ti == null || _mi == null|| _ti.volumeCurrent <= 0)
		{
			unitStressRecoverConnecting = false;
			return;
		}

		// The loading overlay is removed in UnitStressRecoverResult.
		LoadingServiceCanvas.Create();
		Service.Execute<TblItemDto>(ServiceAuthor.Belravel, Belravel.UseItem, 
			new int?[]{ _ti.mstType , _ti.mstId , 1 , _cmi.unitId },null, null, 
			(r) =>
			{
				// Parameters sent are item type, item id, quantity 1 and the unit id.
				UnitStressRecoverResult(r, _ti, _mi, _cmi.unitId);
			},
			() =>
			{
				Debug.Log("Failure");
			}
		);
	}

	// 回復値の表示
	private void UnitStressRecoverResult(TblItemDto r, TblItemDto _ti , MstItemDto _mi, int unitId)
	{
		CityDataManager.UpdateTblItem(_ti);

		// Copies the server's remaining count into the local item record.
		_ti.volumeCurrent = r.volumeCurrent;

		TblUnitDto _tud = CityDataManager.LoadTblUnitFromUnitId(unitId);
		// Stress 50 with int3 30 gives 20; with int3 60 it would be -10 and is clamped to 0.
		_tud.stress = _tud.stress - _mi.int3;
		if (_tud.stress < 0)
		{
			_tud.stress = 0;
		}

		// Sort also runs the passive decay check again before redrawing.
		this.Sort();

		ItemIconUpdate();
		itemDialog.VolumeCheckUpdate();

		LoadingServiceCanvas.Destroy();
		unitStressRecoverConnecting = false;
	}

	// 回復しているかどうか確認
	public void UnitStressRecoverCheck()
	{
		// Under one whole interval gives 0, so the baseline is not moved and partial time keeps
		// building up.
		double _diff = getUnitStressTimeDiff();
		if ( _diff > 0 )
		{
			double _downValue = GetUnitStressRecoverValue();
			if( _downValue > 0 )
			{
				List<TblUnitDto> _lst = CityDataManager.userUnit.list;
			    int _max = _lst.Count;
			    for( int i = 0  ; i < _max ; i ++ )
			    {
			        if( _lst[i] == null || _lst[i].stress == 0 )
			        {
			            continue;
			        }

			        // A unit whose buildingId is 0 loses the full amount and others lose half;
			        // with downValue 4 that is 4 and 2.
			        if (_lst[i].buildingId == 0)
			        {
			            _lst[i].stress -= _downValue;
			        }
			        else
			        {
			            _lst[i].stress -= _downValue / 2;
			        }

			        if (_lst[i].stress < 0)
			        {
			            _lst[i].stress = 0;
			        }
			    }
			}
			// The baseline moves to now, so time past the last whole interval is not carried over.
			lastUnitStressRecoverTime = Service.ServerTime;
			Debug.Log("downValue " + _downValue);
		}
	}

    // ストレス減少値
    public double GetUnitStressRecoverValue()
	{
		// Example: 3 intervals at bed rate 1.5 give 4.5.
		return getUnitStressTimeDiff() * GetBedRate();
	}

	// 指定のベッドレベル、レベル合計の返却
	public int GetTotalBuildingLevel (BuildingType type)
	{
		List<BuildingBase> _blist = buildingCreator.LoadBuildingFromType(type);
        if (_blist == null)
        {
            return 0;
        }

        int _total = 0;
        int _max = _blist.Count;
        for ( int i = 0; i < _max; i++)
        {
            // A nonzero buildingState counts the full level; state 0 counts one less, so level 3
            // gives 2 and level 1 gives 0.
            if (_blist[i].Tbl.buildingState != 0)
            {
                _total += _blist[i].mst.level;
            }
            else if (_blist[i].mst.level > 1)
            {
                _total += _blist[i].mst.level - 1;
            }
        }

        // A total below 1 is returned as 0, which GetBedRate treats as no bed.
        if (_total < 1)
        {
            return 0;
        }

        return _total;
	}

	// 指定のベッドレベルでのストレス増減値
	public double GetBedRate ()
	{
		int _level = GetTotalBuildingLevel (BuildingType.Bed);
		if (_level <= 0)
		{
			return 0;
		}

	    // A total level L selects row L-1, for example a total of 3 reads mstBed.list[2].
	    MstBedDto _mb = CityDataManager.mstBed.list[_level - 1];
		if (_mb == null)
		{
			return 0;
		}
		return _mb.rate;
	}

    //前の日付から減少したストレスの計算
    public int getUnitStressTimeDiff()
    {
        // On first use the baseline comes from the user's stored stress time, falling back to
        // server time when that is also unset.
        if (lastUnitStressRecoverTime == default(DateTime))
        {
            lastUnitStressRecoverTime = CityDataManager.User.unitstressUpdateDatetime;
            if (lastUnitStressRecoverTime == default(DateTime))
            {
                lastUnitStressRecoverTime = CityDataManager.User.serverDatetime;
            }
        }
        TimeSpan span = Service.ServerTime - lastUnitStressRecoverTime;
        int _time = (int)span.TotalSeconds;
		// Integer division floors: 250 seconds with a 100-second interval gives 2.
		return _time / Define.UNITSTRESS_LIFE_RECOVERY_TIME;
    }

	// ベッドの現在と次のレベル差の取得
	public double NextBedLevelSub ()
	{
		int _level = GetTotalBuildingLevel (BuildingType.Bed);
		if (_level <= 0)
		{
			// With no bed level the gain is the first row's rate; at or past the last row nothing
			// more is gained.
			return CityDataManager.mstBed.list[0].rate;
		}
		else if (_level >= CityDataManager.mstBed.list.Count)
		{
			return 0;
		}

		// Otherwise the gain is next row minus current row, for example level 2 gives list[2].rate
		// - list[1].rate.
		return CityDataManager.mstBed.list[_level].rate - CityDataManager.mstBed.list[_level-1].rate ;
	}

	// ベッドの現在と次のレベル差の取得 ( string )
	public string NextBedLevelSubString ()
	{
		// Formatted with one decimal place by the "0.0" pattern.
		return PersonalDialog.ToHalfAdjust(NextBedLevelSub (),1).ToString("0.0");
	}

	//ストレスが回復している
	public string BedRecoverString()
	{
		return PersonalDialog.ToHalfAdjust (GetBedRate (), 1).ToString ("0.0");
	}
}
