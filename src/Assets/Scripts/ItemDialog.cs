/*
 * Shows the player's items as a tabbed grid of pooled icons, with a detail panel and action
 * buttons for the selected entry. CreatePrefab sorts and filters the owned-item list for the
 * current tab, reuses or creates icons, and reselects the last chosen entry. SelectItem then fills
 * the panel and shows only the buttons that fit that entry. Every Use and Go handler reads
 * lastSelectIcon, so a selection must exist first. Item use and shard synthesis call the server
 * under the isConnecting guard; synthesis also waits for the unit's asset bundle through the
 * load-event callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using uTools;

public class ItemDialog : DialogScale, JALNEDOR.IAssetBundleLoadEvent
{
	#region param data delegate.
	[SerializeField]
	UnitSynthesisResultDialog unitSynthesisResultDialog;
	[SerializeField]
	UseItemResultDialog useItemResultDialog;
	[SerializeField]
	EquipUnitListDialog eqlDialog;
	[SerializeField]
	UnitDetailDialog unitDetailDialog;
	[SerializeField]
	UnitCatalogDialog unitCatalogDialog;
	[SerializeField]
	BlacksmithDialog blacksmithDialog;
	public UnitStressRecoverDialog unitStressRecoverDialog;
	[SerializeField]
	SearchItemDialog searchItemDialog;
	[SerializeField]
	BuildingCreator buildingCreator;
	[SerializeField]
	SummonDialog summonDialog;
	[SerializeField]
	UnitSynthesisEffectDialog used;
	[SerializeField]
	ItemDetailDialog itemDetailDialog;
	#endregion

	#region parammeter.
	[SerializeField]
	GameObject content;
	[SerializeField]
	ItemIcon _itemIcon;
	[SerializeField]
	Button useButton;
	[SerializeField]
	Button synthesisButton;
	[SerializeField]
	Text synthesisText;
	[SerializeField]
	Button haveWeaponUnitsButton;
	[SerializeField]
	Button goBlackSmithButton;
	[SerializeField]
	Button goReartyUPButton;
	[SerializeField]
	Button goDojoButton;
	[SerializeField]
	Button goSummonButton;
	[SerializeField]
	Button goStressRecoverDialogButton;
	[SerializeField]
	Button goSearchItemButton;
	[SerializeField]
	Button goUnitDetailFromShadeButton;
	[SerializeField]
	Button haveAbleAbilityUnitsButton;
	[SerializeField]
	Button saleButton;

	/// <summary>
	/// Owned-item list taken from CityDataManager in CreatePrefab and sorted in place there; it
	/// stays null until the first rebuild.
	/// </summary>
	List<TblItemDto> data = null;
	/// <summary>
	/// Building lists refreshed on each CreatePrefab. CreateArmsItemIcon and CreateAbiltyItemIcon
	/// read them, so those checks see no buildings until a rebuild has run.
	/// </summary>
	List<BuildingBase> blackSmithList; 
	List<BuildingBase> trainingCenterList;
	List<BuildingBase> dojoList;
	List<ItemIcon> _itemIconList = new List<ItemIcon>();
	ItemIcon[] itemIcons;
	ItemIcon lastSelectIcon;
	/// <summary>
	/// Item table id of the entry selected last, or -1 for none. It outlives icon reuse, so
	/// CreatePrefab can find and reselect the same entry after a tab switch or a count change.
	/// </summary>
	int lastSelectIconDataID = -1;
	/// <summary>
	/// Sort weight per mstType, indexed directly, so every mstType must be below 9. Type 6 weighs
	/// 100 and type 8 weighs 80; all others weigh 0, so in the all tab type 6 sorts first, then
	/// type 8, then the rest.
	/// </summary>
	int[] sortArrayMstType = { 0, 0, 0, 0, 0, 0, 100, 0, 80 };
	/// <summary>
	/// Sort weight per item master int1, used only among mstType 2 entries in the all tab. Example:
	/// int1 3 weighs 100, int1 6 weighs 50 and int1 2 weighs -50, so those groups sort first,
	/// second and last, with the other int1 values (weight 0) between them.
	/// </summary>
	int[] sortArrayInt1 = { 0, 0, -50, 100, 0, 0, 50, 0, 0 };
	[SerializeField]
	Text desText;
	[SerializeField]
	Text itemText;
	[SerializeField]
	Text valueText;
	[SerializeField]
	Image ItemGrafic;
	[SerializeField]
	Image ItemFrame;
	[SerializeField]
	Button[] tabButtons;
	[SerializeField]
	Image ItemElement;

	
	Button lastSelectTab;
	[SerializeField]
	Tabs tab;

	[SerializeField]
	uTweenPosition tweenPos;
	BuildingBase lessonBuilding;
	[SerializeField]
	GameObject effect;
	private Sprite NonItemIconSprite;
	

	enum Tabs
	{
		all=0,
		item=1,
		ability=2,
		arms=3,
		shard=4,

	}
	#endregion

	[SerializeField]
	ShardSaleDialog ssd;
	/// <summary>
	/// Set while a use or synthesis request is in flight, so repeated clicks send no second
	/// request. It is cleared on a successful use, in SetSynthesis, and whenever the dialog is
	/// enabled again.
	/// </summary>
	bool isConnecting = false;

	#region override function.
	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Initialize()
	{
		// The flag is set before base.Initialize, so OnEnable skips its scroll reset once
		// initialization has run.
		initialize = true;
		base.Initialize();
		goSummonButton.onClick.RemoveAllListeners();
		// Listeners are cleared first, so calling Initialize again does not stack extra
		// open-and-close handlers.
		goSummonButton.onClick.AddListener(() =>
		{
			summonDialog.Open();
			Close();
		});
		// Placeholder sprite that NonItemInfoSet shows in the detail panel when there is nothing
		// to select.
		NonItemIconSprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/Common/icon_monster_1");
		
	}

	/// <summary>
	/// 開かれた時.
	/// </summary>
	protected override void OnEnable()
	{
		// The scroll content goes back to its origin only while Initialize has not yet run; Open
		// and SelectTab reset it themselves afterwards.
		if (!initialize)
		{
			content.gameObject.transform.localPosition = Vector3.zero;
		}
		base.OnEnable();
		// Clears an isConnecting flag left set by a request that never finished, so the buttons
		// work again after reopening.
		isConnecting = false;
	}

	//通常のソート.
	int CompareItem(TblItemDto x, TblItemDto y)
	{
		// Orders by mstType, highest first, and breaks ties by ascending mstId through MstCompare.
		// Example: a type 8 entry comes before a type 6 entry, and two type 2 entries with ids 5
		// and 3 sort as 3, then 5.
		if (x.mstType > y.mstType)
			return -1;
		if (x.mstType < y.mstType)
			return 1;
		if (x.mstType == y.mstType)
			return MstCompare(x, y);
		return 0;
    }
    
    //全部版のソート.
    int CompareItemAllVer(TblItemDto x, TblItemDto y)
    {
        // Compares the mapped weights, not the raw types, so all weight-0 types share one group.
        // Inside that group, entries whose left side has mstType 2 are ordered further by their
        // master int1 weight.
        if (sortArrayMstType[x.mstType] > sortArrayMstType[y.mstType])
            return -1;
        if (sortArrayMstType[x.mstType] < sortArrayMstType[y.mstType])
            return 1;
        if (sortArrayMstType[x.mstType] == sortArrayMstType[y.mstType])
        {
			if (x.mstType == 2)
			{
				MstItemDto dtoX = CityDataManager.LoadMstItemFromId(x.mstId);
				MstItemDto dtoY = CityDataManager.LoadMstItemFromId(y.mstId);
				if (sortArrayInt1[(dtoX.int1)] > sortArrayInt1[(dtoY.int1)])
					return -1;
				if (sortArrayInt1[(dtoX.int1)] < sortArrayInt1[(dtoY.int1)])
					return 1;
				if (sortArrayInt1[(dtoX.int1)] == sortArrayInt1[(dtoY.int1)])
				{
					// For shard entries (int1 3), those that can be synthesized or rarity-raised
					// now come first; when both or neither can, mstId decides.
					if (dtoX.int1 == 3)
					{
						TblUnitDto tudX = CityDataManager.LoadTblUnitFromUnitId(dtoX.int2);
						TblUnitDto tudY = CityDataManager.LoadTblUnitFromUnitId(dtoY.int2);
						bool sx = SynthesisShade(dtoX, x, tudX) || RarityUpShade(dtoX, x, tudX);
						bool sy = SynthesisShade(dtoY, y, tudY) || RarityUpShade(dtoY, y, tudY);
						if ((sx && sy) || (!sx && !sy))
							return MstCompare(x, y);
						else if (sx)
							return -1;
						else
							return 1;
					}
					else
					{
						return MstCompare(x, y);
					}
				}
				return 0;
			}
			else
			{
				return MstCompare(x, y);
			}
        }
        return 0;
    }

    //マスターの値を戻す.
    int MstCompare(TblItemDto x, TblItemDto y)
    {
        // Ascending by master id; this is the final tie-break for both sort orders.
        if (x.mstId > y.mstId)
            return 1;
        if (x.mstId < y.mstId)
            return -1;
        return 0;
    }

	/// <summary>
	/// アイコンが無い時の表示を作る.
	/// </summary>
	void NonItemInfoSet()
	{
		itemText.text = string.Empty;
		desText.text = string.Empty;
		valueText.text = string.Empty;
		lastSelectIcon = null;
		// Icons are hidden rather than destroyed, so the pool in _itemIconList stays available for
		// the next rebuild.
		for (int i = 0, max = _itemIconList.Count; i < max; i++)
		{
			_itemIconList[i].gameObject.SetActive(false);
		}
		AllRinkButtonActiveSet(false);

		ItemGrafic.sprite = NonItemIconSprite;
		if (ItemElement != null)
		{
			ItemElement.gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// ボタンの有効/無効を一括設定.
	/// </summary>
	/// <param name="set"></param>
	void AllRinkButtonActiveSet(bool set)
	{
		// Turns every action button on or off at once. SelectItem calls it with false and then
		// turns on only the buttons that apply. The last two buttons are optional references and
		// are checked for null.
		haveWeaponUnitsButton.gameObject.SetActive(set);
		useButton.gameObject.SetActive(set);
		synthesisButton.gameObject.SetActive(set);
		goBlackSmithButton.gameObject.SetActive(set);
		goReartyUPButton.gameObject.SetActive(set);
		goDojoButton.gameObject.SetActive(set);
		goSummonButton.gameObject.SetActive(set);
		goStressRecoverDialogButton.gameObject.SetActive(set);
		goSearchItemButton.gameObject.gameObject.SetActive(set);
		if (goUnitDetailFromShadeButton != null)
		{
			goUnitDetailFromShadeButton.gameObject.gameObject.SetActive(set);
		}
		if (haveAbleAbilityUnitsButton != null)
		{
			haveAbleAbilityUnitsButton.gameObject.gameObject.SetActive(set);
		}

	}

	/// <summary>
	/// 描画.
	/// </summary>
	public override void CreatePrefab()
	{
		lastSelectIcon = null;
		// List.Sort reorders this list in place, and the list comes from CityDataManager.
		data = CityDataManager.tblItem.SortList;
		if (data != null && data.Count > 0)
		{
			//繰り返し.
			if (tab == Tabs.all)
				data.Sort(CompareItemAllVer);
			else
				data.Sort(CompareItem);
			blackSmithList = buildingCreator.LoadBlackSmithBuilding();
			dojoList = buildingCreator.LoadDojoBuilding();
			trainingCenterList = buildingCreator.LoadTrainingCenterBuilding();
            
			int activeCount = 0;
			for (int i = 0, max = data.Count; i < max; i++)
            {
				TblItemDto d = data[i];
				if (d == null)
                {
					continue;
                }
				// The item master is looked up by mstId for every type, and the filters and tab
				// tests below read its int1 and drop_spot_1.
				MstItemDto mstData = CityDataManager.LoadMstItemFromId(data[i].mstId);
				//鍵じゃないかチェック.
				if (d.mstType == 2 && (d.mstId <= 2 || mstData.drop_spot_1 <= 0))
                {
					continue;
                }


				//所持数確認
				if (data[i].volumeCurrent <= 0)
                {
					//すっちょ、シャードは0でも出現条件が無いと表示しない.
					if (data[i].mstType != 8 && data[i].mstType != 6)
					{
						continue;
					}
					// 最大値を超えていたら表示しない.
					if (data[i].volumeMax <= data[i].volumeCurrent)
                    {
						continue;
                    }
                }


				#region tab別でアイコンをつくる.
				// mstType 6 entries, and mstType 2 entries with int1 6, go to the ability tab. The
				// arms tab takes type 8 and type 2 with int1 8. The shard tab takes type 2 with
				// int1 3, and the item tab takes type 2 with int1 2. The all tab takes everything
				// that passed the filters.
				if ((tab == Tabs.ability && (d.mstType == 6 || (mstData.int1 == 6 && d.mstType == 2))) ||
				(tab == Tabs.arms && (d.mstType == 8 || (mstData.int1 == 8 && d.mstType == 2))) ||
				(tab == Tabs.shard && (mstData.int1 == 3 && d.mstType == 2)) ||
				(tab == Tabs.item && (mstData.int1 == 2 && d.mstType == 2)) ||
				(tab == Tabs.all))
                {

					ItemIcon item = null;
					GameObject g;
					// activeCount is both the number of icons shown so far and the index into the
					// pool. A new icon is created only when the pool is too short or that slot was
					// destroyed; otherwise the existing one is refilled.
					if (_itemIconList.Count <= activeCount || _itemIconList[activeCount] == null)
					{
						g = Instantiate(_itemIcon.gameObject);
						if (g)
						{
							item = g.GetComponent<ItemIcon>();
							if (item)
							{
								_itemIconList.Add(item);
							}
							else
							{
								continue;
							}
						}
						else
						{
							continue;
						}
					}
					else
					{
						item = _itemIconList[activeCount];
					}
					activeCount++;
					item.bd = this;
					item.SetInfo(d, mstData);
					item.gameObject.SetActive(true);
					item.SetClickAction(SelectItem);//クリックしたアイテムのアクション.
					item.transform.SetParent(content.transform, false);
					//強化状況を判断して、シャードが使用できる場合に、アイコン左下に赤点を入れる.
					TblUnitDto tud = CityDataManager.LoadTblUnitFromUnitId(item.mdata.int2);
					if (SynthesisItemIcon(item, tud) || RarityUpItemIcon(item, tud) || CreateArmsItemIcon(item) || CreateAbiltyItemIcon(item))
					{
						item.SetShard(true);
					}
                    else
                    {
						item.SetShard(false);
					}

					//前回選択していた場合は再選択.
					if (lastSelectIconDataID == d.id)
					{
						SelectItem(item);
						lastSelectIcon = item;
					}
					else
					{
						item.SetCheck(false);
					}
				}
				#endregion

			}
			// Pool slots past the last one filled are hidden, so entries from a longer earlier
			// list or another tab do not remain visible.
			for (int max = _itemIconList.Count; activeCount < max; activeCount++)
			{
				var item = _itemIconList[activeCount];
				if (item == null)
				{
					continue;
				}
				item.gameObject.SetActive(false);
			}
			gameObject.SetActive(true);
			// The array holds the whole pool, hidden icons included. If this tab has no entries,
			// element 0 may be hidden, and SelectItem then falls back to NonItemInfoSet.
			itemIcons = _itemIconList.ToArray();
			if (lastSelectIcon == null && itemIcons.Length > 0)
			{
				lastSelectIcon = itemIcons[0];
				itemIcons[0].SetCheck(true);
				SelectItem(itemIcons[0]);
			}
			if (lastSelectTab == null)
			{
				lastSelectTab = tabButtons[0];
			}
		}
		else
		{
			// An empty or null item list clears the panel and hides all icons and buttons.
			NonItemInfoSet();
		}

	}

	/// <summary>
	/// ownownIdを指定して選択させる.
	/// </summary>
	/// <param name="mstId"></param>
	public void SelectItem(int mstId)
	{
		// Searches by the icon's master data id, hidden pool icons included, and selects the first
		// match. Nothing happens when no icon matches.
		for(int i = 0,max = itemIcons.Length; i < max; i++)
		{
			if(itemIcons[i].mdata.id == mstId)
			{
				SelectItem(itemIcons[i]);
				break;
			}
		}
	}

	/// <summary>
	/// アイテムを指定して選択させる.
	/// </summary>
	/// <param name="itemIcon"></param>
	public void SelectItem(ItemIcon itemIcon)
	{
		TblUnitDto tud = CityDataManager.LoadTblUnitFromUnitId(itemIcon.mdata.int2);

		saleButton.gameObject.SetActive(false);
		// A hidden icon counts as no selection, so the panel is cleared instead of showing stale
		// data.
		if (itemIcon == null || !itemIcon.gameObject.activeSelf)
		{
			NonItemInfoSet();
			return;
		}
		if (ItemElement != null)
		{
			ItemElement.gameObject.SetActive(false);
		}

		if (itemIcon.tdata.mstType == 2)
		{
            itemText.text = CityDataManager.LoadMstItemFromId(itemIcon.tdata.mstId).name;
			ItemFrame.enabled = false;
            // Shard entries (int1 3) get a generated description, a sale button outside the
            // tutorial, and an element icon taken from the unit base that int2 points to.
            if (itemIcon.mdata.int1 == 3)
            {
				desText.text = CityDataManager.GetMstItemDescription(itemIcon.mdata, itemIcon.tdata, tud);
				saleButton.gameObject.SetActive(!TutorialManagerBase.isTutorial);
				if (ItemElement != null)
				{
					ItemElement.gameObject.SetActive(true);
					MstUnitDto mstUnit = CityDataManager.LoadMstUnitFromId(itemIcon.mdata.int2);
					MstUnitBaseDto mstUnitBaseDto = CityDataManager.LoadMstUnitBaseFromId(mstUnit.unitBaseId);
					ItemElement.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ElementIcon/element_" + mstUnitBaseDto.element.ToString());
				}
			}
			else
            {
				desText.text = CityDataManager.LoadMstItemFromId(itemIcon.tdata.mstId).description;
			}
        }
        else if(itemIcon.tdata.mstType == 6)
        {
			itemText.text = CityDataManager.LoadMstAbilityFromId(itemIcon.tdata.mstId).name;
			// Master descriptions hold the two-character sequence backslash-n, which is turned
			// into real line breaks here.
			desText.text = CityDataManager.LoadMstAbilityFromId(itemIcon.tdata.mstId).description.Replace("\\n", "\n");
			ItemFrame.enabled = true;

		}
		else if(itemIcon.tdata.mstType == 8)
		{
			itemText.text = CityDataManager.LoadMstArmsFromId(itemIcon.tdata.mstId).name;
			ItemFrame.enabled = true;
			desText.text = CityDataManager.LoadMstArmsFromId(itemIcon.tdata.mstId).description.Replace("\\n", "\n");
		}
		ItemGrafic.sprite = GetSprite(itemIcon.tdata);
		
		// Types 6 and 8 show volumeMax, other types show the current count; CreatePrefab also
		// keeps types 6 and 8 at zero count.
		if (itemIcon.tdata.mstType == 8 || itemIcon.tdata.mstType == 6)
		{
			valueText.text = itemIcon.tdata.volumeMax.ToString();
		}
		else
		{
			valueText.text = itemIcon.tdata.volumeCurrent.ToString();
		}
		if (lastSelectIcon)
		{
			lastSelectIcon.SetCheck(false);
		}
		itemIcon.SetCheck(true);
		lastSelectIcon = itemIcon;

		// Only the first matching branch of the chain below shows a button. The unit-detail,
		// ability-unit and search buttons after the chain are decided separately and can show
		// alongside it.
		AllRinkButtonActiveSet(false);
		if (itemIcon.mdata.int1 == 2 && itemIcon.tdata.mstType == 2 && (itemIcon.mdata.id == 4 || itemIcon.mdata.id == 5))
		{
			useButton.onClick.RemoveAllListeners();
			useButton.onClick.AddListener(UseRecoverItem);
			useButton.gameObject.SetActive(!TutorialManagerBase.isTutorial);
		}
		else if (itemIcon.mdata.int1 == 2 && itemIcon.tdata.mstType == 2 && (itemIcon.mdata.id == 6 || itemIcon.mdata.id == 7 || itemIcon.mdata.id == 8))
		{
			useButton.onClick.RemoveAllListeners();
			lessonBuilding = null;
			// Looks for a training center that has at least one owned unit assigned to it. The
			// break ends only the inner loop, so every matching center adds another listener, and
			// lessonBuilding ends up as the last match.
			if (trainingCenterList != null && trainingCenterList.Count > 0)
			{
				TblUnit tub = CityDataManager.userUnit;
				for (int i = 0, max = trainingCenterList.Count; i < max; i++)
				{
					for (int j = 0, jmax = tub.list.Count; j < jmax; j++)
					{
						if (trainingCenterList[i].Tbl.id == tub.list[j].buildingId)
						{
							lessonBuilding = trainingCenterList[i];
							useButton.onClick.AddListener(MoveTrainingCenter);
							break;
						}
					}
				}
			}
			useButton.gameObject.SetActive(lessonBuilding != null);
		}
		else if (HaveStressRecoverItem(itemIcon.tdata))
		{
			goStressRecoverDialogButton.gameObject.SetActive(!TutorialManagerBase.isTutorial);
		}
		else if (itemIcon.tdata.mstType == 2 && itemIcon.mdata.id == 3)
		{
			goSummonButton.gameObject.SetActive(true);
		}
		else if (SynthesisItemIcon(itemIcon,tud))
		{
			synthesisButton.gameObject.SetActive(true);
			MstUnitDto mstUnit = CityDataManager.LoadMstUnitFromId(itemIcon.mdata.int2);
			MstUnitBaseDto mstUnitBase = CityDataManager.LoadMstUnitBaseFromId(mstUnit.unitBaseId);
			// Master rarity is 1-based and the cost table is 0-based, and values past the table's
			// end use the last entry. Example: rare 3 reads index 2; with a 5-entry table, rare 7
			// reads index 4.
			int rarity = mstUnitBase.rare - 1;
			if (rarity >= Define.UNIT_RARITY.Length)
				rarity = Define.UNIT_RARITY.Length - 1;
			synthesisButton.interactable = Define.UNIT_RARITY[rarity].getCost() != null && Define.UNIT_RARITY[rarity].getCost() <= CityDataManager.User.coin;
			synthesisText.text = Define.UNIT_RARITY[rarity].getCost().ToString();
			// The highlight effect is shown only in the tutorial and only when the player can pay
			// for the synthesis.
			effect.SetActive(TutorialManagerBase.isTutorial && synthesisButton.interactable);
		}
		else if (RarityUpItemIcon(itemIcon, tud))
		{
			goReartyUPButton.gameObject.SetActive(true);
		}
		else if (CreateArmsItemIcon(itemIcon))
		{
			goBlackSmithButton.gameObject.SetActive(true);
		}
		else if (CreateAbiltyItemIcon(itemIcon))
		{
			goDojoButton.gameObject.SetActive(true);
		}
		else if (itemIcon.tdata.mstType == 8 || itemIcon.tdata.mstType == 6)
		{
			haveWeaponUnitsButton.gameObject.SetActive(true);
		}
		TblUnitDto ud = GetUnitFromShade(itemIcon);
		if (ud != null)
		{
			goUnitDetailFromShadeButton.gameObject.SetActive(!TutorialManagerBase.isTutorial);
		}

		if (GetAbilitySetableUnits(itemIcon) != null)
		{
			haveAbleAbilityUnitsButton.gameObject.SetActive(true);
		}
        //入手出来るアイテムは検索ボタンを表示する.
		if (itemIcon.mdata.drop_spot_1 > 0 && itemIcon.tdata.mstType == 2)
		{
			goSearchItemButton.gameObject.SetActive(!TutorialManagerBase.isTutorial);
		}
		// Stored so CreatePrefab can reselect this entry after the next rebuild.
		lastSelectIconDataID = itemIcon.tdata.id;
	}


	/// <summary>
	/// アイコンがシャードだった際合成可能なシャードならTrueを返すFalseシャードはないことにする.
	/// 使用後の合成を促す表記のためまだユニットを持っていたらだめ.
	/// </summary>
	/// <param name="itemIcon">アイコン</param>
	/// <param name="tud">ユニット持ってる奴</param>
	/// <returns></returns>
	bool SynthesisItemIcon(ItemIcon itemIcon, TblUnitDto tud)
	{
		// True for a shard when the count has reached the amount synthesis needs (int3) and the
		// player owns no unit with that id. Example: int3 10 with 12 held and no unit gives true;
		// owning the unit gives false.
		return (itemIcon.mdata.int1 == 3) && (itemIcon.mdata.int3 <= itemIcon.tdata.volumeCurrent && tud == null);
	}

    /// <summary>
    /// アイコンがシャードだった際合成可能なシャードならTrueを返すFalseシャードはないことにする.
    /// (売却画面でしようでしたので再度作成)
    /// 使用後の合成を促す表記のためまだユニットを持っていたらだめ.
    /// </summary>
    /// <param name="itemIcon">アイコン</param>
    /// <param name="tud">ユニット持ってる奴</param>
    /// <returns></returns>
	bool SynthesisShade(MstItemDto mdata,TblItemDto tdata, TblUnitDto tud)
    {
		// Same rule as SynthesisItemIcon, but it takes the master and table records directly, for
		// use by the sort where no icon exists yet.
		return (mdata.int1 == 3) && (mdata.int3 <= tdata.volumeCurrent && tud == null);
	}

	/// <summary>
	/// シャードは登録マストへ行くのでそれ以外の場合とレアリティチェック,ユニット所有数などをみてfalse.
	/// </summary>
	/// <param name="itemIcon"></param>
	/// <param name="mud"></param>
	bool RarityUpItemIcon(ItemIcon itemIcon, TblUnitDto tud)
	{
		return RarityUpShade(itemIcon.mdata, itemIcon.tdata, tud);
	}

    ///<summary>
    ///シャードアイテムのレアリティアップ判定.文字列にデータを取れば大丈夫そうなので切り出しました.
    ///</summary>
    bool RarityUpShade(MstItemDto mdata, TblItemDto tdata, TblUnitDto tud)
    {
		// Needs an owned unit whose rarity indexes the rarity table from 1 upward. The held shard
		// count is checked against that rarity's need value; getNeed must return a value here,
		// because Value is read without a check.
		return (mdata.int1 == 3) && (tud != null && tud.rarity >= 1 && tud.rarity < Define.UNIT_RARITY.Length &&
				UnitDetailDialog.IsRarrityUp(tdata.volumeCurrent, Define.UNIT_RARITY[tud.rarity].getNeed().Value));
    }

	/// <summary>
	/// 所持していて且つ、武器工房にアイテムを投入する事が出来るかどうかを判定する.
	/// </summary>
	/// <param name="itemIcon"></param>
	/// <returns></returns>
	bool CreateArmsItemIcon(ItemIcon itemIcon)
	{
		// Requires a type 2 item with int1 8, at least one blacksmith loaded by the last
		// CreatePrefab, and at least int3 held.
		if(itemIcon.tdata.mstType == 2 && itemIcon.mdata.int1 == 8 &&
			blackSmithList != null && blackSmithList.Count > 0 && itemIcon.mdata.int3 <= itemIcon.tdata.volumeCurrent)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 所持していて且つ、道場にアイテムを投入する事が出来るかどうかを判定する.
	/// </summary>
	/// <param name="itemIcon"></param>
	/// <returns></returns>
	bool CreateAbiltyItemIcon(ItemIcon itemIcon)
	{
		// Same as CreateArmsItemIcon, but for int1 6 and the dojo list.
		if(itemIcon.tdata.mstType == 2 && itemIcon.mdata.int1 == 6 &&
			dojoList != null && dojoList.Count > 0 && itemIcon.mdata.int3 <= itemIcon.tdata.volumeCurrent)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// シャードならシャードからユニットを取得.
	/// </summary>
	/// <param name="itemIcon"></param>
	/// <returns></returns>
	TblUnitDto GetUnitFromShade(ItemIcon itemIcon)
	{
		// Shards point to their unit through the master int2. The result is null when the entry is
		// not a shard or the unit is not owned.
		if (itemIcon.mdata.int1 == 3)
		{
			return CityDataManager.LoadTblUnitFromUnitId(itemIcon.mdata.int2);
		}
		return null;
	}

	public List<TblUnitDto> GetAbilitySetableUnits(ItemIcon itemIcon)
	{

		if (itemIcon.tdata.mstType == 6 || (itemIcon.tdata.mstType == 2 && itemIcon.mdata.int1 == 6))
		{
			// Dojo buildings are reloaded here instead of using dojoList, so this also works
			// before CreatePrefab has run.
			List<BuildingBase> list = buildingCreator.LoadDojoBuilding();
			if (list == null || list.Count == 0)
			{
				return null;
			}
			List<TblUnitDto> retList = new List<TblUnitDto>();

			//持っているユニットで修錬レベルがクラス解放の値を超えている場合.
			for (int i = 0, max = CityDataManager.userUnit.list.Count; i < max; i++)
			{
				TblUnitDto tud = CityDataManager.userUnit.list[i];

				if (tud == null)
				{
					continue;
				}
				// A unit qualifies when some ability slot is unlocked by its lesson class and
				// still empty: slot 1 from class 3, slot 2 from class 7, slot 3 from class 11.
				// Example: class 8 with slot 1 set and slot 2 at 0 qualifies through the second
				// test.
				if (tud.lessonClass >= 3 && tud.abilityId1 == 0)
				{
					retList.Add(tud);
					continue;
				}
				if (tud.lessonClass >= 7 && tud.abilityId2 == 0)
				{
					retList.Add(tud);
					continue;
				}

				if (tud.lessonClass >= 11 && tud.abilityId3 == 0)
				{
					retList.Add(tud);
					continue;
				}
			}
			// Returns null instead of an empty list, so SelectItem can test the result against
			// null to decide whether to show the button.
			if (retList.Count <= 0)
			{
				return null;
			}
			return retList;
		}
		return null;
	}

	/// <summary>
	/// 使用出来るアイテムを使用する時.
	/// </summary>
	public void UseRecoverItem()
	{
		if (isConnecting)
			return;
		isConnecting = true;
		// Asks the server to use one of the selected item; the callback stores the returned row
		// and refreshes the panel.
		Service.Execute<TblItemDto>(
		ServiceAuthor.Belravel, Belravel.UseItem,
		new int?[] { lastSelectIcon.tdata.mstType, lastSelectIcon.tdata.mstId, 1, -1 },
		null, null,
		(TblItemDto r) =>
		{
			isConnecting = false;
			UseRecoverItemEnd(r, lastSelectIcon.mdata.int3);
		},
		() =>
		{
			Debug.Log("Failure");
		});
	}
	void UseRecoverItemEnd(TblItemDto tblItemDto, int useValue)
	{
		CityDataManager.UpdateTblItem(tblItemDto);
		// The icon's table row gets the server count, so VolumeCheckUpdate decides from the new
		// value.
		lastSelectIcon.tdata.volumeCurrent = tblItemDto.volumeCurrent;
		VolumeCheckUpdate();
		useItemResultDialog.SetInfomation(GetSprite(tblItemDto));
		useItemResultDialog.Open();
	}
	public void VolumeCheckUpdate()
	{
		if (lastSelectIcon == null)
		{
			return;
		}
		// When the item is used up, the grid is rebuilt and its first icon is selected; otherwise
		// only the icon's text and the panel are refreshed.
		if (lastSelectIcon.tdata.volumeCurrent <= 0)
		{
			CreatePrefab();
			SelectItem(itemIcons[0]);
		}
		else
		{
			lastSelectIcon.TextUpdate();
			SelectItem(lastSelectIcon);
		}
	}

	/// <summary>
	/// 演出を挟んで戻る.
	/// </summary>
	void MoveTrainingCenter()
	{
		// The tween runs from its own current position to the chosen training center; the dialog
		// closes straight away and does not wait for the tween.
		tweenPos.from = tweenPos.transform.position;
		tweenPos.to = lessonBuilding.transform.position;
		tweenPos.RePlay(PlayDirection.Forward);
		Close();
	}

	public void GoUnitDitailDialog()
	{
		TblUnitDto tud = CityDataManager.LoadTblUnitFromUnitId(lastSelectIcon.mdata.int2);
		GoUnitDitailDialog(tud, UnitDetailDialog.RightTab.Status);
	}

	public void GoUnitDitailDialog(TblUnitDto tud, UnitDetailDialog.RightTab unitDetailTab)
	{
		unitDetailDialog.SetUnit(tud);
		unitDetailDialog.Open();
		unitDetailDialog.SelectTab((int)unitDetailTab);
		Close();
	}

	public void GoBlackSmithDialog()
	{
		blacksmithDialog.OpenFromItemBox(lastSelectIcon.mdata.int2);
		Close();
	}

	public void GoDojoDialog()
	{
		unitCatalogDialog.Open(BuildingType.Dojo);
		Close();
	}

	public void GoUnitStressRecoverDialog()
	{
		int tgtIdx = -1;
		// Finds where the selected item sits in the stress-recover dialog's item list; an item not
		// in that list opens nothing.
		for(int i = 0, max = unitStressRecoverDialog.recoverItemIds.Length; i < max; i++)
		{
			if(lastSelectIcon.mdata.id == unitStressRecoverDialog.recoverItemIds[i])
			{
				tgtIdx = i;
				break;
			}
		}
		if(tgtIdx >= 0)
		{
			unitStressRecoverDialog.nowSelectIdx = tgtIdx;
			unitStressRecoverDialog.Open();
		}
	}

	public void GoSearchItemDialog()
	{
		searchItemDialog.ItemSearch(lastSelectIcon.mdata);
		searchItemDialog.Open();
	}

	public void GoUnitDetailFromShade()
	{
		TblUnitDto tud = GetUnitFromShade(lastSelectIcon);
		GoUnitDitailDialog(tud, UnitDetailDialog.RightTab.Status);
	}

	#endregion

	public void SelectTab(int _idx)
	{
		// The old tab's button gets the plain sprite before tab changes, and then the new tab gets
		// the selected sprite.
		tabButtons[(int)tab].image.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/bt_tab_3_2");
		tab = (Tabs)_idx;
		tabButtons[_idx].image.sprite = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/bt_tab_3");
		content.gameObject.transform.localPosition = Vector3.zero;
		// Rebuilding with the new tab applies that tab's filter and sort order.
		CreatePrefab();
		lastSelectTab = tabButtons[_idx];
	}

	public void EquipUnitListDialogOpen()
	{
		if (lastSelectIcon != null)
		{
			eqlDialog.SetInfo(lastSelectIcon.tdata);
		}
		else
		{
			Debug.LogError("lastSelectIcon = null");
		}

	}

	public void SetAbleAbilityUnitListOpen()
	{
		if (lastSelectIcon != null)
		{
			List<TblUnitDto> list = GetAbilitySetableUnits(lastSelectIcon);

			eqlDialog.SetInfo(list);
		}
		else
		{
			Debug.LogError("lastSelectIcon = null");
		}
	}

	public Sprite GetSprite(TblItemDto _datat)
	{
		// The sprite path depends on the item type; types other than 2, 6 and 8 have no sprite and
		// return null.
		if (_datat.mstType == 6)
		{
			return Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/AbilityIcon/ability_" + _datat.mstId);
		}
		else if (_datat.mstType == 8)
		{
			return Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ArmsIcon/arms_" + _datat.mstId);
		}
		else if (_datat.mstType == 2)
		{
			return Resources.Load<Sprite>("AssetBundle/Common/Image/Icon/ItemIcon/item_" + _datat.mstId);
		}
		return null;
	}

	public bool HaveStressRecoverItem(TblItemDto tdata)
	{
		// Only held type 2 items with master id 9 or 10 qualify, so a count of zero hides the
		// stress-recover button.
		return (tdata.mstType == 2 && tdata.volumeCurrent > 0 && (tdata.mstId == 9 || tdata.mstId == 10));
	}

	public void LeftItemIconClick()
	{
		if (lastSelectIcon == null || itemDetailDialog == null)
		{
			return;
		}
		itemDetailDialog.SetInfo(lastSelectIcon.tdata.mstType, lastSelectIcon.tdata.mstId, lastSelectIcon.tdata.volumeCurrent);
	}

	#region Tutorial.
	public override void Open()
    {
        base.Open();
		// Selection state is cleared before SelectTab(0) rebuilds the grid, so the first icon of
		// the all tab gets selected, not a leftover entry.
		lastSelectTab = null;
		lastSelectIcon = null;
		lastSelectIconDataID = -1;
		SelectTab(0);
		UINotice.SetNotice(UINoticeType.Item, false);
		content.gameObject.transform.localPosition = Vector3.zero;
		if (TutorialManagerBase.isTutorial)
		{
			// While the tutorial runs, opening moves it one step forward; Close does the same.
			TutorialManagerCity1.SetIndex(TutorialManagerBase.tutorialIdx + 1);
		}
	}



	public override void Close()
	{
		base.Close();
		if (TutorialManagerBase.isTutorial)
		{
			TutorialManagerCity1.SetIndex(TutorialManagerBase.tutorialIdx + 1);
		}
	}

	public void ClickIcon(MstItemDto _data)
	{
		Debug.Log(("あいてむ" + _data.name));
		Close();
	}

	public void ClickSale()
	{
		ssd.SetInfo(lastSelectIcon.mdata, lastSelectIcon.tdata, null);
	}
	#endregion

	#region 合成.

	/// <summary>
	/// シャードを使用して合成を開始.
	/// </summary>
	public void SynthesisStart()
	{
		if (isConnecting)
			return;
		isConnecting = true;
		// Sends the selected shard's type and id for synthesis; the result goes to SynthesisEnd,
		// which loads assets before local data changes.
		Service.Execute<TblUnitDto>(
		ServiceAuthor.Belravel, Belravel.SynthesisUnit,
		new int?[] { lastSelectIcon.tdata.mstType, lastSelectIcon.tdata.mstId },
		null, null,
		(TblUnitDto r) =>
		{
			SynthesisEnd(r);
		},
		() =>
		{
			Debug.Log("Failure");
		});
	}

	/// <summary>
	/// Unit returned by the server, kept until SetSynthesis runs once the asset bundle load has
	/// finished.
	/// </summary>
	TblUnitDto synthesisUnit;
	/// <summary>
	/// Unit base id whose bundle is loading, kept so OnFailure can retry the same bundle.
	/// </summary>
	int loadUnitBaseId;
	[SerializeField]
	AssetBundleAudioController assetBundleAudioControllerSy;

	/// <summary>
	/// 合成終了.
	/// </summary>
	/// <param name="tud"></param>
	void SynthesisEnd(TblUnitDto tud)
	{
		synthesisUnit = tud;
		if (assetBundleAudioControllerSy)
		{
			assetBundleAudioControllerSy.Play();
		}
		MstUnitDto mstUnit = CityDataManager.LoadMstUnitFromId(synthesisUnit.unitId);
		// When the unit or its base master is missing, no bundle is loaded and the result is
		// applied at once.
		if (mstUnit == null)
		{
			SetSynthesis();
			return;
		}
		MstUnitBaseDto mstUnitBase = CityDataManager.LoadMstUnitBaseFromId(mstUnit.unitBaseId);
		if (mstUnitBase == null)
		{
			SetSynthesis();
			return;
		}
		loadUnitBaseId = mstUnitBase.id;

		// Loads the unit base's bundle; OnSuccess then calls SetSynthesis, and OnFailure offers a
		// retry.
		JALNEDOR.AssetBundleLoaderManager.LoadAssetBundleFromCacheOrDownload(this, Define.AssetBundleMainUrl + "monster" + loadUnitBaseId, 1, null);
		AssetLoadCanvas.Create();
	}

	/// <summary>
	/// 合成情報設定.
	/// </summary>
	void SetSynthesis()
	{
		AssetLoadCanvas.Destroy();
		isConnecting = false;
		TblItemDto updateTblItem = lastSelectIcon.tdata;
		// Takes the synthesis cost (int3) off the local count rather than using a value from the
		// server. Example: 15 held with int3 10 leaves 5, so the icon stays and is reselected.
		updateTblItem.volumeCurrent -= lastSelectIcon.mdata.int3;
		CityDataManager.UpdateTblItem(updateTblItem);

		CityDataManager.AddTblUnit(new TblUnitDto[] { synthesisUnit });
		//家に配属.
		BuildingHouse.AddUnit(synthesisUnit.id);
		if (updateTblItem.volumeCurrent <= 0)
		{
			CreatePrefab();
		}
		else
		{
			lastSelectIcon.TextUpdate();
			SelectItem(lastSelectIcon);
		}
		if (updateTblItem.volumeCurrent <= 0)
		{
			CreatePrefab();
			SelectItem(itemIcons[0]);
		}
		else
		{
			CreatePrefab();
			SelectItem(lastSelectIcon);
		}

		used.SetInfo(synthesisUnit);
		unitSynthesisResultDialog.SetInfomation(synthesisUnit);
		// The synthesis effect dialog opens the result dialog when it closes.
		used.closeEvent.RemoveListener(() => { unitSynthesisResultDialog.Open(); });
		used.closeEvent.AddListener(() => { unitSynthesisResultDialog.Open(); });
	}

	public void OnStart(JALNEDOR.AssetBundleLoader assetBundleLoader)
	{
	}

	public void OnStop(JALNEDOR.AssetBundleLoader assetBundleLoader)
	{
	}

	public void OnLoading(JALNEDOR.AssetBundleLoader assetBundleLoader, float currentProgress, float deltaProgress, float time)
	{
		AssetLoadCanvas.SetProgress(currentProgress);
	}

	public void OnSuccess(JALNEDOR.AssetBundleLoader assetBundleLoader)
	{
		AssetLoadCanvas.Destroy();
		SetSynthesis();
	}

	public void OnFailure(JALNEDOR.AssetBundleLoader assetBundleLoader, string error)
	{
		AssetLoadCanvas.Failure();
		// The retry repeats the same bundle request with the same stored unit base id and shows
		// the loading canvas again.
		AssetLoadCanvas.SetRetryAction(() =>
		{
			JALNEDOR.AssetBundleLoaderManager.LoadAssetBundleFromCacheOrDownload(this, Define.AssetBundleMainUrl + "monster" + loadUnitBaseId, 1, null);
			AssetLoadCanvas.Create();
		});

	}
	#endregion

}
